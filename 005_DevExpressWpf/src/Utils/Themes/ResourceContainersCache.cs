/*
 * Tracks the theme resource containers of one owner element and merges their dictionaries into the
 * owner's resources. Predefined containers go into the base list unless an equal one is already
 * there. On each check, a sealed clone of the owner's custom list replaces the custom containers.
 * Apply attaches three dictionaries to the owner, applies every container whose Name matches the
 * owner's theme name and releases the rest. While the lock taken by BeginInit is held, Apply and
 * Release return early.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Wpf.Core;
using DevExpress.Wpf.Utils.Native;
using System.Collections;
using System.ComponentModel;

namespace DevExpress.Wpf.Utils.Themes
{
	public class ResourceContainersCache
	{
		List<ResourceContainer> baseResources = new List<ResourceContainer>();
		List<ResourceContainer> customResources = new List<ResourceContainer>();
		/// <summary>
		/// Held weakly so the cache does not keep the owner alive; Owner returns null once the
		/// owner has been collected.
		/// </summary>
		WeakReference owner = new WeakReference(null);
		Locker isDirtyLocker = new Locker();

		internal ResourceDictionary Resources { get; private set; }
		internal ResourceDictionary BaseResources { get; private set; }
		internal ResourceDictionary ColorSchemeResources { get; private set; }

		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public List<ResourceContainer> BaseResourceContainers { get { return baseResources; } }
		[Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
		public List<ResourceContainer> CustomResourceContainers { get { return customResources; } }
		bool IsDirty
		{
			get { return isDirtyLocker.IsLocked; }
		}
		public DependencyObject Owner
		{
			get { return (DependencyObject)owner.Target; }
			private set { owner = new WeakReference(value); }
		}
		public int Count
		{
			get { return baseResources.Count + customResources.Count; }
		}
		public bool IsEmpty
		{
			get { return baseResources.Count == 0 && customResources.Count == 0; }
		}

		public ResourceContainersCache(DependencyObject owner)
		{
			Owner = owner;
			Resources = new ResourceDictionary();
			BaseResources = new ResourceDictionary();
			ColorSchemeResources = new ResourceDictionary();
		}

		/// <summary>
		/// Adds a container only when none in the base list has the same Name and TargetType. Each
		/// addition is checked against the list at once, so equal containers are added once,
		/// whether they come in the same call or across calls.
		/// </summary>
		public void CheckPredefinedResources(DependencyObject d)
		{
			foreach (ResourceContainer container in GetPredefinedResourceContainers(d))
			{
				if (CheckResourceContainer(container))
					continue;
				baseResources.Add(container);
			}
		}
		/// <summary>
		/// Ignored for any element other than the owner. It first releases and drops the current
		/// custom containers, then stores a sealed clone of the owner's list; edits to that list do
		/// not reach the copies in use, and the copies reject changes.
		/// </summary>
		public void CheckCustomResources(DependencyObject d)
		{
			if (!Object.ReferenceEquals(Owner, d))
				return;
			ReleaseResources(customResources);
			customResources.Clear();
			CustomResourcesList crl = ThemeManager.GetCustomResources(d);
			if (crl == null)
				return;
			CustomResourcesList list = (CustomResourcesList)crl.Clone();
			list.Seal();
			customResources.AddRange(list);
		}
		/// <summary>
		/// Releases the containers that d produces and removes them from both lists. Removal uses
		/// the lists' Contains, not IsEquals.
		/// </summary>
		public void Release(DependencyObject d)
		{
			if (!ShouldLoadResources(d)) return;
			foreach (ResourceContainer rc in GetResourceContainers(d))
			{
				rc.Release(this);
				if (customResources.Contains(rc))
					customResources.Remove(rc);
				if (baseResources.Contains(rc))
					baseResources.Remove(rc);
			}
		}
		/// <summary>
		/// Skipped while the lock is held. Otherwise it releases every container, custom first,
		/// then detaches the three dictionaries from the owner's resources.
		/// </summary>
		public void Release()
		{
			if (IsDirty) return;
			ReleaseResources(customResources);
			ReleaseResources(baseResources);
			ResourceDictionaryHelper.GetResources(Owner).MergedDictionaries.Remove(Resources);
			ResourceDictionaryHelper.GetResources(Owner).MergedDictionaries.Remove(BaseResources);
			ResourceDictionaryHelper.GetResources(Owner).MergedDictionaries.Remove(ColorSchemeResources);
		}
		void ReleaseResources(IEnumerable resources)
		{
			foreach (ResourceContainer rc in resources)
				rc.Release(this);
		}

		bool CheckResourceContainer(ResourceContainer current)
		{
			foreach (ResourceContainer container in baseResources)
			{
				if (container.IsEquals(current))
					return true;
			}
			return false;
		}

		public void BeginInit()
		{
			isDirtyLocker.Lock();
		}
		public void EndInit()
		{
			isDirtyLocker.Unlock();
		}
		/// <summary>
		/// Base containers are processed before custom ones. Example: with theme name "Office", a
		/// container named "Office" is applied and one named "Dark" is released, so switching
		/// themes swaps dictionaries without rebuilding the lists.
		/// </summary>
		public void Apply()
		{
			if (IsDirty) return;
			ValidateResourceDictionaries();
			string themeName = ThemeManager.GetThemeName(Owner);
			for (int i = 0; i < BaseResourceContainers.Count; i++)
				ApplyContainer(themeName, BaseResourceContainers[i]);
			for (int i = 0; i < CustomResourceContainers.Count; i++)
				ApplyContainer(themeName, CustomResourceContainers[i]);
		}
		/// <summary>
		/// Adds each dictionary only if it is missing, in the order base, custom, color scheme.
		/// Later merged dictionaries are searched first, so color scheme entries override custom
		/// ones, and custom entries override base ones.
		/// </summary>
		void ValidateResourceDictionaries()
		{
			Collection<ResourceDictionary> dicts = ResourceDictionaryHelper.GetResources(Owner).MergedDictionaries;
			if (!dicts.Contains(BaseResources))
				dicts.Add(BaseResources);
			if (!dicts.Contains(Resources))
				dicts.Add(Resources);
			if (!dicts.Contains(ColorSchemeResources))
				dicts.Add(ColorSchemeResources);
		}

		void ApplyContainer(string themeName, ResourceContainer container)
		{
			if (container.Name == themeName)
			{
				container.Apply(this);
				return;
			}
			container.Release(this);
		}
		IList<ResourceContainer> GetPredefinedResourceContainers(DependencyObject d)
		{
			List<ResourceContainer> results = new List<ResourceContainer>();
			if (ShouldLoadResources(d))
			{
				ICollection<ResourceContainer> resources = GetResourceContainers(d);
				foreach (ResourceContainer rc in resources)
				{
					results.Add(rc);
				}
			}
			return results;
		}
		/// <summary>
		/// True when d implements ISupportDXThemes or DefaultControlStyles reports resources for
		/// its type.
		/// </summary>
		bool ShouldLoadResources(DependencyObject d)
		{
			return d is ISupportDXThemes || DefaultControlStyles.ShouldLoadResources(d.GetType());
		}
		/// <summary>
		/// Combines both sources, so an element that satisfies both contributes containers from
		/// each.
		/// </summary>
		ICollection<ResourceContainer> GetResourceContainers(DependencyObject d)
		{
			List<ResourceContainer> resources = new List<ResourceContainer>();
			if (d is ISupportDXThemes)
			{
				resources.AddRange(((ISupportDXThemes)d).GetThemeResources());
			}
			if (DefaultControlStyles.ShouldLoadResources(d.GetType()))
			{
				resources.AddRange(DefaultControlStyles.GetResourceContainers(d.GetType()));
			}
			return resources;
		}
	}
	/// <summary>
	/// Custom container list that flags every added container as custom and, once sealed, rejects
	/// changes.
	/// </summary>
	public class CustomResourcesList : System.Collections.ObjectModel.ObservableCollection<ResourceContainer>, ICloneable
	{
		public bool IsSealed { get; internal set; }
		/// <summary>
		/// Base notification runs first, then a sealed list throws. Each added container gets
		/// IsCustomResourceContainer set, which makes it load into its custom dictionary instead of
		/// the base one.
		/// </summary>
		protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
		{
			base.OnCollectionChanged(e);
			if (IsSealed)
				throw new Exception();
			if (e.NewItems == null)
				return;
			foreach (ResourceContainer rc in e.NewItems)
				rc.IsCustomResourceContainer = true;
		}
		/// <summary>
		/// Also seals each container, so their properties cannot change either.
		/// </summary>
		public void Seal()
		{
			IsSealed = true;
			foreach (ResourceContainer rc in this)
				rc.Seal();
		}
		#region ICloneable Members
		/// <summary>
		/// Makes a deep copy through each container's Clone. The copy starts unsealed, and its Add
		/// calls mark every clone as custom.
		/// </summary>
		public object Clone()
		{
			CustomResourcesList list = new CustomResourcesList();
			foreach (ResourceContainer rc in this)
			{
				list.Add((ResourceContainer)rc.Clone());
			}
			return list;
		}
		#endregion
	}
}
