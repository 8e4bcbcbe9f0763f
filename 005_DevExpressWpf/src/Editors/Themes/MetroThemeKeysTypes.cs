/*
 * Enumerates symbolic keys for theme resources such as brushes, control templates and styles. The
 * keys cover standard buttons, panels, popups, list and radio controls, scroll bars, sliders, tab
 * controls, tooltips and floating containers, in two namespaces within the one file. Members have
 * no explicit values, so each one's number comes from its position, and reordering or inserting
 * members changes the values of those that follow. Two small interfaces let a control return its
 * theme resources and initialize a design-time preview.
 */
using System.Collections.Generic;
namespace DevExpress.Wpf.Editors.Themes {
	public enum StandardControlsThemeKeys {
		ButtonStyle
	}
}
namespace DevExpress.Wpf.Utils.Themes {
	/// <summary>
	/// Brush and gradient keys for panels, buttons, check and radio marks, lists and text editors.
	/// DemoPanelElementsOpacity is 0 and each later member is one higher, so
	/// EditorButtonHottrackGlare, the 39th, is 38.
	/// </summary>
	public enum BrushesThemeKeys {
		DemoPanelElementsOpacity,
		PanelCenterGradient,
		PanelBottomGradient,
		PanelTopGradient,
		PanelShow,
		PanelBorder,
		PanelBackground,
		OpacityMaskGradient,
		SelectedGreenLight,
		NormalBlueGradient,
		NormalGlareGradient,
		SelectedGlareGradient,
		GroupBoxBorderBrush,
		ControlEmboss,
		EditorButtonBorderGradient, 
		ButtonNormalGradient,
		ButtonNormalGlare,
		EditorButtonPressedGradient,
		EditorButtonPressedGlare,
		CheckRadioFillNormal,
		CheckRadioStrokeNormal,
		RadioCenter,
		RadioPoint,
		RadioHottrackGradient,
		RadioHottrackGlare,
		radioButtonNormalGradient,
		radioButtonNormalGlare,
		RadiobuttonNormalCenter,
		RadioButtonHottrackCenter,
		ListBorder,
		SelectedItem,
		HottrackItem,
		SortArrowGradient,
		EditorTexteditBorderGradient,
		EditorTextediBgGradient,
		EditorButtonNormalGlare,
		EditorButtonNormalGradient,
		EditorButtonHottrackGradient,
		EditorButtonHottrackGlare
	}
	/// <summary>
	/// This enum and several below end with a trailing comma, which C# allows in enum declarations
	/// and which adds no member.
	/// </summary>
	public enum ButtonThemeKeys {
		ButtonControlTemplate,
	}
	public enum ColorizerThemeKeys {
		ColorGroupControlTemplate,
		ColorGroupPanelTemplate,
	}
	/// <summary>
	/// Keys for the floating container's hosting templates (adorner, popup, window) and its parts:
	/// drag widget, size grip, caption, background, and close, minimize, maximize and restore
	/// buttons.
	/// </summary>
	public enum FloatingContainerThemeKey {
		FloatingContainerAdornerTemplate,
		FloatingContainerPopupTemplate,
		FloatingContainerWindowTemplate,
		FloatingContainerTemplate,
		FloatingContainerStyle,
		FloatingContainerDragWidgetTemplate,
		FloatingContainerSizeGripTemplate,
		FloatingContainerCloseButtonTemplate,
		FloatingContainerMinimizeButtonTemplate,
		FloatingContainerMaximizeButtonTemplate,
		FloatingContainerRestoreButtonTemplate,
		FloatingContainerCaptionTemplate,
		FloatingContainerBackground
	}
	public enum GroupBoxThemeKeys {
		ControlTemplate
	}
	/// <summary>
	/// Initialize returns a bool, so a preview control reports a result from its setup.
	/// </summary>
	public interface IDesignTimePreviewControl {
		bool Initialize();
	}
	/// <summary>
	/// A control hands back the ResourceContainer items holding its theme resources as a collection
	/// the caller can enumerate or count.
	/// </summary>
	public interface ISupportDXThemes {
		System.Collections.Generic.ICollection<ResourceContainer> GetThemeResources();
	}
	public enum LabelThemeKeys { ControlTemplate }
	public enum ListBoxThemeKeys { ControlTemplate, ItemContainerStyle, ItemContainerTemplate }
	public enum PanelThemeKeys {
		ControlTemplate
	}
	public enum PopupBaseThemeKeys {
		BorderTemplate
	}
	public enum PopupPanelThemeKeys {
		ControlTemplate
	}
	public enum PseudoWindowKeys {
		BorderTemplate
	}
	public enum RadioButtonListThemeKeys {
		ControlTemplate,
		ItemContainerStyle
	}
	public enum RadioButtonThemeKeys {
		ControlTemplate
	}
	/// <summary>
	/// Covers general and grid-specific scroll bars, with styles and templates for each
	/// orientation, arrow and page buttons, thumbs and corners, and Base styles for the grid
	/// variants.
	/// </summary>
	public enum ScrollBarThemeKeys {
		ScrollBarVertStyle,
		ScrollBarHorzStyle,
		ScrollButtonDownStyle,
		ScrollButtonUpStyle,
		PageButtonStyle,
		ScrollThumbVertStyle,
		ScrollThumbHorzStyle,
		ScrollButtonRightStyle,
		ScrollButtonLeftStyle,
		ScrollBarCornerStyle,
		ScrollingCornerStyle,
		ScrollButtonRightTemplate,
		ScrollButtonLeftTemplate,
		ScrollButtonUpTemplate,
		ScrollButtonDownTemplate,
		PageButtonTemplate,
		ScrollThumbHorzTemplate,
		ScrollThumbVertTemplate,
		GridScrollBarHorzStyle,
		GridScrollBarHorzTemplate,
		GridScrollBarVertStyle,
		GridScrollBarVertTemplate,
		GridScrollBarVertStyleBase,
		GridScrollBarHorzStyleBase,
		ScrollBarHorzTemplate,
		ScrollBarVertTemplate
	}
	public enum SeparatorThemeKeys {
		ControlTemplate
	}
	public enum SliderThemeKeys {
		SliderTemplate,
		SliderTemplateVert
	}
	/// <summary>
	/// Besides templates and a focus visual, it includes keys for a border brush and a tab item
	/// background.
	/// </summary>
	public enum TabControlThemeKeys {
		ControlTemplate,
		TabItemControlTemplate,
		TabItemFocusVisual,
		TabControlNormalBorderBrush,
		TabItemNormalBackground
	}
	public enum ToolTipThemeKeys {
		ControlTemplate
	}
	public enum UserControlThemeKeys {
		ControlTemplate
	}
}
