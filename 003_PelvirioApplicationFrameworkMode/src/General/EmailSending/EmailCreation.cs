using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General.EmailSending
{
    /// <summary>
    /// An e-mail to send: sender, recipients, subject, body, attachment file paths and the SMTP
    /// account with the way it signs in.
    /// </summary>
    public class EmailCreation : BaseModel
    {
        /// <summary>
        /// How an OAuth sign-in to the mail server is made: as the SMTP account's user
        /// (interactively), as the application (confidential client), or as the application with
        /// the user as fallback.
        /// </summary>
        public enum OAuthType
        {
            AuthenticateUsingSMTPAccount,
            Confidential,
            ConfidentialToPublic,
            AuthenticateUsingAppForTargetEmailAddress = Confidential
        }

        public EmailCreation()
        {
            ToEmailAddresses = new List<string>();
            CCEmailAddresses = new List<string>();
            BCCEmailAddresses = new List<string>();
            Attachments = new List<string>();
            IsBodyHtml = true;
        }

        #region Properties

        public string FromEmailAddress { get; set; }
        public string FromEmailAddressName { get; set; }
        public List<string> ToEmailAddresses { get; set; }
        public List<string> CCEmailAddresses { get; set; }
        public List<string> BCCEmailAddresses { get; set; }
        public string SubjectLine { get; set; }
        public bool IsBodyHtml { get; set; }
        public string EmailBody { get; set; }
        public List<string> Attachments { get; set; }
        public ISMTPDefinition SMTPSettings { get; set; }
        public OAuthType OAuthAuthenticationType { get; set; }

        #endregion
    }
}
