/*
 * Shows the pages built by a PrintingSystem in a WPF document viewer and keeps the preview's
 * toolbar state in step with that system. Assigning PrintingSystem hooks its page-building events,
 * installs a progress reflector and a command handler, and moves the viewer's Document between
 * null and the system's paginator source as pages appear. Routed commands are bound once for the
 * class and dispatched to the command handler. Their enabled state comes from a CommandSet and is
 * further blocked by browser hosting, an active print job or a running export or send. Zoom is
 * held both as a numeric Zoom and as a ZoomMode, and fit modes are reapplied on every resize.
 */
#region Using Directives

using DevExpress.Utils;
using DevExpress.Wpf.Core;
using DevExpress.Wpf.Printing;
using DevExpress.Wpf.Printing.Native;
using DevExpress.Wpf.Utils.Themes;
using DevExpress.XtraPrinting;
using DevExpress.XtraPrinting.Localization;
using DevExpress.XtraPrinting.Native;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Interop;
using System.Drawing.Printing;
using System.Printing;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Threading;

#endregion

namespace DevExpress.Wpf.Printing.UI {
    [DXToolboxBrowsable]
    public class PrintPreview : DocumentViewer, ISupportDXThemes {
        // Fields...
        float fMinZoom = 0.1f;
        /// <summary>
        /// Zoom bounds and current zoom factor that UpdateCommands hands to the command set when it
        /// decides which zoom commands are enabled.
        /// </summary>
        float fMaxZoom = 5.00f;
        float fZoom = 1;

        // Properties...
        [Description("Gets or sets a PrintingSystem object that provides a document to be represented in the PrintPreview control.")]
        public PrintingSystem PrintingSystem {
            get { return (PrintingSystem)GetValue(PrintingSystemProperty); }
            // Assigning a value runs OnPrintingSystemChanged through the property's change
            // callback, which unhooks the old system and hooks the new one.
            set { SetValue(PrintingSystemProperty, value); }
        }

        [Description("Gets or sets a value specifying the visibility of the progress bar.")]
        public bool ProgressVisibility {
            get { return (bool)GetValue(ProgressVisibilityProperty); }
            // Read-only dependency property: only this class can write it, through the private
            // key, so outside code goes through SetProgressVisibility.
            private set { this.SetValue(ProgressVisibilityPropertyKey, value); }
        }

        [Description("Gets or sets the current value of the progress bar.")]
        public int ProgressValue {
            get { return (int)GetValue(ProgressValueProperty); }
            private set { this.SetValue(ProgressValuePropertyKey, value); }
        }

        [Description("Gets or sets the maximum value for the progress bar.")]
        public int ProgressMaximum {
            get { return (int)GetValue(ProgressMaximumProperty); }
            private set { this.SetValue(ProgressMaximumPropertyKey, value); }
        }

        [Description("Gets or sets the display format of the Current Page toolbar item.")]
        public string CurrentPageDisplayFormat {
            get { return (string)GetValue(CurrentPageDisplayFormatProperty); }
            // Changing the format regenerates CurrentPageDisplayText at once through the
            // property's change callback.
            set { SetValue(CurrentPageDisplayFormatProperty, value); }
        }

        [Description("Gets or sets the display text of the Current Page toolbar item.")]
        public string CurrentPageDisplayText {
            get { return (string)GetValue(CurrentPageDisplayTextProperty); }
            // Derived value, written only by RefreshCurrentPageDisplayText from the format,
            // MasterPageNumber and PageCount.
            private set { this.SetValue(CurrentPageDisplayTextPropertyKey, value); }
        }

        [Description("Gets or sets the display format of the Zoom toolbar item.")]
        public string ZoomDisplayFormat {
            get { return (string)GetValue(ZoomDisplayFormatProperty); }
            set { SetValue(ZoomDisplayFormatProperty, value); }
        }

        [Description("Gets or sets the display text of the Zoom toolbar item.")]
        public string ZoomDisplayText {
            get { return (string)GetValue(ZoomDisplayTextProperty); }
            // Derived value, written only by RefreshZoomDisplayText whenever Zoom or
            // ZoomDisplayFormat changes.
            private set { this.SetValue(ZoomDisplayTextPropertyKey, value); }
        }

