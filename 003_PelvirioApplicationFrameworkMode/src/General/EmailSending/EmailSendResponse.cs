using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.General.EmailSending
{
    /// <summary>
    /// The outcome of a send: successful unless a sender marks it failed with its error text.
    /// </summary>
    public class EmailSendResponse : BaseModel
    {
        public EmailSendResponse()
        {
            LogMessages = new List<string>();
            SendSuccessful = true;
        }

        public List<string> LogMessages { get; set; }
        public bool SendSuccessful { get; set; }
        public string ErrorMessages { get; set; }
    }
}
