/*
 * Reads a contact entry like Phone but exposes the e-mail address, which is extracted again from
 * the raw CurrentData text on each read.
 */
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData
{
    public class Email : Phone
    {
        #region Properties

        public string EmailAddress
        {
            get { return EmailHelper.ExtractEmailAddress(CurrentData); }
        }

        #endregion Properties
    }
}