        [Description("Provides access to a list of available zoom values.")]
        [Obsolete]
#pragma warning disable 618
        public static ReadOnlyCollection<double> ZoomValues { get { return zoomValues; } }
#pragma warning restore 618

        /// <summary>
        /// Shared list for zoom pickers, filled once by the static constructor through
        /// CreateZoomModes.
        /// </summary>
        [ 
        Browsable(false), Description("For internal use only."), EditorBrowsable(EditorBrowsableState.Never), 
        DXBrowsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
        ]
        public static ReadOnlyCollection<object> ZoomModes { get { return zoomModes; } }

        /// <summary>
        /// Fixed zoom steps on the same percentage scale as the Zoom default of 100.0.
        /// </summary>
        static readonly ReadOnlyCollection<double> zoomValues = new ReadOnlyCollection<double>(
            new double[]{ 25, 50, 75, 100, 150, 200, 500 }
        );
        /// <summary>
        /// Assigned in the static constructor; static field initializers run before its body, so
        /// zoomValues is already filled when CreateZoomModes reads it.
        /// </summary>
        static readonly ReadOnlyCollection<object> zoomModes;
        /// <summary>
        /// Null while no PrintingSystem is assigned; a new handler is created for each system in
        /// OnPrintingSystemChanged.
        /// </summary>
        PSCommandHandler commandHandler;
        /// <summary>
        /// Holds the enabled flag of every id in PrintPreviewCommands.AllCommandIds; its Dirty flag
        /// tells UpdateCommands whether anything changed.
        /// </summary>
        CommandSet commandSet;
        /// <summary>
        /// Its Started and Completed events trigger a command requery, and while Active is set,
        /// print, export and send commands are disabled.
        /// </summary>
        DocumentPrinter documentPrinter;

        [Browsable(false), EditorBrowsable(EditorBrowsableState.Never)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), DXBrowsable(false), Description("For internal use only.")]
        public ZoomMode ZoomMode {
            // Setting a new mode runs OnZoomModeChanged, which applies it through ZoomToMode.
            get { return (ZoomMode)GetValue(ZoomModeProperty); }
            set { SetValue(ZoomModeProperty, value); }
        }

        [Description("Gets or sets the number of the currently selected page. ")]
        public int SelectedPageNumber {
            get { return (int)GetValue(SelectedPageNumberProperty); }
            // Starts at -1. OnMasterPageNumberChanged copies the real page into it, and user edits
            // run OnCurrentPageChanged, which either navigates or reverts.
            set { SetValue(SelectedPageNumberProperty, value); }
        }

        // Attached properties...
        public static readonly DependencyProperty PrintPreviewProperty =
            DependencyProperty.RegisterAttached("PrintPreview", typeof(PrintPreview), typeof(PrintPreview), new UIPropertyMetadata(null));

        /// <summary>
        /// Attached property with a null default that lets another element record which preview it
        /// belongs to.
        /// </summary>
        public static PrintPreview GetPrintPreview(DependencyObject obj) {
            return (PrintPreview)obj.GetValue(PrintPreviewProperty);
        }
        public static void SetPrintPreview(DependencyObject obj, PrintPreview value) {
            obj.SetValue(PrintPreviewProperty, value);
        }

        // Dependency properties
        static readonly DependencyPropertyKey ProgressValuePropertyKey =
            DependencyProperty.RegisterReadOnly("ProgressValue", typeof(int), typeof(PrintPreview), new UIPropertyMetadata(0));
        public static readonly DependencyProperty ProgressValueProperty = ProgressValuePropertyKey.DependencyProperty;

        static readonly DependencyPropertyKey ProgressMaximumPropertyKey =
            DependencyProperty.RegisterReadOnly("ProgressMaximum", typeof(int), typeof(PrintPreview), new UIPropertyMetadata(100));
        public static readonly DependencyProperty ProgressMaximumProperty = ProgressMaximumPropertyKey.DependencyProperty;

