/*
 * Renders the run results into an HTML template and sends them by SMTP. Issues are sorted by
 * branch and then by creating agent before rendering, so the template receives them grouped. The
 * message is sent using settings copied from EmailDetails into the static EmailHelper. A failed
 * render or send is logged, not thrown. The shared ErrorsReported list is always cleared
 * afterwards, so errors from this run do not reach the next run's e-mail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvirio.ApplicationFramework.Shared.Templating;
using System.Data;
using System.Data.SqlClient;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using NorbeRel.ViewModel;
using NorbeRel.Model;
using Serilog;
using System.Runtime.CompilerServices;

namespace NorbeRel.Helpers
{
    internal class EmailGeneratorHelper
    {
        static readonly ILogger _log = LogHelper.TicketInspectorLogger.ForContext<MainViewModel>();
        public static void SendResultsEmail(EmailDetails SMTPDetails,EmailDataModel emailData, string emailTemplate)
        {
            try
            {
                // The sorted list replaces Issues on the passed model, so the caller's EmailData
                // is also reordered.
                emailData.Issues = emailData.Issues.OrderBy(i => i.BranchCode).ThenBy(i => i.CreatingAgent).ToList();
                Dictionary<string, object> parameters = new Dictionary<string, object>();
                parameters.Add("EmailData", emailData);
                LogHelper.AddToLog(_log, "Generating Email Template", false);
                string emailContent = TemplateGenerator.Generate(parameters, emailTemplate);
                // Init comes before the property assignments, and SendEmail after all of them.
                EmailHelper.Init();
                EmailHelper.IsBodyHTML = true;
                EmailHelper.ToAddress = SMTPDetails.EmailTo;
                EmailHelper.FromAddress = SMTPDetails.EmailFrom;
                EmailHelper.SMTPServer = SMTPDetails.SMTPServer;
                EmailHelper.SMTPUser = SMTPDetails.SMTPUserName;
                EmailHelper.SMTPPassword = SMTPDetails.SMTPPassword;
                // A missing port is passed on as -1.
                EmailHelper.SMTPPort = SMTPDetails.SMTPPort??-1;
                EmailHelper.SMTPUsesSSL = SMTPDetails.UseSSL; 
                EmailHelper.SendEmail(emailContent);
            }
            catch ( Exception ex )
            {
                // Because isError is set, this message is added to ErrorsReported and then cleared
                // by the finally block below.
                LogHelper.AddToLog(_log, "Issue occured Sending Email - " + ex.Message, true, ex);
            }
            finally
            {
                EmailDataModel.ErrorsReported.Clear();
            }
        }

    }
}
