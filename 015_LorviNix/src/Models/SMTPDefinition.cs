/*
 * Builds SMTP sending settings from an XML element, with one child element per setting. A missing
 * or empty child gives an empty string, port -1 or SSL off. A null element sets nothing, which
 * leaves null strings, port 0 and SSL false. CloseAction is never set here.
 */
using System;
using System.Xml.Linq;

namespace LorviNix.Models
{
    public class SMTPDefinition : Pelvirio.ApplicationFramework.Models.General.EmailSending.ISMTPDefinition
    {
        public Action<object> CloseAction { get; set; }
        public string FromEmailAddress { get; set; }
        public string BccEmailAddress { get; set; }
        public string SMTPHost { get; set; }
        public int SMTPPort { get; set; }
        public string SMTPUsername { get; set; }
        public string SMTPPassword { get; set; }
        public bool SMTPUseSSL { get; set; }
        public string CustomerTenantID { get; set; }
        public string FromEmailAddressName { get; set; }
        public SMTPDefinition(XElement smtpElement)
        {
            if (smtpElement != null)
            {
                FromEmailAddress = smtpElement.Element("FromAddress")?.Value ?? string.Empty;
                BccEmailAddress = smtpElement.Element("BccAddress")?.Value ?? string.Empty;
                SMTPHost = smtpElement.Element("SMTPServerAddress")?.Value ?? string.Empty;
                string port = smtpElement.Element("SMTPPort")?.Value ?? "-1";
                // A missing or empty SMTPPort gives -1, while text such as "25a" makes int.Parse
                // throw FormatException and the constructor fails.
                SMTPPort = string.IsNullOrEmpty(port) ? -1 : int.Parse(port);
                SMTPUsername = smtpElement.Element("SMTPUserName")?.Value ?? string.Empty;
                SMTPPassword = smtpElement.Element("SMTPPassword")?.Value ?? string.Empty;
                string sslValue = smtpElement.Element("SMTPUseSSL")?.Value ?? "false";
                // bool.Parse accepts only "true" or "false" in any letter case, so "1" or "yes"
                // throws.
                SMTPUseSSL = string.IsNullOrEmpty(sslValue) ? false : bool.Parse(sslValue);
                CustomerTenantID = smtpElement.Element("EntraTenantID")?.Value ?? string.Empty;
                // The display name comes from the displayName attribute on the same FromAddress
                // element.
                FromEmailAddressName = smtpElement.Element("FromAddress")?.Attribute("displayName")?.Value ?? string.Empty;
            }
        }
    }
}
