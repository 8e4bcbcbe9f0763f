/*
 * Keeps mail settings in static properties that any caller can change. SendEmail then builds one
 * message from those settings and sends it synchronously over SMTP. Init() puts the settings back
 * to defaults with an empty server and empty credentials, while the long Init overload sets every
 * setting in one call. Attachments are queued as named streams before a send and cleared by it, so
 * both the settings and the queued attachments are shared by every caller in the process.
 */
using System.Collections.Generic;
using System.IO;
using System.Net.Mail;
using Pelvirio.ApplicationFramework.Shared.Resources;
using System.Text.RegularExpressions;
using System.Net;

namespace Pelvirio.ApplicationFramework.Shared.Helpers
{
    public class EmailHelper
    {
        private static string _smtpServer = "smtp.mailhost.example";
        private static int _smtpPort = -1; // Port numbers for SMTP transport in the range of 0 to 65535. The port setting is optional. If you do not specify a port, the default is 0.
        private static string _smtpUser = "appframework@mailhost";
        private static string _smtpPassword = "<SMTP_PASSWORD>";
        private static string _fromAddress = "appframework@mailhost.example";
        private static string _toAddress = "info@mailhost.example";
        private static string _emailSubject = "Information from Pelvirio Application Framework";
        private static Dictionary<string, Stream> _emailAttachments = new Dictionary<string, Stream>();
        
        /// <summary>
        /// After this call SMTPServer is empty, so no send can reach a server until one is set
        /// again. The field initializers above only hold until the first Init.
        /// </summary>
        public static void Init()
        {
            SMTPServer = string.Empty;
            SMTPPort = -1;
            SMTPUsesSSL = false;
            SMTPUser = string.Empty;
            SMTPPassword = string.Empty;
            FromAddress = "appframework@mailhost.example";
            ToAddress = "info@mailhost.example";
            CCAddress = string.Empty;
            BCCAddress = string.Empty;
            EmailSubject = "Information from Pelvirio Application Framework";
            EmailAttachments = new Dictionary<string, Stream>();
            IsBodyHTML = false;
        }

        public static void Init(string smtpServer, int smtpPort, bool smtpUsesSSL, string smtpUser, string smtpPassword, string fromAddress, string toAddress, string ccAddress, string bccAddress, string emailSubject, Dictionary<string, Stream> emailAttachments, bool isBodyHTML)
        {
            SMTPServer = smtpServer;
            SMTPPort = smtpPort;
            SMTPUsesSSL = smtpUsesSSL;
            SMTPUser = smtpUser;
            SMTPPassword = smtpPassword;
            FromAddress = fromAddress;
            ToAddress = toAddress;
            CCAddress = ccAddress;
            BCCAddress = bccAddress;
            EmailSubject = emailSubject;
            // A null attachment dictionary becomes an empty one, so SendEmail can loop over it
            // without a null check.
            EmailAttachments = emailAttachments != null ? emailAttachments : new Dictionary<string, Stream>();
            IsBodyHTML = isBodyHTML;
        }

        public static string SMTPServer
        {
            get { return _smtpServer; }
            set { _smtpServer = value; }
        }

        public static int SMTPPort
        {
            get { return _smtpPort; }
            set { _smtpPort = value; }
        }

        /// <summary>
        /// Auto-property that stays false until an Init call or a direct set changes it.
        /// </summary>
        public static bool SMTPUsesSSL { get; set; }

        public static string SMTPUser
        {
            get { return _smtpUser; }
            set { _smtpUser = value; }
        }

        public static string SMTPPassword
        {
            get { return _smtpPassword; }
            set { _smtpPassword = value; }
        }

        public static string FromAddress
        {
            get { return _fromAddress; }
            set { _fromAddress = value; }
        }

        public static string ToAddress
        {
            get { return _toAddress; }
            set { _toAddress = value; }
        }

        public static string CCAddress { get; set; }
        
        public static string BCCAddress { get; set; }

        public static string EmailSubject
        {
            get { return _emailSubject; }
            set { _emailSubject = value; }
        }

        public static Dictionary<string, Stream> EmailAttachments
        {
            get { return _emailAttachments; }
            set { _emailAttachments = value; }
        }

        public static bool IsBodyHTML { get; set; }

        /// <summary>
        /// FromAddress and ToAddress must hold addresses that MailAddress can parse, because both
        /// are turned into MailAddress objects before any network work starts.
        /// </summary>
        public static void SendEmail(string EmailBody)
        {
            var messageInfo = new MailMessage();
            messageInfo.From = new MailAddress(FromAddress);

            messageInfo.Body = EmailBody;
            messageInfo.Subject = EmailSubject;
            using (messageInfo)
            {
                // Sets TLS 1.2 on the process-wide ServicePointManager, not just on this client,
                // and does so on every send.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                // NOTE:
                // Ensure MailServer has a relay host (The host that allows incoming outside email address from outside the home domain).

                ToAddress = ToAddress.Replace(';', ',');
                // Entries may be separated by ';' or ','. The normalised list is written back to
                // the static property. For example, "a@x;b@y" becomes "a@x,b@y" and yields two
                // recipients. Every entry goes to MailAddress, including the empty entry produced
                // by an empty ToAddress or a trailing separator, and MailAddress throws on text it
                // cannot parse.
                var toAddress = ToAddress.Split(',');
                foreach (var to in toAddress) messageInfo.To.Add(new MailAddress(to));

                // CC and BCC are optional: a null or empty value skips them, unlike ToAddress,
                // which is always split.
                if (!string.IsNullOrEmpty(CCAddress))
                {
                    CCAddress = CCAddress.Replace(';', ',');
                    var ccAddress = CCAddress.Split(',');
                    foreach (var cc in ccAddress) messageInfo.CC.Add(new MailAddress(cc));
                }

                if (!string.IsNullOrEmpty(BCCAddress))
                {
                    BCCAddress = BCCAddress.Replace(';', ',');
                    var bccAddress = BCCAddress.Split(',');
                    foreach (var bcc in bccAddress) messageInfo.Bcc.Add(new MailAddress(bcc));
                }

                messageInfo.IsBodyHtml = IsBodyHTML;

                // Credentials are attached even when the user and password are empty. The timeout
                // of 30000 ms makes a stalled server fail after 30 seconds. A port of -1 means the
                // client keeps its default port.
                var client = new SmtpClient
                {
                    Host = SMTPServer,
                    EnableSsl = SMTPUsesSSL,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                    Credentials = new NetworkCredential(SMTPUser, SMTPPassword),
                    Timeout = 30000,
                };
                // Port is *OPTIONAL*
                if (SMTPPort != -1) client.Port = SMTPPort;

                // Each dictionary key becomes the attachment's name, and its stream becomes the
                // content.
                foreach (var attachment in EmailAttachments) messageInfo.Attachments.Add(new Attachment(attachment.Value, attachment.Key));
                // The message now owns these streams and disposes them, so later sends start with no attachments.
                EmailAttachments = new Dictionary<string, Stream>();

                // Send blocks until it finishes. If it throws, the exception reaches the caller
                // after the attachments have already been cleared, and the using block still
                // disposes the message.
                client.Send(messageInfo);
            }
        }

        /// <summary>
        /// Returns the first match of the EmailAddress pattern, such as a bare address inside a
        /// display field, or the field unchanged when nothing matches.
        /// </summary>
        public static string ExtractEmailAddress(string field)
        {
            var match = Regex.Match(field, RegularExpressions.EmailAddress);
            if (match.Success) return match.Value;

            return field;
        }
    }
}