        static readonly DependencyPropertyKey ProgressVisibilityPropertyKey =
            DependencyProperty.RegisterReadOnly("ProgressVisibility", typeof(bool), typeof(PrintPreview), new UIPropertyMetadata(false));
        public static readonly DependencyProperty ProgressVisibilityProperty = ProgressVisibilityPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CurrentPageDisplayFormatProperty =
            DependencyProperty.Register("CurrentPageDisplayFormat", typeof(string), typeof(PrintPreview),
            new UIPropertyMetadata(PrintPreviewLocalizer.GetString(PrintPreviewStringId.CurrentPageDisplayFormat),
            (s, e) => ((PrintPreview)s).RefreshCurrentPageDisplayText()));
        static readonly DependencyPropertyKey CurrentPageDisplayTextPropertyKey =
            DependencyProperty.RegisterReadOnly("CurrentPageDisplayText", typeof(string), typeof(PrintPreview), new UIPropertyMetadata(null));
        public static readonly DependencyProperty CurrentPageDisplayTextProperty = CurrentPageDisplayTextPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ZoomDisplayFormatProperty =
            DependencyProperty.Register("ZoomDisplayFormat", typeof(string), typeof(PrintPreview),
            new UIPropertyMetadata(PrintPreviewLocalizer.GetString(PrintPreviewStringId.ZoomDisplayFormat),
            (s, e) => ((PrintPreview)s).RefreshZoomDisplayText()));
        static readonly DependencyPropertyKey ZoomDisplayTextPropertyKey =
            DependencyProperty.RegisterReadOnly("ZoomDisplayText", typeof(string), typeof(PrintPreview), new UIPropertyMetadata(null));
        public static readonly DependencyProperty ZoomDisplayTextProperty = ZoomDisplayTextPropertyKey.DependencyProperty;

        public static readonly DependencyProperty PrintingSystemProperty =
            DependencyProperty.Register("PrintingSystem", typeof(PrintingSystem), typeof(PrintPreview), new UIPropertyMetadata(null,
            (d, e) => ((PrintPreview)d).OnPrintingSystemChanged((PrintingSystem)e.OldValue, (PrintingSystem)e.NewValue)));

        /// <summary>
        /// The default ZoomMode(100) does not raise the change callback, so ZoomToMode is not run
        /// at startup; the Zoom default of 100.0 matches it.
        /// </summary>
        public static readonly DependencyProperty ZoomModeProperty =
           DependencyProperty.Register("ZoomMode", typeof(ZoomMode), typeof(PrintPreview),
           new UIPropertyMetadata(new ZoomMode(100), (d, e) => ((PrintPreview)d).OnZoomModeChanged((ZoomMode)e.NewValue))
        );

        public static readonly DependencyProperty SelectedPageNumberProperty =
            DependencyProperty.Register("SelectedPageNumber", typeof(int), typeof(PrintPreview),
            new UIPropertyMetadata(-1, (d, e) => ((PrintPreview)d).OnCurrentPageChanged((int)e.NewValue)));

