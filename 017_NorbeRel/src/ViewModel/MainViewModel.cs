/*
 * Backs the main window. It loads the saved configuration into a MainModel, exposes its sections
 * as bindable properties that read and write that model in place, and wires up the process, save,
 * timer-check and close commands. A manual click and the timer loop both go through ProcessNowCmd,
 * which passes this view model to the ticket check on a background task, while IsCurrentlyRunning
 * keeps runs from overlapping. The timer loop wakes once a minute while the schedule flag is on,
 * checks the settings and today's schedule entry, and starts a run when the clock minute matches.
 * SettingsValidated gates running, saving and switching the timer on.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.CommandWpf;
using GalaSoft.MvvmLight.Threading;
using NorbeRel.Helpers;
using NorbeRel.Model;
using NorbeRel.Properties;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;

namespace NorbeRel.ViewModel
{
    public class MainViewModel : ViewModelBase
    {
        private readonly static Serilog.ILogger _log = LogHelper.TicketInspectorLogger.ForContext<MainViewModel>();
        private bool _isCurrentRunning;
        private bool _outOfDateVersion;
        /// <summary>
        /// This holds the task of the current timer loop. The TimerActiveOnModel setter checks it,
        /// so a second loop is not started while one is still awaiting its delay.
        /// </summary>
        private Task _scheduleLoop;

        /// <summary>
        /// Most bindable properties below read and write this object directly, so edits live only
        /// in memory until SaveToConfig writes them out.
        /// </summary>
        internal MainModel _mainModel { get; set; }

        public RelayCommand ProcessNow { get; set; }
        public RelayCommand SaveSettings { get; set; }
        public RelayCommand CloseApp { get; set; }
        public RelayCommand<RoutedEventArgs> ValidateSettingsForTimer { get; set; }
        public RelayCommand OfficeCollectionChanged { get; set; }
        /// <summary>
        /// This is a plain auto-property that raises no change notice of its own. The view sees a
        /// new value only because the OutOfDateVersion setter raises a notice for it.
        /// </summary>
        public string ApplicationVersionTooltip { get; set; } = "Click to view release notes";
        /// <summary>
        /// Both dates are taken once, when the view model is built: now, and 24 hours later.
        /// </summary>
        public DateTime StartDate { get; set; } = DateTime.Now;
        public DateTime EndDate { get; set; } = DateTime.Now.AddDays(1);

        #region Main View load command, start of application
        public MainViewModel()
        {
            DispatcherHelper.Initialize(); //initiates DispatcherHelper for gui updates, that are on separate thread

            // The list is reset before any run can start, so the static list on EmailDataModel is
            // never null once this view model exists.
            EmailDataModel.ErrorsReported = new List<string>();
            // The model must be loaded before the commands and the timer loop are created, because
            // their checks read its sections straight away.
            _mainModel = MainModel.Populate();

            #region Setup Command Execs
            // The lambda discards the task returned by ProcessNowCmd. Errors are caught and logged
            // inside that method rather than by the command.
            ProcessNow = new RelayCommand(() => ProcessNowCmd(true), () => CanProcessNow(), false);
            SaveSettings = new RelayCommand(() => SaveSettingsCmd(), () => true, false);
            CloseApp = new RelayCommand(() => CloseAppCmd(), () => true, false);
            ValidateSettingsForTimer = new RelayCommand<RoutedEventArgs>((e) => ValidateSettingsForTimerCmd(e), false);
            // Editing rows inside the office list does not go through the OfficeQueueCollection
            // setter, so this command re-raises isEmulatePossible for the view.
            OfficeCollectionChanged = new RelayCommand(() => RaisePropertyChanged("isEmulatePossible"), false);
            #endregion

            // When the schedule flag is off, the loop's while condition is false at once, so the
            // task completes without waiting. A later TimerActiveOnModel = true then starts a
            // fresh loop.
            _scheduleLoop = ProcessOnTaskDelay(); //startup app for timed runs

            if (!TimerActiveOnModel) //if process schedule false - allow exit now, otherwise exit command will check config
            {
                CanExit = true;
            }

        }
        #endregion

        #region Binding For Log
        public ObservableCollection<string> LogMessages 
        {
            get { return LogHelper.LogMessages; }
        }
        #endregion

        #region IsCurrently Running
        public bool IsCurrentlyRunning
        {
            get { return _isCurrentRunning; }
            // The MvvmLight Set helper raises PropertyChanged only when the value actually
            // changes.
            set { Set(ref _isCurrentRunning, value); }
        }
        #endregion

        #region App Close Command Stuff
        public bool CanExit { get; set; }
        #endregion

        #region Project Version
        /// <summary>
        /// The build version is compared with the latest published one. For example, with a current
        /// version of 1.2.0 and a latest of 1.3.0, the tooltip and flag are set. With 1.3.0 and
        /// 1.3.0, the current version is stored as UserVersion if it is newer than the stored one.
        /// Version parsing throws on text it cannot read, such as a single number with no dot.
        /// </summary>
        public void CheckVersion(string latestVersion)
        {
            if (!string.IsNullOrWhiteSpace(latestVersion))
            {
                var currentVersion = new Version(ApplicationVersion);
                var newVersion = new Version(latestVersion);
                var userVersion = new Version(Settings.Default.UserVersion);

                if (currentVersion < newVersion)
                {
                    ApplicationVersionTooltip = $"Version out of date, v{newVersion} is available. Click to view release notes";
                    OutOfDateVersion = true;
                }
                else if (currentVersion > userVersion)
                {
                    Settings.Default.UserVersion = currentVersion.ToString();
                    Settings.Default.Save();
                }
            }
        }

        public bool OutOfDateVersion
        {
            get { return _outOfDateVersion; }
            // Setting this also raises ApplicationVersionTooltip, because CheckVersion changes the
            // tooltip just before setting the flag.
            set
            {
                _outOfDateVersion = value;
                RaisePropertyChanged("OutOfDateVersion");
                RaisePropertyChanged("ApplicationVersionTooltip");
            }
        }

        public string ApplicationVersion
        {
            get 
            { 
                return Settings.Default.AppVersion; 
            }
        }
        #endregion

        #region Is Scheduled Allowed
        /// <summary>
        /// This flag and the three below it are worked out on each read from GDS and
        /// UseWebServices. Those setters raise PropertyChanged with an empty name, which makes
        /// every binding re-read them.
        /// </summary>
        public bool isScheduleAllowed
        {
            get
            {
                return UseWebServices || GDS == "Galileo";
            }
        }

        public bool showGDSAPILogonDetails
        {
            get
            {
                return (!UseWebServices && GDS == "Galileo");
            }
        }

        public bool isAmadeusGDS
        {
            get
            {
                return GDS == "Amadeus";
            }
        }

        public bool isEmulatePossible
        {
            get
            {
                // The flag needs more than one office row. For example, with 2 rows and no web
                // services it is true; with web services on it is true only for the GDS value that
                // also enables scheduling without them.
                return OfficeQueueCollection.Count > 1 && (!UseWebServices || (UseWebServices && GDS == "Galileo"));
            }
        }

        #endregion

        #region GDS Settings
        public string GDS
        {
            get
            {
                return this._mainModel.GDSDetails.GDS;
            }
            set
            {
                this._mainModel.GDSDetails.GDS = value;
                // Picking this GDS value goes through the timer setter, which logs the change,
                // allows exit and switches the schedule off. Choosing any other GDS leaves the
                // schedule as it was.
                if (value == "Amadeus") TimerActiveOnModel = false;
                RaisePropertyChanged(string.Empty);
            }
        }
        /// <summary>
        /// Like the other plain pass-throughs here, this raises no change notice, so the view only
        /// learns about values it set itself.
        /// </summary>
        public string GDSUsername
        {
            get
            {
                return this._mainModel.GDSDetails.GDSUserName;
            }
            set
            {
                this._mainModel.GDSDetails.GDSUserName = value;
            }
        }
        public string GDSPword
        {
            get
            {
                return this._mainModel.GDSDetails.GDSPassword;
            }
            set
            {
                this._mainModel.GDSDetails.GDSPassword = value;
            }
        }
        public bool UseWebServices
        {
            get
            {
                return this._mainModel.GDSDetails.UseWebServices;
            }
            set
            {
                this._mainModel.GDSDetails.UseWebServices = value;
                RaisePropertyChanged(string.Empty);
            }
        }

        public bool IgnoreExch
        {
            get
            {
                return this._mainModel.ProcessingDetails.ProcessSettings.IgnoreExchange;
            }
            set
            {
                this._mainModel.ProcessingDetails.ProcessSettings.IgnoreExchange = value;
            }
        }

        public bool IgnoreNDC
        {
            get
            {
                return this._mainModel.ProcessingDetails.ProcessSettings.IgnoreNDC;
            }
            set
            {
                this._mainModel.ProcessingDetails.ProcessSettings.IgnoreNDC = value;
            }
        }

        public bool IgnoreLC
        {
            get
            {
                return this._mainModel.ProcessingDetails.ProcessSettings.IgnoreLowCost;
            }
            set
            {
                this._mainModel.ProcessingDetails.ProcessSettings.IgnoreLowCost = value;
            }
        }
        #endregion

        #region GDS Web Services
        public string WSAPIMainID
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.APIMainID;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.APIMainID = value;
            }
        }
        public string WSUsername
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.Username;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.Username = value;
            }
        }
        public string WSPassword
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.Password;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.Password = value;
            }
        }
        public string WSAmadeusWSAP
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.AmadeusWSAP;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.AmadeusWSAP = value;
            }
        }
        public string WSSabreClientID
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.SabreClientID;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.SabreClientID = value;
            }
        }
        public string WSSabreClientIDSecret
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.SabreClientIDSecret;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.SabreClientIDSecret = value;
            }
        }
        /// <summary>
        /// The bound name differs from the model field it maps to, GDSPCCOverride, and the JSON key
        /// follows the model.
        /// </summary>
        public string WSSabrePCCOverride
        {
            get
            {
                return this._mainModel.GDSDetails.WebServiceAPICredentials.GDSPCCOverride;
            }
            set
            {
                this._mainModel.GDSDetails.WebServiceAPICredentials.GDSPCCOverride = value;
            }
        }
        #endregion

        #region Base GDS Settings
        public bool UsingSabreWebServices
        {
            get
            {
                return UseWebServices && GDS == "Sabre";
            }
        }        
        
        public bool UsingAmadeusWebServices
        {
            get
            {
                return UseWebServices && GDS == "Amadeus";
            }
        }

        public bool UsingGalileo
        {
            get
            {
                return GDS == "Galileo";
            }
        }

        public DateTime DatePickerStartDateRange
        {
            get
            {
                // Both picker bounds are computed on each read relative to the current time: 3
                // days back and 330 days ahead.
                return DateTime.Now.AddDays(-3);
            }
        }

        public DateTime DatePickerEndDateRange
        {
            get
            {
                return DateTime.Now.AddDays(330);
            }
        }

        /// <summary>
        /// This lives only on the view model, so it is neither saved nor loaded with the config.
        /// </summary>
        public bool QueueOnly { get; set; }

        public List<OfficeQueueDetail> OfficeQueueCollection 
        { 
            get 
            { 
                // The null-conditional guards only _mainModel; a null ProcessingDetails would
                // still throw.
                return _mainModel?.ProcessingDetails.OfficeQueueDetails;               
            }

            set
            {                
                // Each entry is normalized in place before it is stored. For example, " ab1c "
                // becomes "AB1C", and a null office stays null.
                foreach (var officeQueue in value)
                {
                    officeQueue.OfficeOrPCC = officeQueue.OfficeOrPCC?.Trim().ToUpper();
                }
                _mainModel.ProcessingDetails.OfficeQueueDetails = value;
                RaisePropertyChanged("OfficeQueueCollection");
                RaisePropertyChanged("isEmulatePossible"); //for OfficeQueueCollection - trigger on Property Update
                RaisePropertyChanged("isAmadeusGDS");
            }
        }

        public bool AmadeusEmulateCmd
        {
            get
            {
                return this._mainModel.ProcessingDetails.AmadeusEmulateToCmd;
            }
            set
            {
                this._mainModel.ProcessingDetails.AmadeusEmulateToCmd = value;
            }
        }
        public bool ShouldEmulate
        {
            get
            {
                return this._mainModel.ProcessingDetails.ShouldEmulate;
            }
            set
            {
                this._mainModel.ProcessingDetails.ShouldEmulate = value;
            }
        }

        #endregion

        #region Schedule Settings
        public bool TimerActiveOnModel
        {
            get
            { 
                // The timer loop re-reads this on each pass, so switching it off stops the loop
                // after its current one-minute wait.
                return _mainModel.Schedule.ScheduleEnabled;
            }

            set
            {
                // A loop switched off less than a minute ago is still waiting and carries on, so a
                // new one is started only once the last has ended.
                _mainModel.Schedule.ScheduleEnabled = value;
                if (value)
                {
                    LogHelper.AddToLog(_log, "Timer Activated");
                    // While a schedule is active, CanExit stays false. It becomes true again when
                    // the timer is switched off or the close command is confirmed.
                    CanExit = false;
                    if (_scheduleLoop == null || _scheduleLoop.IsCompleted) _scheduleLoop = ProcessOnTaskDelay();
                }
                else 
                { 
                    LogHelper.AddToLog(_log, "Timer Deactivated by user");
                    CanExit = true;
                }
                RaisePropertyChanged("TimerActiveOnModel");
            } 
        }

        public List<ScheduleSetting> ScheduleList
        {
            get
            { 
                return this._mainModel.Schedule.ScheduleSettings;
            }
            set
            {
                // Replacing the list raises a notice, but changes made inside the list do not.
                this._mainModel.Schedule.ScheduleSettings = value;
                RaisePropertyChanged("ScheduleList");
            }
        }

        #endregion

        #region Email Settings
        public bool SendEmail
        {
            get
            {
                return _mainModel.EmailDetails.SendEmail;
            }
            set
            {
                _mainModel.EmailDetails.SendEmail = value;
                // Only this email property raises a change notice, so bindings that depend on
                // whether email is sent can refresh.
                RaisePropertyChanged("SendEmail");
            }
        }
        public string EmailServer
        {
            get
            {
                return _mainModel.EmailDetails.SMTPServer;
            }
            set
            {
                _mainModel.EmailDetails.SMTPServer = value;
            }
        }
        public string EmailUName
        {
            get
            {
                return _mainModel.EmailDetails.SMTPUserName;
            }
            set
            {
                _mainModel.EmailDetails.SMTPUserName = value;
            }
        }
        public string EmailPWord
        {
            get
            {
                return _mainModel.EmailDetails.SMTPPassword;
            }
            set
            {
                _mainModel.EmailDetails.SMTPPassword = value;
            }
        }
        public int? EmailPort
        {
            get
            {
                return _mainModel.EmailDetails.SMTPPort;
            }
            set
            {
                _mainModel.EmailDetails.SMTPPort = value;
            }
        }
        public bool EmailSSL
        {
            get
            {
                return _mainModel.EmailDetails.UseSSL;
            }
            set
            {
                _mainModel.EmailDetails.UseSSL = value;
            }
        }
        public string EmailTo
        {
            get
            {
                return _mainModel.EmailDetails.EmailTo;
            }
            set
            {
                _mainModel.EmailDetails.EmailTo = value;
            }
        }
        public string EmailFrom
        {
            get
            {
                return _mainModel.EmailDetails.EmailFrom;
            }
            set
            {
                _mainModel.EmailDetails.EmailFrom = value;
            }
        }
        #endregion
        #region Process Command
        #region CanProcessNow Check
        /// <summary>
        /// This runs without alerts, so WPF can call it repeatedly to enable the button. It is true
        /// only when no run is in progress and every mandatory setting is present.
        /// </summary>
        public bool CanProcessNow()
        {
            return (!IsCurrentlyRunning && SettingsValidated(false));
        }
        #endregion

        /// <summary>
        /// A manual run clears the log first; the timer loop clears it itself before calling with
        /// false. Setting IsCurrentlyRunning blocks both a second manual click and the timer until
        /// the run finishes.
        /// </summary>
        public async Task ProcessNowCmd(bool ManualProcessActivated)
        {
            try
            {
                if (ManualProcessActivated) LogHelper.LogMessages.Clear(); //clear log at start of manual process run
                LogHelper.AddToLog(_log, "*** PROCESS STARTED - " + Settings.Default.AppVersion + " ***");
                IsCurrentlyRunning = true;

                var TktInspectorHelper = new TicketInspectorProcess();
                // Task.Run moves the ticket check off the UI thread, so the window stays
                // responsive. The view model is passed in so the process can read the current
                // settings.
                await Task.Run(async () => TktInspectorHelper.CheckPNRsForTicketing(this, ManualProcessActivated));

                LogHelper.AddToLog(_log, "*** PROCESS COMPLETE ***");
                IsCurrentlyRunning = false;
                // After IsCurrentlyRunning changes, the command must be told to re-query
                // CanProcessNow, or the button would stay disabled.
                ProcessNow.RaiseCanExecuteChanged();
            }
            catch (Exception ex)
            {
                LogHelper.AddToLog(_log, "Process initiator caught an exception ", isError: true, ex: ex);
                IsCurrentlyRunning = false;
            }
        }

        #region Task For Timer
        /// <summary>
        /// Runs process on delay
        /// </summary>
        private async Task ProcessOnTaskDelay() //startup app for timed runs
        {
            // One pass happens per minute. Invalid settings log an error each minute instead of
            // running, and a run already in progress is skipped rather than queued.
            while (TimerActiveOnModel) //App startup
            {

                if (SettingsValidated(false))
                {
                    #region Process if scheduled

                    if (!IsCurrentlyRunning && isScheduledTimeToRun())
                    {
                        LogHelper.LogMessages.Clear(); //clear log at start of schedule run
                        LogHelper.AddToLog(_log, "Timer Invoked Process");
                        await ProcessNowCmd(false); //ticket reporting process
                    }
                    #endregion
                }
                else
                {
                    LogHelper.AddToLog(_log, "REQUIRED SETTINGS MISSING - Unable to check if time to run - please check all settings are present", isError: true);
                }
                LogHelper.AddToLog(_log, "System waiting for next scheuled event");
                // The one-minute wait begins after any run finishes, so a long run delays the next
                // check by its own duration.
                await Task.Delay(TimeSpan.FromMinutes(1));
            }
        }
        #endregion
        #endregion

        #region Save Settings Command
        /// <summary>
        /// The settings are validated with alerts first. If anything mandatory is missing, nothing
        /// is saved and only the list of missing items is shown.
        /// </summary>
        private void SaveSettingsCmd()
        {
            if (SettingsValidated(true))
            {
                if (_mainModel.SaveToConfig())
                    MessageBox.Show("Settings saved successfully.", "Settings Saved", MessageBoxButton.OK, MessageBoxImage.Information);
                else
                    MessageBox.Show("Error saving settings:" + Environment.NewLine + "Check log file for error details", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// The event source is assumed to be a CheckBox. Ticking it with invalid settings shows the
        /// alert, unticks the box again and marks the event handled.
        /// </summary>
        public void ValidateSettingsForTimerCmd(RoutedEventArgs e)
        {
            CheckBox check = (CheckBox)e.Source;

            if (check.IsChecked == true && !SettingsValidated(true))
            {
                check.IsChecked = false;
                e.Handled = true;
            }
        }
        #endregion

        #region Close Command
        /// <summary>
        /// After confirmation, the settings are saved, which still validates and shows a message.
        /// CanExit is set before closing the main window, and the close goes ahead even if
        /// validation kept the save from happening.
        /// </summary>
        public void CloseAppCmd()
        {
            if (MessageBox.Show("This will close the application completely -" + Environment.NewLine + "NO SCHEDULE WILL RUN", "Comfirm Exit Application", MessageBoxButton.OKCancel, MessageBoxImage.Warning) == MessageBoxResult.OK)
            {
                SaveSettingsCmd();
                LogHelper.AddToLog(_log, "Application Closing - manual request confirm");
                CanExit = true;

                Application.Current.MainWindow.Close(); //need handle on MainWindow
            }
        }
        #endregion

        #region Validate current config settings
        /// <summary>
        /// Every check runs and adds a line, rather than stopping at the first failure, so a single
        /// message box lists all problems. For example, an empty GDS plus no offices gives two
        /// lines and a result of false.
        /// </summary>
        private bool SettingsValidated(bool alert)
        {
            StringBuilder reportItems = new StringBuilder();

            if (string.IsNullOrEmpty(GDS))
            {
                reportItems.AppendLine("* Please select GDS to use");
            }
            if (showGDSAPILogonDetails && string.IsNullOrEmpty(GDSUsername))
            {
                reportItems.AppendLine("* GDS Username missing");
            }
            if (UseWebServices && string.IsNullOrEmpty(WSUsername))
            {
                reportItems.AppendLine("* Web Service Username missing");
            }
            if (UseWebServices && string.IsNullOrEmpty(WSPassword))
            {
                reportItems.AppendLine("* Web Service Password missing");
            }
            if (UseWebServices && string.IsNullOrEmpty(WSAPIMainID))
            {
                reportItems.AppendLine("* Web Service API Main ID missing");
            }
            if (UseWebServices && GDS == "Amadeus" && string.IsNullOrEmpty(WSAmadeusWSAP))
            {
                reportItems.AppendLine("* Amadeus WSAP missing");
            }

            // A freshly created model has one blank row, so it passes this count check but fails
            // the per-row checks below.
            if (OfficeQueueCollection.Count == 0)
            {
                reportItems.AppendLine("* Ensure at least one PCC or Office ID is configured");
            }
            else
            {
                foreach (var officeQueue in OfficeQueueCollection)
                {
                    if (String.IsNullOrEmpty(officeQueue.OfficeOrPCC))
                    {
                        reportItems.AppendLine("* Ensure Office ID / PCC is entered into Branch ID"); //appended if already, no duplicate reporting
                    }
                    if (String.IsNullOrEmpty(officeQueue.Queue))
                    {
                        reportItems.AppendLine("* Ensure Queue to Check is entered for PCC/Office ID :" + officeQueue.OfficeOrPCC);
                    }
                }
            }

            // A schedule entry that is switched off is never checked. For an active entry, a
            // DaysAhead of null or 0 both count as unset.
            ScheduleList.ForEach(sch =>
            {
                if (sch.Run && String.IsNullOrEmpty(sch.Time))
                {
                    reportItems.AppendLine($"* The schedule for " + sch.Day + " is active but no time is set.");
                }
                if (sch.Run && (sch.DaysAhead == null || sch.DaysAhead == 0))
                {
                    reportItems.AppendLine($"* The schedule for " + sch.Day + " is active but number of days ahead not set.");
                }
            });

            // The email fields are checked only when sending is on, and here text that is only
            // whitespace counts as missing.
            if (SendEmail)
            {
                if (string.IsNullOrWhiteSpace(EmailServer))
                {
                    reportItems.AppendLine("* Please enter SMTP Server details");
                }
                if (string.IsNullOrWhiteSpace(EmailUName))
                {
                    reportItems.AppendLine("* Please enter SMTP Username");
                }
                if (string.IsNullOrWhiteSpace(EmailPWord))
                {
                    reportItems.AppendLine("* Please enter SMTP Password");
                }
                if (string.IsNullOrWhiteSpace(EmailTo))
                {
                    reportItems.AppendLine("* Please enter the email address to send to");
                }
                if (string.IsNullOrWhiteSpace(EmailFrom))
                {
                    reportItems.AppendLine("* Please enter the send from email address");
                }
            }

            if (reportItems.Length > 0)
            {
                if (alert)
                {
                    System.Windows.MessageBox.Show("Mandatory items are missing : " + System.Environment.NewLine + reportItems.ToString(), "Mandatory Items Missing", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Stop);
                }
                return false;
            }
            else
            {
                return true;
            }

        }
        #endregion

        #region Todays Schedule
        public ScheduleSetting todaysSchedule
        {
            get
            {
                var schedule = this._mainModel.Schedule;
                // The schedule section can be null when the JSON holds a null for it, and in that
                // case no entry counts as today's.
                if (schedule == null) return null;
                // Matches Day against English DayOfWeek names such as "Monday" by their first three
                // letters, as configs saved before hold "Tueday", "Wedday", "Thuday", "Satday".
                // Because FirstOrDefault is used, only the first entry for a day counts.
                return schedule.ScheduleSettings.FirstOrDefault(ss => ss.Day?.StartsWith(DateTime.Now.DayOfWeek.ToString().Substring(0, 3)) == true);
            }
        }

        /// <summary>
        /// The exact minute comparison means a run fires only on a pass whose wall-clock time,
        /// formatted as HH:mm, equals Time. For example, Time "09:00" matches a pass at 09:00:40
        /// but not one at 09:01:05.
        /// </summary>
        private bool isScheduledTimeToRun()
        {
            if (todaysSchedule != null && todaysSchedule.Run)
            {
                return todaysSchedule.Time == DateTime.Now.ToString("HH:mm");
            }
            return false;
        }
        #endregion


    }
}
