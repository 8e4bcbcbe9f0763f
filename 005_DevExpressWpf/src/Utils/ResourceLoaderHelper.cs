/*
 * Loads an object from XAML at a URI, choosing the loader by the URI's form. A local file is
 * parsed with XamlReader, and a relative URI or an application-authority pack URI goes through
 * Application.LoadComponent. A site-of-origin pack URI is fetched with Application.GetRemoteStream
 * and then parsed. A projectresource URI is first replaced by the URI in its query, and any other
 * form gives null.
 */
using System;
using System.Windows;
using System.Windows.Resources;
using System.IO;
using System.Windows.Markup;
using System.IO.Packaging;

namespace DevExpress.Wpf.Utils {
    public class ResourceLoaderHelper {
        public static object Load(Uri location) {
            if(location.IsAbsoluteUri && location.Scheme == "projectresource") {
                string assemblyOriginalString = location.Query.Substring(1, location.Query.Length - 1);
                Uri assemblyUri = new Uri(assemblyOriginalString, UriKind.RelativeOrAbsolute);
                location = assemblyUri;
            }
            if(location.IsAbsoluteUri) {
                if(location.IsFile) {
                    using(FileStream resourceStream = new FileStream(location.OriginalString,
                                                               FileMode.Open,
                                                               FileAccess.Read)) {
                        if(resourceStream == null) return null;
                        return XamlReader.Load(resourceStream);
                    }
                } else if(location.Scheme == PackUriHelper.UriSchemePack) {
                    // Results from relative and pack URIs are cast to ResourceDictionary, which
                    // throws when the XAML root is another type; the file branch returns its
                    // object uncast.
                    if(PackUriHelper.GetPackageUri(location).GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped) == "application:///") {
                        location = new Uri(location.LocalPath, UriKind.Relative);
                        return (ResourceDictionary)Application.LoadComponent(location);
                    } else if(PackUriHelper.GetPackageUri(location).GetComponents(UriComponents.AbsoluteUri, UriFormat.UriEscaped) == "siteoforigin:///") {
                        StreamResourceInfo info = Application.GetRemoteStream(location);
                        if(info != null && info.Stream != null) {
                            return (ResourceDictionary)XamlReader.Load(info.Stream);
                        }
                    }
                }
            } else {
                return (ResourceDictionary)Application.LoadComponent(location);
            }
            return null;
        }
    }
}
