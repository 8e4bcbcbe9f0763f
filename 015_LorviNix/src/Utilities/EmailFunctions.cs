/*
 * Sends one generated itinerary by one of three routes: SMTP (basic or OAuth2), Outlook Classic
 * through COM interop, or the new Outlook client through a draft .eml file. The constructor
 * captures the options, the PDF stream, an optional Word document path, ICS streams keyed to file
 * names and the template data dictionary, which all routes share. The SMTP and Outlook New routes
 * go through CreateCurrentEmailModel, which fills CurrentEmailModel and writes the attachment
 * streams to files. Outlook Classic builds its MailItem directly from the same inputs. Every route
 * renders subject and body through CommonFunctions, which adds header and footer keys to the
 * shared dictionary.
 */
using MimeKit;
using LorviNix.Helpers;
using LorviNix.Models;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorviNix.Utilities
{
    internal class EmailFunctions
    {
        private static readonly Serilog.ILogger _log = Pelvirio.ApplicationFramework.Shared.Helpers.SerilogHelper.ZENMETRALogger.ForContext<EmailFunctions>();

        internal ItineraryGenerateOptions Model { get; set; }
        /// <summary>
        /// Copied from its current position; a stream already read to its end gives an empty
        /// attachment.
        /// </summary>
        internal System.IO.Stream PdfData { get; set; }
        /// <summary>
        /// Attached by path; Outlook Classic deletes this file after attaching it.
        /// </summary>
        internal string WordDocFilePath { get; set; }
        /// <summary>
        /// Each key is the calendar content stream, and its value is the file name that content is
        /// written under.
        /// </summary>
        internal Dictionary<System.IO.Stream, string> IcsFiles { get; set; }
        /// <summary>
        /// Template data for the subject, the body and the PDF name; HandleHeaderAndFooter adds
        /// keys to it, so every send route changes it.
        /// </summary>
        internal Dictionary<string, object> DataDictionary { get; set; }

        /// <summary>
        /// Null until CreateCurrentEmailModel runs; only the SMTP and Outlook New routes fill it.
        /// </summary>
        internal Pelvirio.ApplicationFramework.Models.General.EmailSending.EmailCreation CurrentEmailModel { get; set; }

        internal EmailFunctions(
            ItineraryGenerateOptions model,
            System.IO.Stream pdfData,
            string wordDocFilePath,
            Dictionary<System.IO.Stream, string> icsFiles,
            Dictionary<string, object> dataDictionary)
        {
            Model = model;
            PdfData = pdfData;
            WordDocFilePath = wordDocFilePath;
            IcsFiles = icsFiles;
            DataDictionary = dataDictionary;
        }

        /// <summary>
        /// Fills CurrentEmailModel in a fixed order: sender, To, CC, BCC, subject, body, then
        /// attachments written to disk. A second run on the same instance throws on the duplicate
        /// header or footer keys when either flag is on, and it finds the streams already read.
        /// </summary>
        internal void CreateCurrentEmailModel()
        {
            _log.Information("Email - Construct Email Model");
            CurrentEmailModel = new Pelvirio.ApplicationFramework.Models.General.EmailSending.EmailCreation
            {
                SMTPSettings = Model.SMTPSettings
            };

            _log.Information("Email Model - Generate From");
            // The conditional operator binds last. FromEmail is used only when the From field is
            // visible and non-empty. Otherwise the SMTP settings address is used, or an empty
            // string when the settings or their address are null.
            CurrentEmailModel.FromEmailAddress = Model.SelectedTemplateDefinition.DisplayOptions.EmailFromVisible && !string.IsNullOrEmpty(Model.FromEmail) ? Model.FromEmail : Model.SMTPSettings?.FromEmailAddress ?? string.Empty;
            CurrentEmailModel.FromEmailAddressName = Model.SMTPSettings?.FromEmailAddressName ?? string.Empty;

            // Only addresses the user ticked become To recipients, in list order.
            foreach (EmailAddress e in Model.Emails.Where(em => em.IsSelected))
            {
                _log.Information("Email - To Email: {Email}", e.Email);
                CurrentEmailModel.ToEmailAddresses.Add(e.Email);
            }

            if (Model.SelectedTemplateDefinition.DisplayOptions.EmailCCVisible && !string.IsNullOrEmpty(Model.CCEmail))
            {
                _log.Information("Email - CC Email: {Email}", Model.CCEmail);
                CurrentEmailModel.CCEmailAddresses = Model.CCEmail.Replace(";", ",").Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
            }

            if (Model.SelectedTemplateDefinition.DisplayOptions.EmailBCCVisible && !string.IsNullOrEmpty(Model.BCCEmail))
            {
                _log.Information("Email - BCC Email: {Email}", Model.BCCEmail);
                CurrentEmailModel.BCCEmailAddresses = Model.BCCEmail.Replace(";", ",").Split(',').Select(a => a.Trim()).Where(a => a.Length > 0).ToList();
            }
            else if (!string.IsNullOrEmpty(Model.SMTPSettings?.BccEmailAddress))
            {
                _log.Information("Outlook - BCC Email from SMTP Settings: {Email}", Model.SMTPSettings.BccEmailAddress);
                CurrentEmailModel.BCCEmailAddresses.Add(Model.SMTPSettings.BccEmailAddress);
            }

            // The subject is rendered before HandleHeaderAndFooter, so the subject template does
            // not yet see the EmailHeader or EmailFooter keys that this call adds.
            CurrentEmailModel.SubjectLine = CommonFunctions.GenerateEmailSubject(Model, DataDictionary);
            _log.Information("Email - Construct content");
            CommonFunctions.HandleHeaderAndFooter(Model, DataDictionary);
            var tEmailTemplate = CommonFunctions.GenerateEmailTemplate(Model, DataDictionary);
            CurrentEmailModel.EmailBody = tEmailTemplate;

            // The PDF is written to a file named from the rendered PDF name and attached by path;
            // this method leaves that file on disk.
            if (PdfData != null)
            {
                _log.Information("Email - Attach PDF");
                var fileName = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils.BuildFullFilePath(CommonFunctions.GetPDFName(Model, DataDictionary));
                using (var file = System.IO.File.Create(fileName))
                {
                    PdfData.CopyTo(file);
                    file.Close();
                    CurrentEmailModel.Attachments.Add(fileName);
                }
            }

            if (!string.IsNullOrEmpty(WordDocFilePath))
            {
                _log.Information("Email - Attach Word Doc");
                CurrentEmailModel.Attachments.Add(WordDocFilePath);
            }

            // IcsFiles must not be null, because Any() throws ArgumentNullException on null; an
            // empty dictionary adds nothing.
            if (IcsFiles.Any())
            {
                _log.Information("Email - Attach ICS Files");
                foreach (KeyValuePair<System.IO.Stream, string> icsFile in IcsFiles)
                {
                    // Each ICS stream becomes a file named by its dictionary value, attached by
                    // path and left on disk.
                    var fileName = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils.BuildFullFilePath(icsFile.Value);
                    using (var file = System.IO.File.Create(fileName))
                    {
                        icsFile.Key.CopyTo(file);
                        file.Close();
                        CurrentEmailModel.Attachments.Add(fileName);
                    }
                }
            }

            _log.Information("Email - Email Send Model Construction finished");
        }

        /// <summary>
        /// Builds the model, then picks the transport: an empty or whitespace CustomerTenantID
        /// means basic SMTP, and any other value means the OAuth2 route to Exchange. Any failure,
        /// including an unsuccessful response, is logged and rethrown to the caller.
        /// </summary>
        internal async Task SendEmailViaSMTP()
        {
            try
            {
                _log.Information("Email - Sending Email by SMTP");
                CreateCurrentEmailModel();
                Pelvirio.ApplicationFramework.Models.General.EmailSending.EmailSendResponse response;

                if (string.IsNullOrWhiteSpace(CurrentEmailModel.SMTPSettings.CustomerTenantID))
                {
                    _log.Information("Email - Sending via Basic SMTP");
                    response = await Pelvirio.ApplicationFramework.Shared.EmailTools.EmailHelper.SendEmail(CurrentEmailModel);
                }
                else
                {
                    _log.Information("Email - Sending via OAuth2 SMTP");
                    if (Model.SelectedTemplateDefinition.DisplayOptions.EmailFromVisible && !String.IsNullOrEmpty(Model.FromEmail) && !Model.APIMode)
                    {
                        CurrentEmailModel.OAuthAuthenticationType = Pelvirio.ApplicationFramework.Models.General.EmailSending.EmailCreation.OAuthType.AuthenticateUsingSMTPAccount;
                    }
                    else
                    {
                        CurrentEmailModel.OAuthAuthenticationType = Pelvirio.ApplicationFramework.Models.General.EmailSending.EmailCreation.OAuthType.AuthenticateUsingAppForTargetEmailAddress;
                    }
                
                    response =  await Pelvirio.ApplicationFramework.Shared.EmailTools.EmailHelper.SendEmailViaSMTPOAuthToExchange(CurrentEmailModel);
                }

                // Copies the helper's log lines into this log, writing null lines as empty
                // strings.
                response?.LogMessages?.ForEach(msg => _log.Information(msg ?? string.Empty));

                // A false SendSuccessful raises an exception carrying the response's error text. A
                // null response makes .Value on the empty nullable throw
                // InvalidOperationException, which also lands in the catch below.
                if (!(response?.SendSuccessful).Value)
                {
                    throw new Exception(response?.ErrorMessages ?? string.Empty);
                }
                _log.Information("Email - Send via SMTP End");
            }
            catch (Exception ex)
            {
                _log.Error(ex, "\n\nERROR sending Basic SMTP email: " + ex.Message);
                throw ex;
            }
        }

        /// <summary>
        /// Builds a MailItem through Outlook COM interop rather than through
        /// CreateCurrentEmailModel, so CurrentEmailModel stays unset. With createInOutlook true the
        /// message is shown for editing; otherwise it is sent at once.
        /// </summary>
        internal void SendEmailUsingOutlook(bool createInOutlook)
        {
            _log.Information("Outlook Classic - Start");

            try
            {
                _log.Information("Outlook - Create Application/Message");
                var app = new Microsoft.Office.Interop.Outlook.Application();
                var outMsg = (Microsoft.Office.Interop.Outlook.MailItem)app.CreateItem(Microsoft.Office.Interop.Outlook.OlItemType.olMailItem);

                // Header and footer are added here before the subject is rendered, unlike the SMTP
                // route, so the subject template can use EmailHeader and EmailFooter.
                CommonFunctions.HandleHeaderAndFooter(Model, DataDictionary);
                var tEmailTemplate = CommonFunctions.GenerateEmailTemplate(Model, DataDictionary);
                var tEmailSubject = CommonFunctions.GenerateEmailSubject(Model, DataDictionary);

                outMsg.HTMLBody = tEmailTemplate;
                outMsg.Subject = tEmailSubject;

                Microsoft.Office.Interop.Outlook.Recipients recipients = outMsg.Recipients;

                foreach (EmailAddress e in Model.Emails.Where(em => em.IsSelected))
                {
                    _log.Information("Outlook - To Email: {Email}", e.Email);
                    // Each ticked address is added with the default To type and resolved against
                    // the Outlook address books.
                    recipients.Add(e.Email).Resolve();
                }

                if (Model.SelectedTemplateDefinition.DisplayOptions.EmailCCVisible && !string.IsNullOrEmpty(Model.CCEmail))
                {
                    _log.Information("Outlook - CC Email: {Email}", Model.CCEmail);
                    // Splits on semicolons and commas like the SMTP route, trims each piece and
                    // marks it as CC.
                    foreach (string s in Model.CCEmail.Replace(';', ',').Split(','))
                    {
                        Microsoft.Office.Interop.Outlook.Recipient r = recipients.Add(s.Trim());
                        r.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olCC;
                        r.Resolve();
                    }
                }

                if (Model.SelectedTemplateDefinition.DisplayOptions.EmailBCCVisible && !string.IsNullOrEmpty(Model.BCCEmail))
                {
                    _log.Information("Outlook - BCC Email: {Email}", Model.BCCEmail);
                    foreach (string s in Model.BCCEmail.Replace(';', ',').Split(','))
                    {
                        Microsoft.Office.Interop.Outlook.Recipient r = recipients.Add(s.Trim());
                        r.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC;
                        r.Resolve();
                    }

                    // In TAG mode the SMTP settings BCC is added on top of the user's BCC list.
                    // Model.SMTPSettings is read here without a null check, so it must be set.
                    if (Model.TAGMode)
                    {
                        _log.Information("Outlook - TAG Auto BCC: {Email}", Model.SMTPSettings.BccEmailAddress);
                        Microsoft.Office.Interop.Outlook.Recipient r = recipients.Add(Model.SMTPSettings.BccEmailAddress);
                        r.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC;
                        r.Resolve();
                    }
                }
                else if (Model.SMTPSettings != null && !string.IsNullOrEmpty(Model.SMTPSettings.BccEmailAddress))
                {
                    _log.Information("Outlook - BCC Email from SMTP Settings: {Email}", Model.SMTPSettings.BccEmailAddress);
                    foreach (string s in Model.SMTPSettings.BccEmailAddress.Replace(';', ',').Split(','))
                    {
                        Microsoft.Office.Interop.Outlook.Recipient r = recipients.Add(s.Trim());
                        r.Type = (int)Microsoft.Office.Interop.Outlook.OlMailRecipientType.olBCC;
                        r.Resolve();
                    }
                }


                _log.Information("Outlook - Process Attachments");
                // Attachments go after the body text: the position starts at body length plus one
                // and rises by one per file. A 500-character body puts the PDF at 501 and the next
                // file at 502.
                int iPosition = outMsg.HTMLBody.Length + 1;
                // olByValue copies the file content into the message, so each source file can be
                // deleted right after it is attached.
                int iAttachType = (int)Microsoft.Office.Interop.Outlook.OlAttachmentType.olByValue;

                if (PdfData != null)
                {
                    _log.Information("Outlook - Attach PDF");
                    var fileName = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils.BuildFullFilePath(CommonFunctions.GetPDFName(Model, DataDictionary));
                    using (var file = System.IO.File.Create(fileName))
                    {
                        PdfData.CopyTo(file);
                        file.Close();
                        outMsg.Attachments.Add(fileName, iAttachType, iPosition);
                        iPosition++;
                        System.IO.File.Delete(fileName);
                    }
                }

                if (!string.IsNullOrEmpty(WordDocFilePath))
                {
                    _log.Information("Outlook - Attach Word Doc");
                    outMsg.Attachments.Add(WordDocFilePath, iAttachType, iPosition);
                    iPosition++;
                    // The caller's Word file is deleted after attaching, so it is gone for any
                    // later step.
                    System.IO.File.Delete(WordDocFilePath);
                }

                if (IcsFiles.Any())
                {
                    _log.Information("Outlook - Attach ICS Files");
                    foreach (KeyValuePair<System.IO.Stream, string> icsFile in IcsFiles)
                    {
                        var fileName = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils.BuildFullFilePath(icsFile.Value);
                        using (var file = System.IO.File.Create(fileName))
                        {
                            icsFile.Key.CopyTo(file);
                            file.Close();
                            outMsg.Attachments.Add(fileName, iAttachType, iPosition);
                            iPosition++;
                            System.IO.File.Delete(fileName);
                        }
                    }
                }

                _log.Information("Outlook - Send/Create");

                // Display opens the message for the user to edit and send; Send hands it to
                // Outlook without showing it.
                if (createInOutlook)
                {
                    outMsg.Display();
                }
                else
                {
                    outMsg.Send();
                }

                recipients = null;
                outMsg = null;
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error whilst sending Email via Outlook Classic");
                throw ex;
            }

            _log.Information("Outlook Classic - End");
        }

        /// <summary>
        /// Builds the same model as the SMTP route, including attachment files on disk. It then
        /// turns the model into a MIME message, saves it as an .eml file and opens that file with
        /// the new Outlook client.
        /// </summary>
        internal void SendEmailUsingOutlookNew()
        {
            try
            {
                _log.Information("Outlook New - Start");
                CreateCurrentEmailModel();
                var message = Pelvirio.ApplicationFramework.Shared.EmailTools.EmailHelper.CreateEmailMessage(CurrentEmailModel);

                _log.Information("Outlook New - Save Message as .eml file");
                var fileName = Pelvirio.ApplicationFramework.Shared.Helpers.FilePathUtils.BuildFullFilePath(string.Empty) + ".eml";
                message.WriteTo(fileName, System.Threading.CancellationToken.None);

                _log.Information("Outlook New - Add header so eml file will open as draft");
                // Reads the saved file back as UTF-8 lines so one header line can be placed in
                // front.
                var lines = System.IO.File.ReadAllLines(fileName, System.Text.Encoding.UTF8).ToList();
                // X-Unsent: 1 as the first header makes the client open the file as an unsent
                // draft rather than a received message; no byte order mark may stand before it.
                lines.Insert(0, "X-Unsent: 1");
                System.IO.File.WriteAllLines(fileName, lines, new System.Text.UTF8Encoding(false));

                // UseShellExecute lets the shell locate olk.exe, and the quotes keep a path
                // containing spaces as one argument.
                System.Diagnostics.ProcessStartInfo process = new System.Diagnostics.ProcessStartInfo
                {
                    FileName = "olk.exe",
                    UseShellExecute = true,
                    Arguments = "\"" + fileName + "\""
                };
                // Starts the process without waiting, so the method returns while the client is
                // still opening.
                new System.Diagnostics.Process { StartInfo = process }.Start();
            }
            catch (Exception ex)
            {
                _log.Error(ex, "Error whilst sending Email via Outlook New");
                throw ex;
            }

            _log.Information("Outlook - End");
        }



    }
}
