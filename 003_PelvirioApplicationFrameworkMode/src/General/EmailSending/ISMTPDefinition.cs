namespace Pelvirio.ApplicationFramework.Models.General.EmailSending
{
    /// <summary>
    /// The SMTP account an e-mail is sent through, as a program's settings hold it.
    /// </summary>
    public interface ISMTPDefinition
    {
        string FromEmailAddress { get; }
        string FromEmailAddressName { get; }
        string BccEmailAddress { get; }
        string SMTPHost { get; }
        int SMTPPort { get; }
        string SMTPUsername { get; }
        string SMTPPassword { get; }
        bool SMTPUseSSL { get; }
        string CustomerTenantID { get; }
    }
}
