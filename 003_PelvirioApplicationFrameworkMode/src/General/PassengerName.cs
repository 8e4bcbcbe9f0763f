using System;
using System.Linq;
using System.Threading;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;

namespace Pelvirio.ApplicationFramework.Models.General
{
    /// <summary>
    /// A passenger's surname and first name as the GDS holds them; the first name may end with a
    /// title ("JOHN MR"). Two names are equal when surname and first name match, ignoring case and
    /// surrounding spaces.
    /// </summary>
    public class PassengerName : BaseModel
    {
        #region Properties

        public string FirstName { get; set; }

        public string Surname { get; set; }

        /// <summary>
        /// Title, first name and surname in title case: "JOHN MR" / "SMITH" gives "Mr John Smith".
        /// A last word of the first name is taken as the title when the decode service lists it.
        /// </summary>
        public string FullName
        {
            get
            {
                var firstName = Clean(FirstName);
                var title = string.Empty;
                var lastSpace = firstName.LastIndexOf(' ');
                if (lastSpace > 0)
                {
                    var lastWord = firstName.Substring(lastSpace + 1);
                    if (Decoders.GetPassengerTitles().Any(t => string.Equals(t, lastWord, StringComparison.OrdinalIgnoreCase)))
                    {
                        title = lastWord;
                        firstName = firstName.Substring(0, lastSpace).Trim();
                    }
                }
                var fullName = string.Join(" ", new[] { title, firstName, Clean(Surname) }.Where(n => n.Length > 0));
                return Thread.CurrentThread.CurrentCulture.TextInfo.ToTitleCase(fullName.ToLower());
            }
        }

        /// <summary>
        /// "SURNAME/FIRST NAME" in capitals, as GDS entries and displays write it.
        /// </summary>
        public string FullNameGDSFormat
        {
            get { return FullNameGDSFormatAsPerGDS.ToUpperInvariant(); }
        }

        /// <summary>
        /// "Surname/First name" with the case as read from the GDS.
        /// </summary>
        public string FullNameGDSFormatAsPerGDS
        {
            get { return Clean(Surname) + "/" + Clean(FirstName); }
        }

        #endregion

        /// <summary>
        /// True when the surnames match and this first name holds the other's first name, so a
        /// ticket name "SMITH" / "MR" or "SMITH" / "JOHN" is found in "SMITH" / "JOHN MR". Case is
        /// ignored.
        /// </summary>
        public bool Contains(PassengerName passengerName)
        {
            if (ReferenceEquals(passengerName, null))
            {
                return false;
            }
            return string.Equals(Clean(Surname), Clean(passengerName.Surname), StringComparison.OrdinalIgnoreCase)
                   && Clean(FirstName).IndexOf(Clean(passengerName.FirstName), StringComparison.OrdinalIgnoreCase) >= 0;
        }

        public static bool operator ==(PassengerName x, PassengerName y)
        {
            if (ReferenceEquals(x, y))
            {
                return true;
            }
            if (ReferenceEquals(x, null) || ReferenceEquals(y, null))
            {
                return false;
            }
            return string.Equals(x.FullNameGDSFormat, y.FullNameGDSFormat, StringComparison.Ordinal);
        }

        public static bool operator !=(PassengerName x, PassengerName y)
        {
            return !(x == y);
        }

        public override bool Equals(object obj)
        {
            return this == obj as PassengerName;
        }

        public override int GetHashCode()
        {
            return FullNameGDSFormat.GetHashCode();
        }

        private static string Clean(string namePart)
        {
            return (namePart ?? string.Empty).Trim();
        }
    }
}
