// Stand-in for the theming types of the DevExpress WPF core that 004/005 call; not the real
// library. Compiled into 005's assembly, beside the theming code that uses it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace DevExpress.Wpf.Utils.Themes {
	[AttributeUsage(AttributeTargets.Class)]
	public class SupportDXThemeAttribute : Attribute {
	}
	/// <summary>
	/// A theme resource key: equal when the key type and its ResourceKey value are equal.
	/// </summary>
	public abstract class ThemeKeyExtensionBase<T> : ResourceKey {
		public T ResourceKey { get; set; }
		public override Assembly Assembly { get { return GetType().Assembly; } }
		public override bool Equals(object obj) {
			return obj != null && obj.GetType() == GetType() && Equals(((ThemeKeyExtensionBase<T>)obj).ResourceKey, ResourceKey);
		}
		public override int GetHashCode() {
			return GetType().GetHashCode() ^ (ResourceKey == null ? 0 : ResourceKey.GetHashCode());
		}
	}
	/// <summary>
	/// The registered loaders of theme resources for types that do not list their own.
	/// </summary>
	public static class DefaultControlStyles {
		static readonly List<ExternalControlsResourceLoader> loaders = new List<ExternalControlsResourceLoader>();
		public static void Register(ExternalControlsResourceLoader loader) {
			if(!loaders.Contains(loader))
				loaders.Add(loader);
		}
		static IEnumerable<ExternalControlsResourceLoader> LoadersFor(Type type) {
			return loaders.Where(loader => loader.GetAssosiatedTypes().Any(t => t.IsAssignableFrom(type)));
		}
		public static bool ShouldLoadResources(Type type) {
			return LoadersFor(type).Any();
		}
		public static IEnumerable<ResourceContainer> GetResourceContainers(Type type) {
			return LoadersFor(type).SelectMany(loader => loader.GetResourceContainers()).ToList();
		}
	}
}
namespace DevExpress.Wpf.Utils.Native {
	public static class ResourceDictionaryHelper {
		public static bool IsEmptyDictionary(ResourceDictionary dictionary) {
			return dictionary == null || (dictionary.Count == 0 && dictionary.MergedDictionaries.Count == 0);
		}
		public static ResourceDictionary CloneResourceDictionary(ResourceDictionary dictionary) {
			if(dictionary == null) return null;
			var clone = new ResourceDictionary();
			foreach(object key in dictionary.Keys)
				clone.Add(key, dictionary[key]);
			foreach(ResourceDictionary merged in dictionary.MergedDictionaries)
				clone.MergedDictionaries.Add(merged);
			return clone;
		}
		public static ResourceDictionary GetResources(DependencyObject d) {
			var element = d as FrameworkElement;
			if(element != null) return element.Resources;
			var contentElement = d as FrameworkContentElement;
			return contentElement != null ? contentElement.Resources : null;
		}
	}
	/// <summary>
	/// Loads Themes/&lt;relativePath&gt;.xaml from the target type's assembly; default when the
	/// assembly holds no such resource.
	/// </summary>
	public static class XamlLoaderHelper<T> where T : class {
		public static T LoadFromResource(Type targetType, string relativePath) {
			string path = "/" + targetType.Assembly.GetName().Name + ";component/Themes/" + relativePath.Replace('\\', '/') + ".xaml";
			try {
				return Application.LoadComponent(new Uri(path, UriKind.Relative)) as T;
			} catch(IOException) {
				return null;
			}
		}
	}
	public class Locker {
		int lockCount;
		public bool IsLocked { get { return lockCount > 0; } }
		public void Lock() { lockCount++; }
		public void Unlock() { if(lockCount > 0) lockCount--; }
	}
}
