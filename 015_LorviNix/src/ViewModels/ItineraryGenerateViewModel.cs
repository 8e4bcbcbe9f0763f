using System;
using System.Linq;
using System.Windows.Input;
using LorviNix.Commands;
using LorviNix.Constants;
using LorviNix.Helpers;
using LorviNix.Models;
using LorviNix.Models.CustomerSpecific;
using LorviNix.ViewModels.CustomerSpecific;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;

namespace LorviNix.ViewModels
{
    /// <summary>
    /// The main window's view model: owns the commands, hands the chosen template's settings to
    /// the model, answers the model's redraw events and builds the preview HTML on demand.
    /// </summary>
    public class ItineraryGenerateViewModel : NotifyHelperBase
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<ItineraryGenerateViewModel>();

        private bool _showPleaseWait = true;
        private string _previewHTML;
        private string _telvonexResendReason;
        private bool _telvonexShowResendReasonField;
        private string _versionMessage;

        public ItineraryGenerateViewModel(ItineraryGenerateOptions model)
        {
            Model = model;
            TAG = new TAGLocationViewModel(model);
            var addEmail = new AddEmailCommand(model);
            // The model does not notify, so the list and the cleared input are redrawn after adding.
            AddEmailCommand = new ActionCommand(p => { addEmail.Execute(p); RaisePropertyChanged("Model"); }, addEmail.CanExecute);
            PreviewCommand = new PreviewCommand(model, this);
            SendCommand = new SendCommand(model, this);
            RefreshCommand = new RefreshCommand(model, this);
            CopyToClipboardCommand = new CopyToClipboard(this);
            PopulateResendReasonsCommand = new SoldaRixPopulateReasons(this);
        }

        public ItineraryGenerateOptions Model { get; }

        public TAGLocationViewModel TAG { get; }

        public ICommand AddEmailCommand { get; }
        public ICommand PreviewCommand { get; }
        public ICommand SendCommand { get; }
        public ICommand RefreshCommand { get; }
        public ICommand CopyToClipboardCommand { get; }
        public ICommand PopulateResendReasonsCommand { get; }

        public string Title => $"{ProductNames.DisplayName} {Properties.Settings.Default.AppVersion}";

        public bool ShowPleaseWait
        {
            get { return _showPleaseWait; }
            set
            {
                _showPleaseWait = value;
                RaisePropertyChanged("ShowPleaseWait");
            }
        }

        /// <summary>
        /// Generated from the booking with the current choices when read while empty; setting it
        /// empty makes the next read generate it again.
        /// </summary>
        public string PreviewHTML
        {
            get
            {
                if (string.IsNullOrEmpty(_previewHTML))
                {
                    var generator = new SendCommand(Model, this);
                    generator.GenerateHTMLforPreview();
                    _previewHTML = generator.HTMLString;
                }
                return _previewHTML;
            }
            set { _previewHTML = value; }
        }

        public TemplateDefinition SelectedTemplateDefinition
        {
            get { return Model.SelectedTemplateDefinition; }
            set { ApplyTemplate(value); }
        }

        public RemarkDefinition SelectedRemarkOption
        {
            get { return Model.SelectedRemarkOption; }
            set
            {
                Model.SelectedRemarkOption = value;
                RaisePropertyChanged("SelectedRemarkOption");
            }
        }

        public bool TimeIn24Hour
        {
            get { return Model.TimeIn24Hour; }
            set
            {
                Model.TimeIn24Hour = value;
                RaisePropertyChanged("TimeIn24Hour");
            }
        }

        /// <summary>
        /// The reasons for a resend, written to the booking as itinerary remarks after a SoldaRix
        /// send.
        /// </summary>
        public string TELVONEXResendReason
        {
            get { return _telvonexResendReason; }
            set
            {
                _telvonexResendReason = value;
                if (Model.TPEDetails != null) { Model.TPEDetails.SoldaRixResendReasons = value; }
                RaisePropertyChanged("TELVONEXResendReason");
            }
        }

        public bool TELVONEXShowResendReasonField
        {
            get { return _telvonexShowResendReasonField; }
            set
            {
                _telvonexShowResendReasonField = value;
                RaisePropertyChanged("TELVONEXShowResendReasonField");
            }
        }

        public string VersionMessage
        {
            get { return _versionMessage; }
            set
            {
                _versionMessage = value;
                RaisePropertyChanged("VersionMessage");
            }
        }

        /// <summary>
        /// Redraws every binding after the model has read a booking; the old preview is dropped.
        /// </summary>
        public void Refresh()
        {
            _previewHTML = null;
            RaisePropertyChanged(string.Empty);
        }

        /// <summary>
        /// Tells the user when the licence service names a newer version than this one.
        /// </summary>
        public void CheckVersion(string latestVersion)
        {
            if (!string.IsNullOrWhiteSpace(latestVersion) && new Version(Properties.Settings.Default.AppVersion) < new Version(latestVersion))
            {
                _log.Information("Version {AppVersion} out of date, {LatestVersion} available", Properties.Settings.Default.AppVersion, latestVersion);
                VersionMessage = $"Version {latestVersion} of {ProductNames.DisplayName} is available";
            }
        }

        public void SelectDefaultTemplate(object sender, DefaultTemplateEventArgs e)
        {
            ApplyTemplate(Model.TemplateDefinitions.FirstOrDefault(t => t.DisplayName == e.TemplateDisplayName));
        }

        public void SelectDefaultRemark(object sender, DefaultRemarkEventArgs e)
        {
            SelectedRemarkOption = Model.RemarkOptions.FirstOrDefault(r => r.DisplayName == e.RemarkDisplayName);
        }

        public void CallRedrawFinished(object sender, CallRedrawFinishedEventArgs e)
        {
            Refresh();
            ShowPleaseWait = false;
        }

        /// <summary>
        /// Selects the template and sets up what it implies: its customer mode, the outputs that
        /// Send produces, its time format (or the TAG office's clock) and its own From address,
        /// which gives way to the agent's again when another template is chosen.
        /// </summary>
        private void ApplyTemplate(TemplateDefinition template)
        {
            string previousFromOverride = Model.SelectedTemplateDefinition?.FromEmail_Template;
            Model.SelectedTemplateDefinition = template;
            if (template != null)
            {
                _log.Information("Template {Template} selected", template.DisplayName);
                Model.CustomSelectedTemplateChanged();
                Model.OutputOptionsForTemplate = template.PermittedOutputs;
                TAGOfficeLocation office = Model.TAGMode ? Model.TAGDetails?.TAGOfficeLocationSelected : null;
                Model.TimeIn24Hour = office?.Use24HourClock ?? template.TimeIn24HrFormat;
                if (!string.IsNullOrEmpty(template.FromEmail_Template))
                {
                    Model.FromEmail = template.FromEmail_Template;
                }
                else if (!string.IsNullOrEmpty(previousFromOverride) && Model.FromEmail == previousFromOverride)
                {
                    Model.FromEmail = Model.FromEmail_Saved;
                }
                if (Model.TPEDetails != null) { Model.TPEDetails.SoldaRixResendReasons = TELVONEXResendReason; }
            }
            Refresh();
        }
    }
}
