/*
 * Marker attribute that carries no data and can be applied only to fields.
 */
using System;
using System.Windows;

namespace DevExpress.Wpf.Core.Native {
	[AttributeUsage(AttributeTargets.Field)]
	public class IgnoreDependencyPropertiesConsistencyCheckerAttribute : Attribute {
	}
}
