/*
 * Runs the ticket inspector through its view model, with every test starting from an empty config
 * file and an empty shared log. The constructor and Dispose both write the empty file, and tests
 * find their results by searching the log text. StartWithConfig saves a configured MainModel
 * first, because MainViewModel loads its settings from that file when it is built.
 * DispatcherThread lets awaited work come back to the test thread. The queue test uses reflection
 * to set the process's private state and call its private queue step on its own.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using GalaSoft.MvvmLight.Threading;
using NorbeRel.Helpers;
using NorbeRel.Model;
using NorbeRel.Properties;
using NorbeRel.ViewModel;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using Pelvirio.Tests.Galileo;
using Pelvirio.Tests.Sabre;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.NorbeRel
{
    /// <summary>
    /// Ticket Inspector (017) as its window drives it: the view model started on this thread (the
    /// dispatcher thread, as under WPF), its JSON config, the schedule loop, and the queue check
    /// against the Sabre host stand-in, the company web API stand-in and a local SMTP sink.
    /// </summary>
    public class TicketInspectorTests : IDisposable
    {
        /// <summary>
        /// SabreHostSession joins this onto Sabre/Data in the output folder. The two ".." steps
        /// climb back out of it, so the host reads the queue data kept with these tests.
        /// </summary>
        private static readonly string QueueData = Path.Combine("..", "..", "NorbeRel", "Data", "Queue");

        /// <summary>
        /// The log is a static shared by all tests, so it is cleared before each one.
        /// </summary>
        public TicketInspectorTests()
        {
            NoConfig();
            LogHelper.LogMessages.Clear();
        }

        public void Dispose() => NoConfig();

        /// <summary>
        /// An empty config file reads as none (File.Delete misses the path that Mono maps for the
        /// others); before the first save its folder is not there either.
        /// </summary>
        private static void NoConfig()
        {
            try
            {
                File.WriteAllText(MainModel.configFilePath, "");
            }
            catch (DirectoryNotFoundException)
            {
            }
        }

        /// <summary>
        /// Saves the config that the program then starts from, and starts its view model on this thread.
        /// </summary>
        private static MainViewModel StartWithConfig(Action<MainModel> configure)
        {
            // Reset and then Initialize bind the dispatcher helper to the current thread, the one
            // that goes on to create the view model.
            DispatcherHelper.Reset();
            DispatcherHelper.Initialize();
            // ErrorsReported is static, so a fresh list keeps an earlier test's errors out of this
            // run's report.
            EmailDataModel.ErrorsReported = new List<string>();
            var model = new MainModel();
            configure(model);
            // The view model created next reads this saved file, so the save has to succeed first.
            Assert.True(model.SaveToConfig());
            return new MainViewModel();
        }

        private static void SabreWebServices(MainModel model, SabreHostSession host, params string[] offices)
        {
            model.GDSDetails.GDS = "Sabre";
            model.GDSDetails.UseWebServices = true;
            model.GDSDetails.WebServiceAPICredentials = host.Credentials();
            // Every office is given queue 50, the queue the queue test later counts.
            model.ProcessingDetails.OfficeQueueDetails = offices.Select(o => new OfficeQueueDetail { OfficeOrPCC = o, Queue = "50" }).ToList();
        }

        /// <summary>
        /// The mail body arrives quoted-printable. Dropping the soft line breaks ("=" at a line's
        /// end) and turning "=3D" back into "=" lets the tests search the HTML as plain text.
        /// </summary>
        private static string Body(SmtpSink.Message mail) => mail.Data.Replace("=\r\n", "").Replace("=3D", "=");

        [Fact]
        public void SettingsComeFromTheLegacySettingsOnceAndThenFromTheJsonConfig()
        {
            // Only the legacy settings hold values at this point, because the config file is
            // empty.
            Settings.Default.GDSUserName = "AGENT1";
            Settings.Default.EmailPort = "2525";
            Settings.Default.EmailUName = "mailer";
            Settings.Default.AmadeusEmulateIntoCommand = true;
            DispatcherHelper.Reset();

            // Built with an empty config, the view model takes its values from the legacy Settings
            // and saves them to the JSON config.
            var first = new MainViewModel();

            Assert.Equal("AGENT1", first.GDSUsername);
            Assert.Equal(2525, first.EmailPort.Value);
            Assert.Equal("mailer", first.EmailUName);
            Assert.True(first.AmadeusEmulateCmd);
            // The migrated settings were saved, the config's folder made first where missing.
            Assert.Contains("\"AGENT1\"", File.ReadAllText(MainModel.configFilePath));

            first.EmailServer = "smtp.agency.example";
            // The office is given padded and in lower case; it reads back trimmed and upper-cased,
            // so " lon1a " becomes "LON1A".
            first.OfficeQueueCollection = new List<OfficeQueueDetail> { new OfficeQueueDetail { OfficeOrPCC = " lon1a ", Queue = "12C3" } };
            Assert.True(first._mainModel.SaveToConfig());
            // The legacy setting is changed only after the JSON config exists, so the second view
            // model still shows "AGENT1".
            Settings.Default.GDSUserName = "CHANGED";

            var second = new MainViewModel();

            Assert.Equal("AGENT1", second.GDSUsername);
            Assert.Equal("smtp.agency.example", second.EmailServer);
            Assert.Equal("LON1A", second.OfficeQueueCollection.Single().OfficeOrPCC);
            // The saved schedule comes back with seven entries, one for each day of the week.
            Assert.Equal(7, second.ScheduleList.Count);
        }

        [Fact]
        public void TheScheduleRunsOnTheDayAndMinuteSetAndTogglingStartsNoSecondLoop()
        {
            // Every day of the week has its entry, so a run can be set for any day.
            Assert.Equal(Enum.GetNames(typeof(DayOfWeek)).OrderBy(d => d), new Schedule().ScheduleSettings.Select(s => s.Day).OrderBy(d => d));
            // "930" is kept as the loop compares times: HH:mm.
            Assert.Equal("09:30", new ScheduleSetting { Time = "930" }.Time);

            using (var host = new SabreHostSession(QueueData))
            {
                // With under five seconds of the minute left, the test waits into the next minute
                // so that the times worked out below stay in one minute. For example, 10:59:57
                // becomes about 11:00:02.
                if (DateTime.Now.Second > 55) Thread.Sleep(5000);
                // Two hours ahead keeps today's run from being due at start, so the loop only
                // waits. For example, at 10:15 the run is set for 12:15.
                string otherMinute = DateTime.Now.AddHours(2).ToString("HH:mm");
                var vm = StartWithConfig(model =>
                {
                    SabreWebServices(model, host, "A1B2");
                    model.Schedule.ScheduleEnabled = true;
                    var today = model.Schedule.ScheduleSettings.Single(s => s.Day == DateTime.Now.DayOfWeek.ToString());
                    today.Run = true;
                    today.DaysAhead = 2;
                    today.Time = otherMinute;
                });

                // The view model's entry for today is the same object as the one in its list, so
                // setting its Time below changes what the running loop sees.
                Assert.Same(vm.ScheduleList.Single(s => s.Day == DateTime.Now.DayOfWeek.ToString()), vm.todaysSchedule);
                // While the schedule is running, the window cannot exit.
                Assert.False(vm.CanExit);
                Assert.Contains(LogHelper.LogMessages, m => m.EndsWith("System waiting for next scheuled event"));

                // Now due, but the loop waits out its minute: switching the schedule off and on
                // again must not start a second loop that runs at once.
                vm.todaysSchedule.Time = DateTime.Now.ToString("HH:mm");
                vm.TimerActiveOnModel = false;
                vm.TimerActiveOnModel = true;
                Assert.DoesNotContain(LogHelper.LogMessages, m => m.EndsWith("Timer Invoked Process"));
                // Switching the schedule off again keeps a run from starting after the host is
                // disposed.
                vm.TimerActiveOnModel = false;
            }
        }

        [Fact]
        public void ADueScheduleStartsTheProcess()
        {
            using (var host = new SabreHostSession(QueueData))
            {
                // Work that the view model awaits must come back to the thread that created it.
                // DispatcherThread runs those callbacks here until the process has finished.
                var ui = new DispatcherThread();
                MainViewModel vm = null;
                if (DateTime.Now.Second > 55) Thread.Sleep(5000);
                ui.Run(() => vm = StartWithConfig(model =>
                {
                    SabreWebServices(model, host, "A1B2");
                    model.Schedule.ScheduleEnabled = true;
                    var today = model.Schedule.ScheduleSettings.Single(s => s.Day == DateTime.Now.DayOfWeek.ToString());
                    today.Run = true;
                    today.DaysAhead = 2;
                    today.Time = DateTime.Now.ToString("HH:mm");
                }), () => vm != null && !vm.IsCurrentlyRunning);

                Assert.Contains(LogHelper.LogMessages, m => m.EndsWith("Timer Invoked Process"));
                Assert.Contains(LogHelper.LogMessages, m => m.Contains("*** PROCESS STARTED - " + Settings.Default.AppVersion));
                // The condition is true at once, so only the action runs, under this thread's
                // context.
                ui.Run(() => vm.TimerActiveOnModel = false, () => true);
            }
        }

        [Fact]
        public void ProcessNowConnectsEmulatesIsRefusedByTheLicencePerOfficeAndMailsTheReport()
        {
            // The company web API must be running, with WebApiComms pointed at it, before the run
            // starts.
            CompanyWebApi.EnsureStarted();
            // The host reads the test data under tests/Galileo/Data in the repository and accepts
            // only the user and password that GalileoHostSession defines.
            string data = Path.Combine(StandInServer.RepoRoot, "tests", "Galileo", "Data");
            using (var host = new StandInServer("GalileoHost", $"--data \"{data}\" --user {GalileoHostSession.User} --password {GalileoHostSession.Password}"))
            using (var sink = new SmtpSink())
            {
                var vm = StartWithConfig(model =>
                {
                    // Galileo web services: the signed-on office, one to emulate into and one unknown to the host.
                    model.GDSDetails.GDS = "Galileo";
                    model.GDSDetails.UseWebServices = true;
                    model.GDSDetails.GDSUserName = "ZAB";
                    model.GDSDetails.GDSPassword = "SECRET";
                    model.GDSDetails.WebServiceAPICredentials = new APICredentials
                    {
                        Username = GalileoHostSession.User, Password = GalileoHostSession.Password, APIMainID = "P7012345", Sessioned = true,
                        WebServicesURLOverride = host.BaseAddress + "XmlSelect"
                    };
                    model.ProcessingDetails.OfficeQueueDetails = new[] { "XQ1", "7YB2", "9ZZ9" }.Select(o => new OfficeQueueDetail { OfficeOrPCC = o, Queue = "70" }).ToList();
                    model.ProcessingDetails.ShouldEmulate = true;
                    model.EmailDetails = new EmailDetails
                    {
                        SendEmail = true, SMTPServer = "127.0.0.1", SMTPPort = sink.Port, SMTPUserName = "mailer", SMTPPassword = "secret",
                        EmailTo = "ops@agency.example", EmailFrom = "inspector@agency.example"
                    };
                });

                // The licence refuses both offices the host knows, so no queue is worked. The
                // mailed report therefore counts zero bookings and lists each refusal and the
                // failed emulation.
                new TicketInspectorProcess().CheckPNRsForTicketing(vm, true);

                var log = LogHelper.LogMessages.ToList();
                Assert.Contains(log, m => m.EndsWith("Initialising GDS for Web Service Mode"));
                // XQ1 is not emulated into, yet its authorisation is still checked and refused, as
                // the assertions below show.
                Assert.DoesNotContain(log, m => m.EndsWith("Emulating into XQ1"));
                Assert.Contains(log, m => m.EndsWith("Emulating into 7YB2"));
                Assert.Contains(log, m => m.EndsWith("Checking Authorisation for 7YB2"));
                Assert.Contains(log, m => m.Contains("Unable to Authorise Branch XQ1 : Not authorised"));
                Assert.Contains(log, m => m.Contains("Unable to Authorise Branch 7YB2 : Not authorised"));
                Assert.Contains(log, m => m.Contains("UNABLE EMULATE INTO 9ZZ9"));
                // The unknown office stops at the failed emulation: no authorisation check, no
                // queue work and no general error follow it.
                Assert.DoesNotContain(log, m => m.Contains("Checking Authorisation for 9ZZ9") || m.Contains("Processing Queue") || m.Contains("General Error"));

                var mail = sink.Messages.Single();
                Assert.Equal(new[] { "ops@agency.example" }, mail.Recipients);
                string body = Body(mail);
                Assert.Contains("Ticket Inspector report", body);
                Assert.Contains("0 checked, 0 with passengers not fully ticketed", body);
                Assert.Contains("<li>Unable to Authorise Branch 7YB2 : Not authorised", body);
                Assert.Contains("<li>UNABLE EMULATE INTO 9ZZ9", body);
                // Sending the report empties the collected errors.
                Assert.Empty(EmailDataModel.ErrorsReported);

                // Without the e-mail the run's errors are dropped too, not kept for a later report.
                vm.SendEmail = false;
                new TicketInspectorProcess().CheckPNRsForTicketing(vm, true);
                Assert.Empty(EmailDataModel.ErrorsReported);
                // Still only one mail, so the second run sent none.
                Assert.Single(sink.Messages);
            }
        }

        [Fact]
        public void BehindTheLicenceTheQueueKeepsAndReportsBookingsWithUnticketedPassengersAndDropsTicketedOnes()
        {
            using (var host = new SabreHostSession(QueueData))
            using (var sink = new SmtpSink())
            {
                var vm = StartWithConfig(model => SabreWebServices(model, host, "A1B2"));
                // The queue step is called on its own here, so the GDS is switched to Sabre web
                // services by hand, with the same credentials the config holds.
                GDSHelper.GDSToUse = "SABRE";
                GDSHelper.MyGDS.TurnOnWebServicesMode(vm._mainModel.GDSDetails.WebServiceAPICredentials);
                try
                {
                    // The run from the point where an office has been authorised.
                    var process = new TicketInspectorProcess();
                    var emailData = new EmailDataModel();
                    // VModel and EmailData are private. Setting them by reflection lets
                    // ProcessQueue run alone for the single office and its queue.
                    typeof(TicketInspectorProcess).GetProperty("VModel", Private).SetValue(process, vm);
                    typeof(TicketInspectorProcess).GetProperty("EmailData", Private).SetValue(process, emailData);
                    typeof(TicketInspectorProcess).GetMethod("ProcessQueue", Private).Invoke(process, new object[] { vm.OfficeQueueCollection.Single() });

                    var issue = emailData.Issues.Single();
                    // Of the bookings checked, only KEEPME has an unticketed passenger: passenger
                    // 2 on air segment 1, created by agent CD.
                    Assert.Equal(new[] { "A1B2", "KEEPME", "CD" }, new[] { issue.BranchCode, issue.Recloc, issue.CreatingAgent });
                    Assert.Equal("2", issue.PassengerSegmentList.Single().PaxNo);
                    Assert.Equal("1", issue.PassengerSegmentList.Single().CommaAirSegsList);
                    Assert.Equal(2, emailData.NumProcessed);
                    Assert.Equal(1, emailData.NumWithIssues);
                    Assert.Contains(LogHelper.LogMessages, m => m.EndsWith("PNR: DONEOK fully ticketed or doesn't need tickets"));
                    // The fully ticketed booking leaves queue 50 and the reported one stays, so
                    // one booking remains.
                    Assert.Equal(1, GDSHelper.MyGDS.QueueTransactions.QueueCount("50").TotalNumberOnQueue);

                    // The HTML report template for office A1B2 comes from the customisation lookup
                    // and is then filled from the same emailData.
                    string template = ProductCustomisation.GetCustomisation("A1B2", "1S", "", "", "ticketnumberinspector", "HTML");
                    var smtp = new EmailDetails { SMTPServer = "127.0.0.1", SMTPPort = sink.Port, EmailTo = "ops@agency.example", EmailFrom = "inspector@agency.example" };
                    EmailGeneratorHelper.SendResultsEmail(smtp, emailData, template);
                    // The issue row holds office, agent, record locator, passenger and segment, in
                    // that column order.
                    Assert.Contains("<td>A1B2</td><td>CD</td><td>KEEPME</td><td>2</td><td>1</td>", Body(sink.Messages.Single()));
                }
                finally
                {
                    // The static GDS is cleaned up even when an assertion fails, so later tests do
                    // not inherit its web-services session.
                    GDSHelper.CleanUpGDS();
                }
            }
        }

        /// <summary>
        /// Private instance members, used to reach the process's private properties and its queue
        /// method.
        /// </summary>
        private const System.Reflection.BindingFlags Private = System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance;

        /// <summary>
        /// This thread as WPF's dispatcher runs it: what the view model awaits comes back to it.
        /// </summary>
        private sealed class DispatcherThread : SynchronizationContext
        {
            /// <summary>
            /// Callbacks posted by awaited work wait here until Run takes them on the test thread.
            /// </summary>
            private readonly BlockingCollection<Action> _posted = new BlockingCollection<Action>();

            /// <summary>
            /// Post only queues the callback; nothing runs until Run's loop takes it, so
            /// continuations run on the thread that called Run.
            /// </summary>
            public override void Post(SendOrPostCallback d, object state) => _posted.Add(() => d(state));

            public void Run(Action action, Func<bool> until)
            {
                // Installs itself as the current context for the action and the loop, and puts the
                // previous context back afterwards, even if the action throws.
                var previous = Current;
                SetSynchronizationContext(this);
                try
                {
                    action();
                    // The condition is checked before each wait. TryTake waits at most 100 ms, so
                    // the condition is checked again at least that often, and the whole loop stops
                    // after 60 seconds.
                    var end = DateTime.UtcNow.AddSeconds(60);
                    while (!until() && DateTime.UtcNow < end)
                        if (_posted.TryTake(out var next, 100)) next();
                }
                finally
                {
                    SetSynchronizationContext(previous);
                }
            }
        }
    }
}
