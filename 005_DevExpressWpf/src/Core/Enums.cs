/*
 * Declares shared enumerations for alignment, column best-fit, text alignment, drag kinds, drop
 * placement, editor activation, floating containers, expansion and snapping. It also declares the
 * interfaces a drag-and-drop exchange is built on. An ISupportDragDrop source decides from a mouse
 * button event whether a drag may start. It creates an IDragElement that is moved by
 * UpdateLocation and ended by Destroy, and it lists the top-level containers whose IDropTarget
 * receives drag-over, leave and drop calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
namespace DevExpress.Wpf.Core {
	public enum Alignment { Near, Center, Far }
	public enum BestFitMode { Default, AllRows, VisibleRows, DistinctValues, Smart }
	public enum ColumnTextAlignment { Default, Left, Right, Center, Justify }
	public enum DragType { Remove, Move, Copy }
	public enum DropPlace { None, Next, Previous }
	public enum EditorShowMode { Default, MouseDown, MouseDownFocused, MouseUp, MouseUpFocused }
	public enum FloatingMode { Adorner, Window }
	public enum HorizontalExpandMode { None, FromLeftToRight, FromRightToLeft, FromCenterToEdge }
	public enum SnapperType { Floor, Ceil, Around }
	public enum VerticalExpandMode { None, FromTopToBottom, FromBottomToTop, FromCenterToEdge }
	#region other
	public interface IDragElement {
		 void UpdateLocation(Point newPos);
		 void Destroy();
	}
	public interface IDropTarget {
		void OnDragOver(UIElement source, Point pt);
		void OnDragLeave();
		void Drop(UIElement source, Point pt);
	}
	/// <summary>
	/// The factory receives the element under the drag and returns the IDropTarget that will get
	/// OnDragOver, OnDragLeave and Drop for that element.
	/// </summary>
	public interface IDropTargetFactory {
		IDropTarget CreateDropTarget(UIElement dropTargetElement);
	}
	public interface INotifyContentChanged {
		event EventHandler ContentChanged;
	}
	/// <summary>
	/// IsCompatibleDropTargetFactory lets a source accept or refuse a factory, and
	/// CreateEmptyDropTarget gives it a target to use when no factory applies.
	/// </summary>
	public interface ISupportDragDrop {
		FrameworkElement SourceElement { get; }
		bool CanStartDrag(object sender, System.Windows.Input.MouseButtonEventArgs e);
		IDragElement CreateDragElement();
		IEnumerable<UIElement> GetTopLevelDropContainers();
		IDropTarget CreateEmptyDropTarget();
		bool IsCompatibleDropTargetFactory(IDropTargetFactory factory);
	}
	#endregion
}
