/*
 * Describes one themed set of WPF resources and manages color scheme dictionaries. A
 * ResourceContainer builds its dictionary lazily from a clone of Resources plus XAML found through
 * TargetType and RelativePath. Apply merges that dictionary into a ResourceContainersCache and
 * Release takes it out again, each inside the cache's BeginInit/EndInit pair.
 * IsCustomResourceContainer decides whether the built dictionary goes to the cache's base or
 * custom dictionary, and after Seal any property change throws. ColorSchemeHelper loads, saves,
 * extracts and clones dictionaries of brushes and colors, keeping their name metadata in an
 * XmlDataProvider stored under the key "ColorSchemeInfo".
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using System.Xml;
using System.Windows.Markup;
using System.IO;
using DevExpress.Wpf.Utils.Native;
using System.Collections;

namespace DevExpress.Wpf.Utils.Themes
{
	public class ResourceContainer : DependencyObject, ICloneable
	{
		public static readonly DependencyProperty RelativePathProperty;
		public static readonly DependencyProperty NameProperty;
		public static readonly DependencyProperty ResourcesProperty;
		public static readonly DependencyProperty TargetTypeProperty;

		bool isLoadedCore;
		ThemeManagerKey key;
		ResourceDictionary baseResources = new ResourceDictionary();
		ResourceDictionary customResources = new ResourceDictionary();

		static ResourceContainer()
		{
			NameProperty = DependencyProperty.Register("Name", typeof(string), typeof(ResourceContainer), new FrameworkPropertyMetadata(string.Empty, PropertyChanged));
			RelativePathProperty = DependencyProperty.Register("RelativePath", typeof(string), typeof(ResourceContainer), new FrameworkPropertyMetadata(string.Empty, PropertyChanged));
			ResourcesProperty = DependencyProperty.Register("Resources", typeof(ResourceDictionary), typeof(ResourceContainer), new FrameworkPropertyMetadata(null, PropertyChanged));
			TargetTypeProperty = DependencyProperty.Register("TargetType", typeof(Type), typeof(ResourceContainer), new FrameworkPropertyMetadata(null, PropertyChanged));
		}
		/// <summary>
		/// Runs after any of the four dependency properties changes. On a sealed container it
		/// throws InvalidOperationException, so configuration must be finished before Seal.
		/// </summary>
		static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			ResourceContainer container = (ResourceContainer)d;
			if (container.IsSealed)
				throw new InvalidOperationException("sealed");
		}

		public string Name
		{
			get { return (string)GetValue(NameProperty); }
			set { SetValue(NameProperty, value); }
		}
		public string RelativePath
		{
			get { return (string)GetValue(RelativePathProperty); }
			set { SetValue(RelativePathProperty, value); }
		}
		public ResourceDictionary Resources
		{
			get { return (ResourceDictionary)GetValue(ResourcesProperty); }
			set { SetValue(ResourcesProperty, value); }
		}
		public Type TargetType
		{
			get { return (Type)GetValue(TargetTypeProperty); }
			set { SetValue(TargetTypeProperty, value); }
		}
		public bool IsSealed { get; private set; }
		/// <summary>
		/// Built on first use from Name and TargetType and then kept, so later changes to either do
		/// not alter the identity that IsEquals compares.
		/// </summary>
		ThemeManagerKey Key
		{
			get
			{
				if (key == null)
					key = new ThemeManagerKey(Name, TargetType);
				return key;
			}
		}
		bool IsLoaded
		{
			get { return isLoadedCore; }
			set { isLoadedCore = value; }
		}
		internal bool IsCustomResourceContainer { get; set; }
		/// <summary>
		/// Loaded only for non-custom containers; a custom one gets the initial empty dictionary,
		/// which Apply and Release skip. Loading is retried on every access while the result is
		/// still empty.
		/// </summary>
		ResourceDictionary BaseResources
		{
			get
			{
				if (!IsCustomResourceContainer && ResourceDictionaryHelper.IsEmptyDictionary(baseResources))
					baseResources = LoadResources();
				return baseResources;
			}
		}
		/// <summary>
		/// Counterpart of BaseResources: only custom containers load here, so for a given flag
		/// value only one of the two dictionaries is filled.
		/// </summary>
		ResourceDictionary CustomResources
		{
			get
			{
				if (IsCustomResourceContainer && ResourceDictionaryHelper.IsEmptyDictionary(customResources))
					customResources = LoadResources();
				return customResources;
			}
		}

		public void Seal()
		{
			IsSealed = true;
		}
		/// <summary>
		/// Marks the container loaded so later Release calls take effect, then merges the base
		/// dictionary into cache.BaseResources and the custom one into cache.Resources. While the
		/// cache's lock is held, cache.Apply and cache.Release return early. The finally block
		/// unlocks even if loading throws.
		/// </summary>
		public void Apply(ResourceContainersCache cache)
		{
			IsLoaded = true;
			try
			{
				cache.BeginInit();
				AddResources(cache.BaseResources, BaseResources);
				AddResources(cache.Resources, CustomResources);
			}
			finally
			{
				cache.EndInit();
			}
		}
		/// <summary>
		/// Does nothing for a container that Apply has never run on. Otherwise it removes the same
		/// dictionaries Apply added, under the same cache lock.
		/// </summary>
		public void Release(ResourceContainersCache cache)
		{
			if (!IsLoaded)
				return;
			try
			{
				cache.BeginInit();
				ReleaseResource(cache.BaseResources, BaseResources);
				ReleaseResource(cache.Resources, CustomResources);
			}
			finally
			{
				cache.EndInit();
			}
		}
		/// <summary>
		/// Empty dictionaries are not merged, and a dictionary already present is not added twice.
		/// Index 0 places it ahead of dictionaries merged earlier; WPF searches merged dictionaries
		/// from last to first, so those earlier ones win on duplicate keys.
		/// </summary>
		void AddResources(ResourceDictionary target, ResourceDictionary resource)
		{
			if (ResourceDictionaryHelper.IsEmptyDictionary(resource))
				return;
			if (!target.MergedDictionaries.Contains(resource))
				target.MergedDictionaries.Insert(0, resource);
		}
		/// <summary>
		/// Skips empty dictionaries just as AddResources does, so it only looks for what could have
		/// been merged.
		/// </summary>
		void ReleaseResource(ResourceDictionary target, ResourceDictionary resource)
		{
			if (ResourceDictionaryHelper.IsEmptyDictionary(resource))
				return;
			if (target.MergedDictionaries.Contains(resource))
				target.MergedDictionaries.Remove(resource);
		}
		/// <summary>
		/// Compares by the cached key of Name and TargetType, not by reference. The cache uses this
		/// to keep a single base container per key.
		/// </summary>
		internal bool IsEquals(ResourceContainer rc)
		{
			return Key.Equals(rc.Key);
		}
		/// <summary>
		/// Starts from a copy of Resources, so merging into the cache never changes the declared
		/// dictionary. The XAML loaded for TargetType and RelativePath is then added as a merged
		/// child when non-empty. Example: with Resources empty and RelativePath set, the result is
		/// a new dictionary whose only content is that one merged dictionary.
		/// </summary>
		ResourceDictionary LoadResources()
		{
			ResourceDictionary result = !ResourceDictionaryHelper.IsEmptyDictionary(Resources)
				? ResourceDictionaryHelper.CloneResourceDictionary(Resources)
				: new ResourceDictionary();
			if (!string.IsNullOrEmpty(RelativePath))
			{
				ResourceDictionary loaded = XamlLoaderHelper<ResourceDictionary>.LoadFromResource(TargetType, RelativePath);
				if (!ResourceDictionaryHelper.IsEmptyDictionary(loaded))
					result.MergedDictionaries.Add(loaded);
			}
			return result;
		}
		/// <summary>
		/// Copies the four properties and clones Resources. The copy is unsealed, not loaded and
		/// not marked custom, and it builds its own key, so it can be edited and applied
		/// independently.
		/// </summary>
		public object Clone()
		{
			return new ResourceContainer()
			{
				TargetType = TargetType,
				RelativePath = RelativePath,
				Resources = ResourceDictionaryHelper.CloneResourceDictionary(Resources),
				Name = Name
			};
		}
	}
	/// <summary>
	/// Name metadata read by GetInfo and written by SetInfo. The fields start empty, so attributes
	/// absent from the XML stay empty strings rather than null.
	/// </summary>
	public class ColorSchemeInfo
	{
		 public string TargetThemeDisplayName = string.Empty;		 public string TargetThemeName = string.Empty;		 public string Name = string.Empty;	}
	public class ColorSchemeHelper
	{
		/// <summary>
		/// Parses the file as XAML with DTD processing prohibited and disposes the reader. Any
		/// failure, including a root that is not a ResourceDictionary, yields null instead of an
		/// exception.
		/// </summary>
		public static ResourceDictionary Load(string fileName)
		{
			try
			{
				using (XmlTextReader reader = new XmlTextReader(fileName))
				{
					reader.DtdProcessing = DtdProcessing.Prohibit;
					return (ResourceDictionary)XamlReader.Load(reader);
				}
			}
			catch
			{
				return null;
			}
		}
		/// <summary>
		/// Copies only string-keyed SolidColorBrush entries, cloned so the copy can change without
		/// touching the source, and Color entries, which are value types. Every other entry,
		/// including the "ColorSchemeInfo" provider, is dropped, so the metadata is rebuilt in the
		/// result through GetInfo and SetInfo.
		/// </summary>
		public static ResourceDictionary CloneColorScheme(ResourceDictionary colorScheme)
		{
			IDictionaryEnumerator en = colorScheme.GetEnumerator();
			ResourceDictionary result = new ResourceDictionary();
			while (en.MoveNext())
			{
				if (en.Value is SolidColorBrush)
					result.Add(((string)en.Key).Clone(), ((SolidColorBrush)en.Value).Clone());
				if (en.Value is Color)
					result.Add(((string)en.Key).Clone(), en.Value);
			}
			ColorSchemeInfo info = GetInfo(colorScheme);
			if (info != null)
			{
				info.Name = (string)info.Name.Clone();
				info.TargetThemeDisplayName = (string)info.TargetThemeDisplayName.Clone();
				info.TargetThemeName = (string)info.TargetThemeName.Clone();
				SetInfo(result, info);
			}
			return result;
		}
		/// <summary>
		/// Returns null both when loading yields nothing and when it yields an object that is not a
		/// ResourceDictionary.
		/// </summary>
		public static ResourceDictionary Load(Uri location)
		{
			object dictionary = ResourceLoaderHelper.Load(location);
			if (dictionary != null && dictionary is ResourceDictionary)
				return (ResourceDictionary)dictionary;
			return null;
		}
		/// <summary>
		/// Collects string-keyed entries whose key contains "BaseBrush" and whose value is exactly
		/// a SolidColorBrush, or whose key contains "BaseColor" and whose value is a Color.
		/// Existing keys are never overwritten, and own entries are scanned before merged
		/// dictionaries. A key found both here and in a merged dictionary therefore keeps this
		/// dictionary's value.
		/// </summary>
		public static void ExtractFromResources(ResourceDictionary resources, ref ResourceDictionary colorSchemeDictionary)
		{
			IDictionaryEnumerator en = resources.GetEnumerator();
			while (en.MoveNext())
			{
				if (en.Key.GetType() == typeof(string))
				{
					if (((string)en.Key).Contains("BaseBrush") && en.Value.GetType() == typeof(SolidColorBrush))
					{
						if (!colorSchemeDictionary.Contains(en.Key))
							colorSchemeDictionary.Add(en.Key, en.Value);
					}
					else if (((string)en.Key).Contains("BaseColor") && en.Value.GetType() == typeof(Color))
					{
						if (!colorSchemeDictionary.Contains(en.Key))
							colorSchemeDictionary.Add(en.Key, en.Value);
					}
				}
			}
			foreach (ResourceDictionary rd in resources.MergedDictionaries)
			{
				ExtractFromResources(rd, ref colorSchemeDictionary);
			}
		}
		/// <summary>
		/// Writes the dictionary as UTF-16 XAML into the caller's stream. Errors surface as
		/// exceptions; otherwise the method returns true.
		/// </summary>
		public static bool Save(ResourceDictionary colorSchemeDictionary, Stream colorSchemeStream)
		{
			XmlTextWriter ms = new XmlTextWriter(colorSchemeStream, Encoding.Unicode);
			XamlWriter.Save(colorSchemeDictionary, ms);
			return true;
		}
		/// <summary>
		/// Creates or overwrites the file and closes the writer after saving. Like the stream
		/// overload, it reports failure only by throwing.
		/// </summary>
		public static bool Save(ResourceDictionary colorSchemeDictionary, string fileName)
		{
			XmlTextWriter tr = new XmlTextWriter(fileName, Encoding.Unicode);
			XamlWriter.Save(colorSchemeDictionary, tr);
			tr.Close();
			return true;
		}
		/// <summary>
		/// Reuses the XmlDataProvider stored under "ColorSchemeInfo" or adds a synchronous one,
		/// then points it at the given document. An entry of another type under that key makes the
		/// cast throw.
		/// </summary>
		static void SetDescription(ResourceDictionary colorSchemeDictionary, XmlDocument description)
		{
			XmlDataProvider dp = (XmlDataProvider)colorSchemeDictionary["ColorSchemeInfo"];
			if (dp == null)
			{
				dp = new XmlDataProvider();
				dp.IsAsynchronous = false;
				dp.IsInitialLoadEnabled = true;
				colorSchemeDictionary.Add("ColorSchemeInfo", dp);
			}
			dp.Document = description;
		}
		/// <summary>
		/// Returns null when no provider is stored under "ColorSchemeInfo".
		/// </summary>
		static XmlDocument GetDesctiption(ResourceDictionary colorSchemeDictionary)
		{
			XmlDataProvider dp = (XmlDataProvider)colorSchemeDictionary["ColorSchemeInfo"];
			if (dp == null)
				return null;
			return dp.Document;
		}
		/// <summary>
		/// Reads three attributes of the ColorScheme element. Returns null when there is no
		/// description or no such element; attributes that are missing leave empty strings.
		/// </summary>
		public static ColorSchemeInfo GetInfo(ResourceDictionary colorSchemeDictionary)
		{
			XmlDocument description = GetDesctiption(colorSchemeDictionary);
			if (description == null)
				return null;
			if (description["ColorScheme"] == null)
				return null;
			ColorSchemeInfo name = new ColorSchemeInfo();
			if (description["ColorScheme"].Attributes["Name"] != null)
				name.Name = description["ColorScheme"].Attributes["Name"].Value;
			if (description["ColorScheme"].Attributes["TargetThemeName"] != null)
				name.TargetThemeName = description["ColorScheme"].Attributes["TargetThemeName"].Value;
			if (description["ColorScheme"].Attributes["TargetThemeDisplayName"] != null)
				name.TargetThemeDisplayName = description["ColorScheme"].Attributes["TargetThemeDisplayName"].Value;
			return name;
		}
		/// <summary>
		/// Creates the description document, its ColorScheme element and each attribute as needed,
		/// then overwrites all three values. Example: SetInfo with Name "Blue" on a dictionary
		/// without metadata adds a provider whose document holds a ColorScheme element with
		/// Name="Blue" and both target attributes.
		/// </summary>
		public static void SetInfo(ResourceDictionary colorSchemeDictionary, ColorSchemeInfo info)
		{
			XmlDocument description = GetDesctiption(colorSchemeDictionary);
			if (description == null)
			{
				description = new XmlDocument();
				SetDescription(colorSchemeDictionary, description);
			}
			if (description["ColorScheme"] == null)
				description.AppendChild(description.CreateElement("ColorScheme", "http://schemas.microsoft.com/winfx/2006/xaml/presentation"));

			if (description["ColorScheme"].Attributes["Name"] == null)
				description["ColorScheme"].Attributes.Append(description.CreateAttribute("Name"));
			description["ColorScheme"].Attributes["Name"].Value = info.Name;

			if (description["ColorScheme"].Attributes["TargetThemeName"] == null)
				description["ColorScheme"].Attributes.Append(description.CreateAttribute("TargetThemeName"));
			description["ColorScheme"].Attributes["TargetThemeName"].Value = info.TargetThemeName;

			if (description["ColorScheme"].Attributes["TargetThemeDisplayName"] == null)
				description["ColorScheme"].Attributes.Append(description.CreateAttribute("TargetThemeDisplayName"));
			description["ColorScheme"].Attributes["TargetThemeDisplayName"].Value = info.TargetThemeDisplayName;
		}
	}
}
