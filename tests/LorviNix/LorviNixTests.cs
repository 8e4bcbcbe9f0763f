/*
 * Drives LorviNix through its view model and commands, with one LorviNixSession per test, so each
 * test starts from booking QWERTY as loaded at start and with the agent's saved settings set aside
 * until Dispose. Tests change model or view-model properties and run commands. They then check the
 * model's state, the preview HTML, the clipboard, mail caught by an SmtpSink, written files, or
 * remarks read back from the host. Send-path tests call SendCommand's private steps through
 * Behind, in the order GenerateOutput takes them, and then call the utility method that delivers
 * the result, so the licence refusal does not stop the run.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using LorviNix.Models;
using Pelvirio.Tests.Support;
using Xunit;

namespace Pelvirio.Tests.LorviNix
{
    /// <summary>
    /// The jobs of LorviNix ("Itinerary to X") through its model, view model and commands, against
    /// the Sabre host and company web API stand-ins.
    /// </summary>
    public class LorviNixTests
    {
        /// <summary>
        /// Looks a template up by its display name; Single makes the test fail if the configuration
        /// has none of that name or more than one.
        /// </summary>
        private static TemplateDefinition Template(LorviNixSession app, string name) => app.Model.TemplateDefinitions.Single(t => t.DisplayName == name);

        [Fact]
        public void StartAndRefreshLoadTheBookingTheConfigurationAndTheDefaults()
        {
            // The session's constructor waits for the first background refresh, so the loaded
            // state can be checked at once.
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                Assert.Equal("QWERTY", model.SessionInfo.GenPNRInfo.RecordLocator);
                // The order of the template names is asserted too, not just which names are
                // present.
                Assert.Equal(new[] { "Itinerary", "Contoso Travel", "TELVONEX" }, model.TemplateDefinitions.Select(t => t.DisplayName));
                Assert.Equal("Itinerary", app.ViewModel.SelectedTemplateDefinition.DisplayName);
                Assert.Equal("Passports", app.ViewModel.SelectedRemarkOption.DisplayName);
                Assert.Equal("john.smith//example.com", model.Emails.Single(e => e.IsSelected).Email);
                Assert.Equal("itinerary@agency.example", model.SMTPSettings.FromEmailAddress);

                // The template and the passenger filter are moved off their defaults first, so the
                // checks after the refresh show that refresh puts both back.
                app.ViewModel.SelectedTemplateDefinition = Template(app, "Contoso Travel");
                model.SpecificPassengers = "2";
                app.ViewModel.RefreshCommand.Execute(null);
                // RefreshCommand works in the background, so without this wait the asserts could
                // read a half-refreshed model. WaitUntilShown gives up after 60 seconds without
                // failing, so a stuck refresh shows up as failing asserts.
                app.WaitUntilShown();

                Assert.Equal("Itinerary", app.ViewModel.SelectedTemplateDefinition.DisplayName);
                Assert.Null(model.SpecificPassengers);
                // The refresh reloads the three configured templates without adding to the list.
                Assert.Equal(3, model.TemplateDefinitions.Count);
            }
        }

        [Fact]
        public void ChoosingATemplateSetsItsOutputsTimeFormatSenderAndCustomerMode()
        {
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                var contoso = Template(app, "Contoso Travel");
                app.ViewModel.SelectedTemplateDefinition = contoso;

                // Contoso turns on TAG mode, and the model takes the template's own output list
                // object rather than a copy.
                Assert.True(model.TAGMode);
                Assert.Same(contoso.PermittedOutputs, model.OutputOptionsForTemplate);
                // The time stays 12-hour until a TAG office is chosen; choosing London switches it
                // to 24-hour.
                Assert.False(model.TimeIn24Hour);
                Assert.Equal("travel@contoso.example", model.FromEmail);
                app.ViewModel.TAG.Selected = model.TAGOfficeLocations.Single(l => l.LocationName == "London");
                Assert.True(model.TimeIn24Hour);

                // Switching back must undo every Contoso setting: TAG mode goes off, only PDF is
                // ticked, the time is 24-hour and there is no sender address.
                app.ViewModel.SelectedTemplateDefinition = Template(app, "Itinerary");

                Assert.False(model.TAGMode);
                Assert.Equal(new[] { "PDF" }, model.OutputOptionsForTemplate.Where(o => o.IsSelected).Select(o => o.ShortTitle));
                Assert.True(model.TimeIn24Hour);
                Assert.True(string.IsNullOrEmpty(model.FromEmail));
                // Save Files is offered as "True", so its folder field shows too.
                Assert.True(model.SelectedTemplateDefinition.DisplayOptions.FileSaveLocationVisible);
            }
        }

        [Fact]
        public void AddedAddressesAreSplitTickedAndNotRepeated()
        {
            using (var app = new LorviNixSession())
            {
                // The input mixes spaces around the addresses, a repeated address and a trailing
                // separator. The result keeps one of each, placed after the address the booking
                // already gave.
                app.Model.EmailAddressToAdd = " ann@example.com;bob@example.com ; ann@example.com;";
                Assert.True(app.ViewModel.AddEmailCommand.CanExecute(null));

                app.ViewModel.AddEmailCommand.Execute(null);

                Assert.Equal(new[] { "john.smith//example.com", "ann@example.com", "bob@example.com" }, app.Model.Emails.Select(e => e.Email));
                // Every address ends up ticked, including the booking's own one.
                Assert.All(app.Model.Emails, e => Assert.True(e.IsSelected));
                // The entry field is emptied after the addresses are added.
                Assert.Equal("", app.Model.EmailAddressToAdd);
            }
        }

        [Fact]
        public void PreviewShowsTheBookingsSegmentsPassengersAndFaresAndFollowsThePassengerFilter()
        {
            using (var app = new LorviNixSession())
            {
                // PreviewHTML is cleared before each read so that the read builds the preview from
                // the model as it now is; the test does this after every filter change.
                app.ViewModel.PreviewHTML = "";
                string html = app.ViewModel.PreviewHTML;

                Assert.Contains("<title>Reiseplan – Itinerary</title><style></style></head><body><h1>Itinerary QWERTY</h1>", html);
                Assert.Contains("<li>Mr John Smith</li><li>Miss Anna Smith</li>", html);
                Assert.Contains("Flight BA11 LHR to SIN, 10 Mar 2027 at 21:30</p>", html);
                Assert.Contains("Hotel HARBOUR VIEW HOTEL, 12 Mar to 15 Mar 2027, SGD 180", html);
                Assert.Contains("Train to KUL, 14 Mar 2027 at 08:10</p>", html);
                Assert.Contains("Total GBP 2,191.85", html);
                Assert.Contains("THANK YOU FOR BOOKING WITH US", html);

                // Passenger 2 alone leaves Anna Smith and GBP 811.35, so John Smith's share of the
                // 2,191.85 total is 1,380.50.
                app.Model.SpecificPassengers = "2";
                app.ViewModel.PreviewHTML = "";
                Assert.Contains("<ul><li>Miss Anna Smith</li></ul>", app.ViewModel.PreviewHTML);
                Assert.Contains("Total GBP 811.35", app.ViewModel.PreviewHTML);

                // An empty filter means every passenger again, not none.
                app.Model.SpecificPassengers = "";
                app.ViewModel.PreviewHTML = "";
                Assert.Contains("<li>Mr John Smith</li><li>Miss Anna Smith</li>", app.ViewModel.PreviewHTML);
                Assert.Contains("Total GBP 2,191.85", app.ViewModel.PreviewHTML);
            }
        }

        [Fact]
        public void CopyPutsThePreviewOnTheClipboardWithUtf8ByteOffsets()
        {
            using (var app = new LorviNixSession())
            {
                app.ViewModel.CopyToClipboardCommand.Execute(null);

                string text = Clipboard.GetText(TextDataFormat.Html);
                var bytes = Encoding.UTF8.GetBytes(text);
                // Reads the six characters after a header field as its number, so each offset in
                // the header must be written six digits wide.
                int Offset(string field) => int.Parse(text.Substring(text.IndexOf(field) + field.Length, 6));

                Assert.StartsWith("Version:0.9", text);
                // Offsets count UTF-8 bytes, not characters. The preview title holds a non-ASCII
                // dash, so character counts would fall short for every offset after it.
                Assert.Equal("<html>", Encoding.UTF8.GetString(bytes, Offset("StartHTML:"), 6));
                // EndHTML is the total byte length, so nothing may follow the HTML.
                Assert.Equal(bytes.Length, Offset("EndHTML:"));
                Assert.Equal("<body>", Encoding.UTF8.GetString(bytes, Offset("StartFragment:"), 6));
                Assert.Equal("</body>", Encoding.UTF8.GetString(bytes, Offset("EndFragment:"), 7));
            }
        }

        [Fact]
        public void SendIsRefusedByTheLicenceAndNothingIsSentOrRemarked()
        {
            using (var app = new LorviNixSession())
            {
                // Send is enabled, so the refusal comes from inside GenerateOutput and not from
                // CanExecute.
                Assert.True(app.Send.CanExecute(null));
                app.Send.Init();

                // After the refusal no HTML has been built. Remarks reads the booking again from
                // the host, so any remark written by the send would show.
                Assert.False(app.Send.GenerateOutput());

                Assert.Equal("", app.Send.HTMLString);
                Assert.DoesNotContain(app.Remarks(), r => r.Contains("SENT TO"));
            }
        }

        [Fact]
        public void BehindTheLicenceTheItineraryIsMailedWithItsPdfAndCalendarFilesAndRemarked()
        {
            using (var sink = new SmtpSink())
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                // The booking's own address is unticked, so the only To address is the one added
                // here.
                model.Emails.Single().IsSelected = false;
                model.EmailAddressToAdd = "traveller@example.com";
                app.ViewModel.AddEmailCommand.Execute(null);
                // The CC text has spaces, an empty entry and a trailing separator; the sent mail
                // carries just the two real addresses.
                model.CCEmail = " desk@agency.example; ;office@agency.example;";
                model.OutputOptionsForTemplate.Where(o => o.ShortTitle == "Email" || o.ShortTitle == "ICS").ToList().ForEach(o => o.IsSelected = true);
                // The mail goes to the sink's local port instead of the configured server.
                model.SMTPSettings.SMTPPort = sink.Port;
                app.Send.Init();

                // The order matters. The data dictionary and HTML come first, and NewMailer copies
                // PDFStream, ICSAttachments and DataDictionary from SendCommand when it is built,
                // so every build step must run before it.
                app.Behind("CreateDataDictionaryAndHTMLString");
                app.Behind("BuildPDFStream");
                app.Behind("BuildEmailString");
                app.Behind("BuildICSAttachments");
                ((Task)LorviNixSession.Utility("EmailFunctions", "SendEmailViaSMTP", app.NewMailer())).Wait();
                // The remark is written after delivery; Remarks below reloads the booking to see
                // it.
                app.Behind("UpdatePNRWithRemark");

                var mail = sink.Messages.Single();
                Assert.Equal(new[] { "traveller@example.com", "desk@agency.example", "office@agency.example", "records@agency.example" }, mail.Recipients);
                Assert.Contains("Subject: Itinerary QWERTY for Mr John Smith", mail.Data);
                Assert.Contains("Flight BA11 LHR to SIN", mail.Data);
                Assert.Contains("QWERTY-SMITH-", mail.Data);
                Assert.Contains("QWERTY-1 Flight 10Mar LHR.ics", mail.Data);
                Assert.True(app.Send.PDFStream.Length > 0);
                // The remark holds the To address in upper case.
                Assert.Contains(app.Remarks(), r => r.StartsWith("ITINERARY SENT TO TRAVELLER//EXAMPLE.COM ON "));
            }
        }

        [Fact]
        public void BehindTheLicenceOutlookSendsTheItineraryWithItsAttachmentsAndTheConfiguredBcc()
        {
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                model.Emails.Single().IsSelected = false;
                model.EmailAddressToAdd = "traveller@example.com";
                app.ViewModel.AddEmailCommand.Execute(null);
                // No CC is set, so the item's CC line is empty.
                model.OutputOptionsForTemplate.Single(o => o.ShortTitle == "ICS").IsSelected = true;
                // Points the Outlook outbox at the session folder, which Dispose deletes; the sent
                // item is then read back there as text lines.
                Microsoft.Office.Interop.Outlook.Outbox.Folder = app.Folder;
                app.Send.Init();

                app.Behind("CreateDataDictionaryAndHTMLString");
                app.Behind("BuildPDFStream");
                app.Behind("BuildICSAttachments");
                LorviNixSession.Utility("EmailFunctions", "SendEmailUsingOutlook", app.NewMailer(), false);

                // Single fails if no item was sent or if more than one was.
                var item = File.ReadAllLines(Directory.GetFiles(Path.Combine(app.Folder, "Sent"), "MailItem.txt", SearchOption.AllDirectories).Single());
                // The header lines come first in a fixed order: To, CC, BCC and Subject, followed
                // by one line per attachment, with the PDF before the calendar files.
                Assert.Equal(new[] { "To: traveller@example.com", "CC: ", "BCC: records@agency.example", "Subject: Itinerary QWERTY for Mr John Smith" }, item.Take(4));
                Assert.StartsWith("Attachment: QWERTY-SMITH-", item[4]);
                Assert.Equal("Attachment: QWERTY-1 Flight 10Mar LHR.ics", item[5]);
                Assert.Contains(item, l => l.Contains("Please find your itinerary for QWERTY."));
            }
        }

        [Fact]
        public void BehindTheLicenceSaveFilesWritesThePdfAndCalendarFilesAndRemarksTheBooking()
        {
            using (var app = new LorviNixSession())
            {
                var model = app.Model;
                // Save Files is ticked alongside ICS, and the files go to the session folder so
                // that Dispose removes them.
                model.OutputOptionsForTemplate.Where(o => o.ShortTitle == "ICS" || o.ShortTitle == "Save Files").ToList().ForEach(o => o.IsSelected = true);
                model.SaveFilesLocation = app.Folder;
                app.Send.Init();

                app.Behind("CreateDataDictionaryAndHTMLString");
                app.Behind("BuildPDFStream");
                app.Behind("BuildICSAttachments");
                // SaveFiles is static, so Utility gets a null target. It returns the written file
                // names with the PDF first.
                var names = (System.Collections.Generic.List<string>)LorviNixSession.Utility("FileFunctions", "SaveFiles", null, model, app.Send.PDFStream, app.Send.ICSAttachments, app.Send.DataDictionary);
                app.Behind("UpdatePNRWithRemarkForSavedFiles");

                Assert.StartsWith("QWERTY-SMITH-", names[0]);
                Assert.Contains("QWERTY-1 Flight 10Mar LHR.ics", names);
                // The saved PDF must start with the PDF header, and the calendar file must hold an
                // event.
                Assert.StartsWith("%PDF", File.ReadAllText(Path.Combine(app.Folder, names[0])));
                Assert.Contains("BEGIN:VEVENT", File.ReadAllText(Path.Combine(app.Folder, "QWERTY-1 Flight 10Mar LHR.ics")));
                Assert.Contains(app.Remarks(), r => r.StartsWith("ITINERARY SAVED TO FILES ON "));
            }
        }

        [Fact]
        public void TheTelvonexTemplateMarksUpTheTotalAndWritesTheResendReasons()
        {
            // The invoice remarks are added before the program starts. The session then ends the
            // booking and retrieves it again, so the start reads them.
            using (var app = new LorviNixSession(gds =>
            {
                gds.RemarkTransactions.SendInvoiceRemarkFreeText("CORPORATE ID: 4711");
                gds.RemarkTransactions.SendInvoiceRemarkFreeText("MARKUP/CORPORATE ID 4711/100=200=300");
            }))
            {
                app.ViewModel.SelectedTemplateDefinition = Template(app, "TELVONEX");
                // The resend reasons are filled in here, so the send step can write them to the
                // booking.
                app.ViewModel.PopulateResendReasonsCommand.Execute(null);

                Assert.True(app.Model.TPEMode);
                Assert.True(app.ViewModel.TELVONEXShowResendReasonField);
                app.ViewModel.PreviewHTML = "";
                // The marked-up total is 600 above the 2,191.85 that the plain preview shows.
                Assert.Contains("Total GBP 2,791.85", app.ViewModel.PreviewHTML);

                app.Send.Init();
                app.Behind("CreateDataDictionaryAndHTMLString");
                app.Behind("UpdatePNRWithRemark");

                // The data dictionary holds the model's own TELVONEX details object, not a copy.
                Assert.Same(app.Model.TPEDetails, app.Send.DataDictionary["TELVONEXDetails"]);
                // The resend reason is written to the itinerary remarks, hence Remarks(false).
                Assert.Contains("FLIGHT TIMES CHANGED", app.Remarks(false));
            }
        }

        [Fact]
        public void TheContosoTemplateTakesCarrierLocatorAndHiddenRateFromRemarksInAnyCulture()
        {
            // The culture is saved first so that finally can restore it even if an assert fails.
            var culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // These remarks give a carrier locator and a hidden hotel rate before the program
                // starts.
                using (var app = new LorviNixSession(gds =>
                {
                    gds.RemarkTransactions.SendGeneralRemark("", "", "EGLOBAL PNR 7001");
                    gds.RemarkTransactions.SendGeneralRemark("", "", "QF11Y 10MAR LHR SIN CONFIRMED");
                    gds.RemarkTransactions.SendGeneralRemark("", "", "AIRLINE LOCATOR QF XK4T2P");
                    gds.RemarkTransactions.SendGeneralRemark("", "", "I2X*HTLPRICE HIDE");
                }))
                {
                    // French writes decimals with a comma. Both the default for new threads and
                    // the current thread are set, so background work also runs in fr-FR.
                    CultureInfo.DefaultThreadCurrentCulture = Thread.CurrentThread.CurrentCulture = new CultureInfo("fr-FR");
                    app.ViewModel.SelectedTemplateDefinition = Template(app, "Contoso Travel");

                    app.ViewModel.PreviewHTML = "";
                    string html = app.ViewModel.PreviewHTML;

                    Assert.Contains("Flight QF11 LHR to SIN", html);
                    // With the rate hidden by remark, the hotel line ends after the dates, unlike
                    // the plain preview's SGD 180.
                    Assert.Contains("Hotel HARBOUR VIEW HOTEL, 12 Mar to 15 Mar 2027</p>", html);
                    Assert.Contains("Passports must be valid for six months after travel.", html);
                    Assert.Equal("records@agency.example", app.Model.SMTPSettings.BccEmailAddress);
                }
            }
            finally
            {
                // Null restores the framework's default culture for threads started later.
                CultureInfo.DefaultThreadCurrentCulture = null;
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }
    }
}
