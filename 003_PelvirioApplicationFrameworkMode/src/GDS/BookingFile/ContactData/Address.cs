/*
 * Holds a booking-file address as an ordered list of lines plus a separate post code. It renders
 * the address either one line per row or joined on a single line, with the post code last in both
 * forms.
 */
using System.Collections.Generic;
using System.Text;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData
{
    public class Address : BookingFileItem
    {
        #region Fields

        /// <summary>
        /// -1 means the lines have not been counted yet. The first read of NumberOfLines replaces
        /// it with the line count, and any value set afterwards is returned as it stands.
        /// </summary>
        private int _numberOfLines = -1;

        #endregion Fields

        #region Constructors

        public Address()
        {
            AddressData = new List<string>();
        }

        public Address(string singleAddressLine)
        {
            AddressData = new List<string>();
            AddressData.Add(singleAddressLine);
        }

        #endregion Constructors

        #region Properties

        public string Type { get; set; } //AgencyAddress or CustomerAddress

        public List<string> AddressData { get; set; }

        public string PostCode { get; set; }

        public int NumberOfLines
        {
            get
            {
                // The count is taken only once, so lines added to AddressData after the first read
                // do not change it unless the value is set back to -1.
                if (_numberOfLines == -1)
                {
                    _numberOfLines = AddressData.Count;
                }
                return _numberOfLines;
            }
            set => _numberOfLines = value;
        }

        #endregion Properties

        #region Methods

        public override string ToString()
        {
            var addressBuilder = new StringBuilder();
            // Each line is followed by a newline. Lines "1 High St" and "Town" with post code
            // "AB1" come out as three rows, and a null post code leaves a trailing newline.
            AddressData.ForEach(delegate (string addressLine)
             {
                 addressBuilder.Append(addressLine + System.Environment.NewLine);
             });
            addressBuilder.Append(PostCode);
            return addressBuilder.ToString().TrimEnd(',');
        }

        public string ToSingleLine()
        {
            return ToSingleLine(", ");
        }

        public string ToSingleLine(string seperatingString)
        {
            var addToReturn = string.Join(seperatingString, AddressData.ToArray());
            // The post code is added only when present. Lines "1 High St" and "Town" with post
            // code "AB1" give "1 High St, Town, AB1" with the default separator, and there is no
            // trailing separator when the post code is missing.
            if (!string.IsNullOrEmpty(PostCode))
            {
                addToReturn = addToReturn + seperatingString + PostCode;
            }
            return addToReturn;
        }

        #endregion Methods
    }
}
