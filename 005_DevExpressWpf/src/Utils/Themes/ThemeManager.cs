/*
 * Applies named themes to WPF elements through attached properties. Setting ThemeName creates a
 * ThemeManager that weakly references that element and stores it in the inheritable Manager
 * property, so descendants receive it too. Each element that gets a manager has the manager
 * element's ResourceContainersCache check predefined and custom resources for it and apply them.
 * Clearing the name releases the cache and clears the manager, and it also removes the cache when
 * no custom resources are set. Changes to the theme name and to ColorScheme both re-run
 * RefreshColorScheme, which merges a scheme only when it targets the current theme.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Resources;
using System.Windows.Markup;
using DevExpress.Wpf.Utils.About;
using DevExpress.Wpf.Core.Native;

namespace DevExpress.Wpf.Utils.Themes {
    /// <summary>
    /// Equality compares type and name. When the other key has no type, it compares name and the
    /// private per-instance Guid instead, so a type-less key only equals itself. obj must be a
    /// ThemeManagerKey or the cast throws.
    /// </summary>
    public class ThemeManagerKey {
        Guid ID { get; set; }
        public string Name { get; private set; }
        public Type Type { get; private set; }
        public ThemeManagerKey(string name, Type type) {
            ID = Guid.NewGuid();
            Name = name;
            Type = type;
        }
        public override bool Equals(object obj) {
            var key = (ThemeManagerKey)obj;
            if(key.Type == null)
                return Name == key.Name && ID == key.ID;
            return Type == key.Type && Name == key.Name;
        }

        /// <summary>
        /// Every key hashes to 0, so hashed collections fall back to Equals for each comparison.
        /// </summary>
        public override int GetHashCode() {
            return 0;
        }
    }
    /// <summary>
    /// Default loader with no containers and no associated types; subclasses override either list.
    /// </summary>
    public class ExternalControlsResourceLoader {
        public virtual IEnumerable<ResourceContainer> GetResourceContainers() {
            return new List<ResourceContainer>();
        }
        public virtual IEnumerable<Type> GetAssosiatedTypes() {
            return new List<Type>();
        }
    }
    /// <summary>
    /// Gives each of the four themes a standard-control style container under its own relative
    /// path, with FrameworkElement as the associated type. The static constructor registers an
    /// instance of this loader.
    /// </summary>
    public class StandardControlsResourceLoader : ExternalControlsResourceLoader {
        public override IEnumerable<Type> GetAssosiatedTypes() {
            return new List<Type> { typeof(FrameworkElement) };
        }
        public override IEnumerable<ResourceContainer> GetResourceContainers() {
            return new List<ResourceContainer> {
                            new ResourceContainer() { 
                                Name = "Azure", 
                                RelativePath = "StandardControlStylesAzure", 
                                TargetType = typeof(StandardControlsResourceLoader) 
                            },
                            new ResourceContainer() { 
                                Name = "Office2007Blue", 
                                RelativePath = "StandardControlStylesOffice2007Blue", 
                                TargetType = typeof(StandardControlsResourceLoader) 
                            },
                            new ResourceContainer() { 
                                Name = "Office2007Black", 
                                RelativePath = "StandardControlStylesOffice2007Black", 
                                TargetType = typeof(StandardControlsResourceLoader) 
                            },
                            new ResourceContainer() { 
                                Name = "Office2007Silver", 
                                RelativePath = "StandardControlStylesOffice2007Silver", 
                                TargetType = typeof(StandardControlsResourceLoader) 
                            },
                        };
        }
    }

    /// <summary>
    /// Holds one flag, which is true when the attribute is built without an argument.
    /// </summary>
    public class BlendVisibilityAttribute : Attribute {
        public bool IsVisible { get; set; }

        public BlendVisibilityAttribute() : this(true) { }
        public BlendVisibilityAttribute(bool isVisible) {
            IsVisible = isVisible;
        }
    }

    /// <summary>
    /// An instance only remembers, weakly, the element where a theme name was set; the rest is
    /// static attached-property handling.
    /// </summary>
    [LicenseProvider(typeof(DX_WPF_LicenseProvider))]
    public class ThemeManager : DependencyObject {
        [IgnoreDependencyPropertiesConsistencyChecker]
        public static readonly DependencyProperty ManagerProperty;
        public static readonly DependencyProperty ThemeNameProperty;
        public static readonly DependencyProperty ResourceContainersProperty;
        public static readonly DependencyProperty CustomResourcesProperty;
        public static readonly DependencyProperty ColorSchemeProperty;
        /// <summary>
        /// The standard-control loader is registered first, then the attached properties. Only
        /// Manager inherits, so a manager set on an element reaches its descendants and their
        /// change callbacks run too.
        /// </summary>
        static ThemeManager() {
            DefaultControlStyles.Register(new StandardControlsResourceLoader());
            ThemeNameProperty = DependencyProperty.RegisterAttached("ThemeName", typeof(string), typeof(ThemeManager),
                new FrameworkPropertyMetadata(string.Empty, new PropertyChangedCallback(ThemeNamePropertyChanged)));
			ManagerProperty = DependencyProperty.RegisterAttached("Manager", typeof(ThemeManager), typeof(ThemeManager),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.Inherits, new PropertyChangedCallback(ManagerPropertyChanged)));
            // Has no callback and no inheritance, so the cache is read only from the element it
            // was set on, which GetOrCreateResourceContainers makes the manager's element.
            ResourceContainersProperty = DependencyProperty.RegisterAttached("ResourceContainers",
                typeof(ResourceContainersCache), typeof(ThemeManager), new FrameworkPropertyMetadata(null));
            CustomResourcesProperty = DependencyProperty.RegisterAttached("CustomResources", typeof(CustomResourcesList),
                typeof(ThemeManager), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(CustomResourcesPropertyChanged)));
            ColorSchemeProperty = DependencyProperty.RegisterAttached("ColorScheme", typeof(Uri),
                typeof(ThemeManager), new FrameworkPropertyMetadata(null, new PropertyChangedCallback(ColorSchemePropertyChanged)));
        }

        static void ColorSchemePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            RefreshColorScheme(d);
        }
        /// <summary>
        /// Validation installs or clears the manager, and the Manager callback does the applying.
        /// The color scheme is refreshed last because a match depends on the new name.
        /// </summary>
        static void ThemeNamePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var themeName = ((string)e.NewValue);
            if (!ValidateThemeManagerProperties(d, themeName) && !string.IsNullOrEmpty(themeName)) {
                var rc = GetResourceContainers(d);
                rc.CheckPredefinedResources(d);
                rc.CheckCustomResources(d);
                rc.Apply();
            }
            RefreshColorScheme(d);
        }
        
        /// <summary>
        /// Runs for each element whose effective manager changes, whether set directly or
        /// inherited. The old manager element's cache releases d. The new manager element's cache,
        /// created on first use, then checks predefined and custom resources for d and applies
        /// them.
        /// </summary>
        static void ManagerPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var newManager = (e.NewValue as ThemeManager);
            var oldManager = (e.OldValue as ThemeManager);
            if (oldManager != null) {
                var rc = GetResourceContainers(oldManager.Element);
                if (rc != null) { rc.Release(d); }
            }
            if (newManager != null) {
                var rc = GetOrCreateResourceContainers(newManager.Element);
                rc.CheckPredefinedResources(d);
                rc.CheckCustomResources(d);
                rc.Apply();
            }
        }
        
        /// <summary>
        /// Returns true when it changed the manager state. An empty name without custom resources
        /// clears the manager and releases and removes the cache. An empty name with custom
        /// resources releases the cache but leaves it on d, and a non-empty name installs a
        /// manager.
        /// </summary>
        static bool ValidateThemeManagerProperties(DependencyObject d, string themeName) {
            bool result = false;
            var rc = GetResourceContainers(d);
            //if themename is empty string and no custon resources available, we should clear it all
            if (string.IsNullOrEmpty(themeName) && GetCustomResources(d) == null) {
                d.ClearValue(ManagerProperty);
                if (rc != null) { rc.Release(); }
                d.ClearValue(ResourceContainersProperty);
                result = true;
            } else if (string.IsNullOrEmpty(themeName)) {
                //otherwize resource container for predefined containers should be cleared
                if (rc != null) { rc.Release(); }
                d.ClearValue(ManagerProperty);
                result = true;
            }
            if (!string.IsNullOrEmpty(themeName)) { 
                // A new instance is made on every call, so the Manager callback fires and
                // resources are re-applied even when a manager was already present.
                SetManager(d, new ThemeManager(d));
                result = true;
            }
            return result;
        }
        
        static void CustomResourcesPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var newValue = ((CustomResourcesList)e.NewValue);
            //when property (re)sets, manager should be reinitialized
            ValidateThemeManagerProperties(d, ThemeManager.GetThemeName(d));
            //after initialization, customresourceslist should be sealed to become readonly
            if (newValue != null) { newValue.Seal(); }
            // GetManager also returns an inherited manager, so custom resources set on a
            // descendant are checked against the ancestor's cache.
            ThemeManager manager = GetManager(d);
            if (manager != null) {
                var rc = GetOrCreateResourceContainers(manager.Element);
                //and custom resources should be checked against manager
                //because sometimes it may be set AFTER SetThemeName
                //(like in styling process)
                rc.CheckCustomResources(d);
                rc.Apply();
            }
        }
        
        /// <summary>
        /// Clears the theme name on the manager's element, which can be an ancestor of d because
        /// Manager inherits; the ThemeName callback then clears the manager state. Nothing happens
        /// when no manager reaches d.
        /// </summary>
        public static void Release(DependencyObject d) {
            ThemeManager manager = GetManager(d);
            if (manager == null) return;
            DependencyObject element = manager.Element;
            element.ClearValue(ThemeManager.ThemeNameProperty);
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static ResourceContainersCache GetResourceContainers(DependencyObject d) {
            return (ResourceContainersCache)d.GetValue(ResourceContainersProperty);
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static void SetResourceContainers(DependencyObject d, ResourceContainersCache value) {
            d.SetValue(ResourceContainersProperty, value);
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static CustomResourcesList GetCustomResources(DependencyObject d) {
            return (CustomResourcesList)d.GetValue(CustomResourcesProperty);
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static void SetCustomResources(DependencyObject d, CustomResourcesList value) {
            d.SetValue(CustomResourcesProperty, value);
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static ThemeManager GetManager(DependencyObject d) {
            return (ThemeManager)d.GetValue(ManagerProperty);
        }
        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        internal static void SetManager(DependencyObject d, ThemeManager value) {
            d.SetValue(ManagerProperty, value);
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static string GetThemeName(DependencyObject d) {
            return (string)d.GetValue(ThemeNameProperty);
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static IEnumerable<string> GetAvailableThemes(DependencyObject d) {
            // Reads the cache on d only, not an inherited one, so it yields nothing unless d holds
            // a cache. Names are yielded lazily, base containers first and then custom ones, and a
            // name already seen is skipped.
            var rc = d.GetValue(ResourceContainersProperty) as ResourceContainersCache;
            var keys = new Hashtable();
            if (rc != null) {
                foreach (var resourceContainer in rc.BaseResourceContainers) {
                    if (keys.Contains(resourceContainer.Name)) continue;
                    keys.Add(resourceContainer.Name, resourceContainer);
                    yield return resourceContainer.Name;
                }
            }
            if (rc != null) {
                foreach (var resourceContainer in rc.CustomResourceContainers) {
                    if (keys.Contains(resourceContainer.Name)) continue;
                    keys.Add(resourceContainer.Name, resourceContainer);
                    yield return resourceContainer.Name;
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public static void SetThemeName(DependencyObject d, string value) {
            d.SetValue(ThemeNameProperty, value);
        }

        public static Uri GetColorScheme(DependencyObject d) {
            return (Uri)d.GetValue(ColorSchemeProperty);
        }
        public static void SetColorScheme(DependencyObject d, Uri value) {
            d.SetValue(ColorSchemeProperty, value);
        }
        /// <summary>
        /// Climbs LayoutHelper.GetParent until it returns null; an element without a parent is its
        /// own root.
        /// </summary>
        internal static DependencyObject FindRoot(DependencyObject d) {
            DependencyObject findRoot = d;
            while (LayoutHelper.GetParent(findRoot) != null) {
                findRoot = LayoutHelper.GetParent(findRoot);
            }
            return findRoot;
        }
        /// <summary>
        /// Only framework elements and framework content elements report load state; anything else
        /// counts as not loaded.
        /// </summary>
        internal static bool IsLoaded(DependencyObject owner) {
            if (owner is FrameworkElement) {
                return ((FrameworkElement)owner).IsLoaded;
            } else if (owner is FrameworkContentElement) {
                return ((FrameworkContentElement)owner).IsLoaded;
            }
            return false;
        }

        static void PropertyChanged(DependencyObject d, ThemeManager manager) {
             
        }

        /// <summary>
        /// The cache lives on the manager's element and is created on first use, so every element
        /// sharing that manager shares one cache.
        /// </summary>
        private static ResourceContainersCache GetOrCreateResourceContainers(DependencyObject d) {
            DevExpress.Wpf.About.CheckLicenseShowNagScreen();
            var resourceContainers = GetResourceContainers(d);
            if (resourceContainers == null) {
                resourceContainers = new ResourceContainersCache(d);
                d.SetValue(ResourceContainersProperty, resourceContainers);
            }
            return resourceContainers;
        }

        
		/// <summary>
		/// A fixed grouping of the theme names for display; it is not built from the registered
		/// containers.
		/// </summary>
		public static List<ThemeGroup> GetThemesList() {
			return new List<ThemeGroup> { 
				new ThemeGroup { Name = "Standard", Themes = new List<string> { "Azure" } },
				new ThemeGroup { Name = "Office 2007", Themes = new List<string> {
					"Office2007Black",
					"Office2007Blue",
					"Office2007Silver"
				} }  
			};
		}

        /// <summary>
        /// Held weakly, so an inherited manager does not keep its source element alive. Once that
        /// element is collected, Element returns null and ActualThemeName gives an empty string.
        /// </summary>
        public DependencyObject Element {
            get { return (DependencyObject)elementReference.Target; }
            private set { elementReference = new WeakReference(value); }
        }

        public string ActualThemeName {
            get {
                if (Element == null)
                    return string.Empty;
                return ThemeManager.GetThemeName(Element);
            }
        }
        WeakReference elementReference;

        public ThemeManager(DependencyObject element) {
            Element = element;
        }
        /// <summary>
        /// Needs a cache on d itself. A scheme is merged only when it loads and its info names d's
        /// current theme, and it replaces any earlier scheme. A scheme for another theme, one that
        /// fails to load, or no scheme at all leaves nothing merged.
        /// </summary>
        static void RefreshColorScheme(DependencyObject d) {
            var rc = GetResourceContainers(d);
            if(rc == null) return;
            var scheme = GetColorScheme(d);
            if(scheme != null) {
                var resource = ColorSchemeHelper.Load(scheme);
                if(resource != null) {
                    var info = ColorSchemeHelper.GetInfo(resource);
                    if(info != null && info.TargetThemeName != null && info.TargetThemeName == ThemeManager.GetThemeName(d)) {
                        rc.ColorSchemeResources.BeginInit();
                        rc.ColorSchemeResources.MergedDictionaries.Clear();
                        rc.ColorSchemeResources.MergedDictionaries.Add(resource);
                        rc.ColorSchemeResources.EndInit();
                        return;
                    }
                }
            }
            if(rc.ColorSchemeResources.MergedDictionaries.Count != 0) {
                rc.ColorSchemeResources.MergedDictionaries.Clear();
            }
        }
    }
}