        /// <summary>
        /// Inheriting, read-only attached value: a value set on an element flows to its
        /// descendants, and only this assembly can set it through the internal setters.
        /// </summary>
        static readonly DependencyPropertyKey UsablePageWidthPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("UsablePageWidth", typeof(double), typeof(PrintPreview),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty UsablePageWidthProperty =
            UsablePageWidthPropertyKey.DependencyProperty;
        static readonly DependencyPropertyKey UsablePageHeightPropertyKey =
            DependencyProperty.RegisterAttachedReadOnly("UsablePageHeight", typeof(double), typeof(PrintPreview),
            new FrameworkPropertyMetadata(0.0, FrameworkPropertyMetadataOptions.Inherits));
        public static readonly DependencyProperty UsablePageHeightProperty =
            UsablePageHeightPropertyKey.DependencyProperty;

        public static double GetUsablePageWidth(DependencyObject obj) {
            return (double)obj.GetValue(UsablePageWidthProperty);
        }
        internal static void SetUsablePageWidth(DependencyObject obj, double value) {
            obj.SetValue(UsablePageWidthPropertyKey, value);
        }
        public static double GetUsablePageHeight(DependencyObject obj) {
            return (double)obj.GetValue(UsablePageHeightProperty);
        }
        internal static void SetUsablePageHeight(DependencyObject obj, double value) {
            obj.SetValue(UsablePageHeightPropertyKey, value);
        }

        static PrintPreview() {
            Type ownerType = typeof(PrintPreview);
            DefaultStyleKeyProperty.OverrideMetadata(ownerType, new FrameworkPropertyMetadata(ownerType));
            // PageCount and MasterPageNumber are read-only in the base viewer, so their keys are
            // passed when overriding metadata to attach callbacks that refresh the page text; the
            // Zoom override does the same for the zoom text.
            PageCountProperty.OverrideMetadata(typeof(PrintPreview), new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.None, PageCountPropertyChangedCallback), PageCountPropertyKey);
            MasterPageNumberProperty.OverrideMetadata(typeof(PrintPreview), new FrameworkPropertyMetadata(0,
                FrameworkPropertyMetadataOptions.None, MasterPageNumberPropertyChangedCallback), MasterPageNumberPropertyKey);
            ZoomProperty.OverrideMetadata(typeof(PrintPreview), new FrameworkPropertyMetadata(100.0,
                FrameworkPropertyMetadataOptions.None, ZoomPropertyChangedCallback));

            // Binds each command id once at class level, so every PrintPreview instance receives
            // these commands without per-instance bindings.
            foreach (PrintingSystemCommand commandId in PrintPreviewCommands.AllCommandIds) {
                RegisterCommandBinding(commandId);
            }
            zoomModes = CreateZoomModes();
        }
        /// <summary>
        /// Produces the seven numeric modes 25, 50, 75, 100, 150, 200 and 500, then a Separator,
        /// then one mode per ZoomFitMode value in enum order.
        /// </summary>
        private static ReadOnlyCollection<object> CreateZoomModes() {
            List<object> list = new List<object>();
            foreach (double value in zoomValues) {
                double realValue = value;
                list.Add(new ZoomMode(realValue));
            }
            list.Add(new Separator());
            foreach (ZoomFitMode fitMode in Enum.GetValues(typeof(ZoomFitMode))) {
                list.Add(new ZoomMode(fitMode));
            }
            return new ReadOnlyCollection<object>(list);
        }
        private static void RegisterCommandBinding(PrintingSystemCommand commandId) {
            // The handlers cast the sender to PrintPreview and forward to its instance methods, so
            // the binding itself holds no per-instance state.
            CommandManager.RegisterClassCommandBinding(typeof(PrintPreview), new CommandBinding(PrintPreviewCommands.GetCommandById(commandId),
                new ExecutedRoutedEventHandler((d, e) => ((PrintPreview)d).ExecuteCommand(e)),
                new CanExecuteRoutedEventHandler((d, e) => ((PrintPreview)d).CanExecuteCommand(e))));
        }

        public PrintPreview() {
            // Both texts are computed before anything else, so they reflect the default formats
            // instead of staying null.
            RefreshCurrentPageDisplayText();
            RefreshZoomDisplayText();
            SizeChanged += PrintPreview_SizeChanged;
            commandSet = new CommandSet(PrintPreviewCommands.AllCommandIds);
            documentPrinter = new DocumentPrinter();
            documentPrinter.Started += documentPrinter_StateChanged;
            documentPrinter.Completed += documentPrinter_StateChanged;
        }
        /// <summary>
        /// Re-runs CanExecute when a print job starts or ends, so the print, export and send
        /// buttons follow documentPrinter.Active.
        /// </summary>
        void documentPrinter_StateChanged(object sender, EventArgs e) {
            CommandManager.InvalidateRequerySuggested();
        }

