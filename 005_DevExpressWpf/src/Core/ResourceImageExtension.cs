/*
 * XAML markup extension that loads an image from an assembly's compiled WPF resources. The
 * assembly is found through a type it contains, and the first decoded frame is returned as a
 * BitmapSource.
 */
using System;
using System.Linq;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.IO;
using SR = System.Reflection;
using System.Resources;
using System.Globalization;

namespace DevExpress.Wpf.Core {
	public class ResourceImageExtension : MarkupExtension {
		Type typeInTargetAssembly;
		string resourceName;
		string assemblyName;
		/// <summary>
		/// Rejects a null type and null or empty names. assemblyName must match the name of the
		/// assembly's compiled resource set.
		/// </summary>
		public ResourceImageExtension(Type typeInTargetAssembly, string assemblyName, string resourceName) : base() {
			if (typeInTargetAssembly == null)
				throw new ArgumentNullException("typeInTargetAssembly");
			if (string.IsNullOrEmpty(resourceName))
				throw new ArgumentException("resourceName");
			if (string.IsNullOrEmpty(assemblyName))
				throw new ArgumentException("assemblyName");
			this.typeInTargetAssembly = typeInTargetAssembly;
			this.resourceName = resourceName;
			this.assemblyName = assemblyName;
		}
		public ResourceImageExtension(Type typeInTargetAssembly, string resourceName)
			: this(typeInTargetAssembly, typeInTargetAssembly.Assembly.GetName().Name, resourceName) {
		}
		public override object ProvideValue(IServiceProvider serviceProvider) {
			SR.Assembly assembly = SR.Assembly.GetAssembly(typeInTargetAssembly);
			// WPF compiles XAML resources into a set named after the assembly plus ".g"; for
			// example, assembly MyLib gives "MyLib.g".
			string baseName = assemblyName + ".g";
			ResourceManager resourceManager = new ResourceManager(baseName, assembly);
			BitmapSource imageSource;
			using (ResourceSet resources = resourceManager.GetResourceSet(CultureInfo.CurrentCulture, true, true)) {
				// The resource lookup ignores case, and the cast expects the resource to be stored
				// as a stream.
				using (UnmanagedMemoryStream stream = (UnmanagedMemoryStream)resources.GetObject(resourceName, true)) {
					// OnLoad reads all pixels at once, so the frame stays usable after the stream
					// is disposed at the end of the using block.
					BitmapDecoder bitmapDecoder = BitmapDecoder.Create(stream, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
					imageSource = bitmapDecoder.Frames.First();
				}
			}
			return imageSource;
		}
	}
}