        void PrintPreview_SizeChanged(object sender, SizeChangedEventArgs e) {
            // Only fit modes depend on the control's size; a fixed percentage stays as it is on
            // resize.
            if(ZoomMode.IsFitMode) ZoomToMode(ZoomMode);
        }
        static void PageCountPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((PrintPreview)d).RefreshCurrentPageDisplayText();
        }
        static void MasterPageNumberPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((PrintPreview)d).RefreshCurrentPageDisplayText();
        }
        static void ZoomPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((PrintPreview)d).RefreshZoomDisplayText();
        }

        void UpdateCommands() {
            // Dirty is cleared first so that afterwards it shows only what this pass changed.
            commandSet.Dirty = false;
            if(ps != null) {
                // The command set takes a zero-based page index: MasterPageNumber 3 gives 2, and
                // with no pages the index is -1.
                int currentPageIndex = PageCount > 0 ? MasterPageNumber - 1 : -1;
                commandSet.UpdateCommands(currentPageIndex, fZoom, fMinZoom, fMaxZoom, false, ps.Document);
                commandSet.UpdateStopPageBuildingCommand(ps.Document.IsCreating, ps);
            }
            commandSet.UpdateOpenAndClosePreviewCommands(ps != null);
            // A requery is raised only when some enabled flag actually changed, which avoids
            // re-evaluating every command after each document event.
            if(commandSet.Dirty) {
                CommandManager.InvalidateRequerySuggested();
                commandSet.Dirty = false;
            }
        }
        void RefreshCurrentPageDisplayText() {
            // Argument {0} is the current page and {1} the page count; with a format such as "{0}
            // / {1}", page 3 of 10 gives "3 / 10".
            CurrentPageDisplayText = string.Format(CurrentPageDisplayFormat, MasterPageNumber, PageCount);
        }
        void RefreshZoomDisplayText() {
            ZoomDisplayText = string.Format(ZoomDisplayFormat, Zoom);
        }

        void ZoomToMode(ZoomMode zoomMode) {
            // A null mode is ignored and leaves both Zoom and ZoomMode unchanged.
            if(zoomMode == null) return;
            if(zoomMode.IsFitMode) {
                switch(zoomMode.ZoomFitMode) {
                case ZoomFitMode.PageWidth:
                    FitToWidth(); break;
                case ZoomFitMode.PageHeight:
                    FitToHeight(); break;
                case ZoomFitMode.WholePage:
                    // WholePage and TwoPages both fit pages across the view, with at most one or
                    // two pages side by side.
                    FitToMaxPagesAcross(1); break;
                case ZoomFitMode.TwoPages:
                    FitToMaxPagesAcross(2); break;
                }
            } else Zoom = zoomMode.ZoomValue;
            // When called from the ZoomMode change callback, this stores the same instance, so WPF
            // sees no change and the callback does not run again.
            ZoomMode = zoomMode;
        }

        #region PrintingSystem
        /// <summary>
        /// Mirror of the PrintingSystem property used by the event handlers; only
        /// OnPrintingSystemChanged writes it.
        /// </summary>
        PrintingSystem ps;
        void ps_BeforeBuildPages(object sender, EventArgs e) {
            // Detaches the viewer from the paginator before pages are rebuilt, so it does not show
            // pages that are about to be replaced.
            Document = null;
        }
        void ps_DocumentChanged(object sender, EventArgs e) {
            // The null check short-circuits before ps.Document is read; a system with no pages
            // leaves the viewer empty.
            if(ps == null || ps.Document.PageCount == 0) {
                Document = null;
            } else {
                // The paginator source is attached only when Document is null, so repeated
                // DocumentChanged events during building keep the same source in place.
                if(Document == null) {
                    Document = ps.PaginatorSource;
                }
            }
            UpdateCommands();
        }
        void ps_AfterBuildPages(object sender, EventArgs e) {
            UpdateCommands();
            // Re-running the master-page logic after a build copies the current page into
            // SelectedPageNumber.
            OnMasterPageNumberChanged();
        }
        void OnPrintingSystemChanged(PrintingSystem oldValue, PrintingSystem newValue) {
            // Handlers and the progress reflector are taken off the old system so it no longer
            // drives this control.
            if(oldValue != null) {
                oldValue.DocumentChanged -= ps_DocumentChanged;
                oldValue.BeforeBuildPages -= ps_BeforeBuildPages;
                oldValue.AfterBuildPages -= ps_AfterBuildPages;
                oldValue.ProgressReflector = null;
                commandHandler = null;
            }
            ps = newValue;
            if(ps != null) {
                ps.DocumentChanged += ps_DocumentChanged;
                ps.BeforeBuildPages += ps_BeforeBuildPages;
                ps.AfterBuildPages += ps_AfterBuildPages;
                ps.ProgressReflector = new PrintPreviewProgressReflector(this);
                commandHandler = new PSCommandHandler(ps, this);
            }
            // Runs the document-changed handler once so that Document and the command state match
            // the new value straight away, including when it is null.
            ps_DocumentChanged(ps, EventArgs.Empty);
        }
        #endregion
        void OnZoomModeChanged(ZoomMode newZoomMode) {
            ZoomToMode(newZoomMode);
        }
        void OnCurrentPageChanged(int newPage) {
            // Ignored until a document is shown and a current page exists.
            if(Document == null || MasterPageNumber == 0) return;
            // Matching values end here, which stops the write-back from OnMasterPageNumberChanged
            // from navigating again.
            if(MasterPageNumber == newPage) return;
            // With 10 pages, entering 12 shows the page-not-found message and puts
            // SelectedPageNumber back to the current page instead of navigating.
            if(!CanGoToPage(newPage)) {
                MessageBoxHelper.Show(PreviewStringId.PageNotFound_Error_Text, new string[] { newPage.ToString() }, MessageBoxButton.OK, MessageBoxImage.Hand);
                SelectedPageNumber = MasterPageNumber;
            } else {
                GoToPage(newPage);
            }
        }
        protected override void OnMasterPageNumberChanged() {
            base.OnMasterPageNumberChanged();
            // Keeps the bound page number in step after any navigation, including navigation by
            // the base viewer's own commands.
            SelectedPageNumber = MasterPageNumber;
        }
        /// <summary>
        /// Assembly-internal entry points to the read-only progress properties, whose setters are
        /// private.
        /// </summary>
        internal void SetProgressValue(int progress) {
            ProgressValue = progress;
        }
        internal void SetProgressMaximum(int maximum) {
            ProgressMaximum = maximum;
        }
        internal void SetProgressVisibility(bool visibility) {
            ProgressVisibility = visibility;
        }
        internal void SetupPage() {
            try {
                // A Windows Forms dialog is filled from the system's page settings; PaperKind is
                // passed through as the raw paper kind number.
                System.Windows.Forms.PageSetupDialog pageSetupDialog = new System.Windows.Forms.PageSetupDialog();
                pageSetupDialog.EnableMetric = true;
                pageSetupDialog.PageSettings = new PageSettings();
                pageSetupDialog.PageSettings.Landscape = PrintingSystem.PageSettingsBase.Landscape;
                pageSetupDialog.PageSettings.Margins = PrintingSystem.PageSettingsBase.Margins;
                pageSetupDialog.PageSettings.PaperSize = new System.Drawing.Printing.PaperSize() { RawKind = (int)PrintingSystem.PageSettingsBase.PaperKind };
                // Only OK writes margins, paper kind and orientation back through Assign; Cancel
                // leaves the page settings unchanged.
                if(pageSetupDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
                    PrintingSystem.PageSettingsBase.Assign(pageSetupDialog.PageSettings.Margins, pageSetupDialog.PageSettings.PaperSize.Kind, pageSetupDialog.PageSettings.Landscape);
                }
            } catch(InvalidPrinterException) {
                // Raised when the printer settings behind the dialog are not valid; the user sees
                // an error message instead of the dialog.
                MessageBoxHelper.Show(PreviewStringId.PageSetup_Error_Text, new string[] { }, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        protected override void OnCancelPrintCommand() {
            documentPrinter.CancelPrint();
        }
        protected override void OnPrintCommand() {
            try {
                // Uses the shown document's paginator with the system's page settings and document
                // name; print-system errors are reported in a message box instead of propagating.
                documentPrinter.Print(Document.DocumentPaginator, PrintingSystem.PageSettingsBase, PrintingSystem.Document.Name, true);
            }
            catch (PrintSystemException ex) {
                MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        internal void PrintDirect() {
            try {
                // Same as OnPrintCommand but through the printer's direct-print path, with the
                // same error reporting.
                documentPrinter.PrintDirect(Document.DocumentPaginator, PrintingSystem.PageSettingsBase, PrintingSystem.Document.Name, true);
            }
            catch (PrintSystemException ex) {
                MessageBox.Show(ex.Message, null, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
        protected override void OnIncreaseZoomCommand() {
            base.OnIncreaseZoomCommand();
            // After the base step changes Zoom, the mode becomes a fixed percentage, so a previous
            // fit mode stops being reapplied on resize.
            ZoomMode = new ZoomMode(Zoom);
        }
        protected override void OnDecreaseZoomCommand() {
            base.OnDecreaseZoomCommand();
            ZoomMode = new ZoomMode(Zoom);
        }
        public void ExecuteCommand(ExecutedRoutedEventArgs e) {
            // The routed command is always a PrintPreviewCommand, and its id selects the action in
            // the command handler.
            commandHandler.HandleCommand(((PrintPreviewCommand)e.Command).Id);
        }
        public void CanExecuteCommand(CanExecuteRoutedEventArgs e) {
            PrintingSystemCommand commandId = ((PrintPreviewCommand)e.Command).Id;
            // Checks run in a fixed order: the browser restriction first, then the busy state for
            // print, export and send, and only then the command set's flag.
            if(BrowserInteropHelper.IsBrowserHosted && !CanExecuteCommandInBrowser(commandId)) {
                e.CanExecute = false;
                return;
            }
            if(IsExportOrSendCommand(commandId) || IsPrintCommand(commandId)) {
                // No second print, export or send can start while one is still running; the null
                // check covers the case where no system is assigned.
                if(documentPrinter.Active || commandHandler != null && commandHandler.ExportOrSendInProgress) {
                    e.CanExecute = false;
                    return;
                }
            }
            e.CanExecute = commandSet.IsCommandEnabled(commandId);
        }
        static bool CanExecuteCommandInBrowser(PrintingSystemCommand commandId) {
            // In a browser-hosted application, PrintDirect and every export or send command are
            // refused, while ordinary Print stays allowed.
            return commandId != PrintingSystemCommand.PrintDirect && !IsExportOrSendCommand(commandId);
        }
        static bool IsExportOrSendCommand(PrintingSystemCommand commandId) {
            // Covers the generic Export and Send commands as well as the format-specific ones
            // recognised by PSCommandHelper.
            return commandId == PrintingSystemCommand.Export || PSCommandHelper.IsExportCommand(commandId) ||
                commandId == PrintingSystemCommand.Send || PSCommandHelper.IsSendCommand(commandId);
        }
        static bool IsPrintCommand(PrintingSystemCommand commandId) {
            return commandId == PrintingSystemCommand.Print || commandId == PrintingSystemCommand.PrintDirect;
        }

        ICollection<ResourceContainer> ISupportDXThemes.GetThemeResources() {
            // Forwards to the protected virtual method so subclasses can change the theme set.
            return GetThemeResources();
        }
        protected virtual ICollection<ResourceContainer> GetThemeResources() {
            // One container for each of the four supported themes.
            return new List<ResourceContainer>() { 
                CreateResourceContainer("Azure"),
                CreateResourceContainer("Office2007Black"),
                CreateResourceContainer("Office2007Blue"),
                CreateResourceContainer("Office2007Silver"),
            };
        }
        ResourceContainer CreateResourceContainer(string name) {
            // The theme name doubles as the relative path; TargetType is the runtime type, so a
            // subclass registers resources for its own type.
            return new ResourceContainer() { Name = name, RelativePath = name, TargetType = this.GetType() };
        }
    }
}
