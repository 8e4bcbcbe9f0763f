using System;
using System.Security.Cryptography;
using System.Text;

namespace Pelvirio.ApplicationFramework.Models.eNett
{
    public class eNettRequestData
    {
        #region Public Methods
        public eNettRequestData()
        {
        }

        /// <summary>
        /// The digest covers ClientAccessKey, IntegratorReference, ActivationDate, CardType,
        /// CurrencyCode, IssuedToEcn, both amounts, MerchantCategoryName, Notes, UserReferenceOne
        /// and UserName. Other properties, such as RequesterEcn and ExpiryDate, do not change it.
        /// </summary>
        public string MessageDigest()
        {
            // Fields are joined without separators in this fixed order, so reordering or
            // reformatting any one of them changes the digest. Null strings add nothing, the date
            // becomes eight digits (year, month, day), and amounts appear as plain cents, for
            // example 15000 for 150.00.
            string source = string.Format("{0}{1}{2}{3}{4}{5}{6}{7}{8}{9}{10}{11}",
                                    this.ClientAccessKey, this.IntegratorReference, this.ActivationDate.ToString("yyyyMMdd"),
                                    this.CardType, this.CurrencyCode, this.IssuedToEcn, this.MaximumAuthAmount,
                                    this.MinAuthAmount, this.MerchantCategoryName, this.Notes, this.UserReferenceOne,
                                    this.UserName);

            using (var shaM = new SHA1Managed())
            {
                // On .NET Framework, Encoding.Default is the machine's ANSI code page, so
                // non-ASCII characters are hashed according to that machine.
                byte[] data = System.Text.Encoding.Default.GetBytes(source);
                // SHA-1 produces 20 bytes, which Base64 turns into 28 characters ending in one
                // "=".
                return Convert.ToBase64String(shaM.ComputeHash(data));
            }
        } 
        #endregion

        #region Properties
        /// <summary>
        /// Your unique ID that represents your organization
        /// </summary>
        public string RequesterEcn { get; set; }

        /// <summary>
        /// "If you are requesting a card on behalf of another ECN, this ECN will be that of the target"
        /// </summary>
        public string IssuedToEcn { get; set; }

        /// <summary>
        /// Your IntegratorCode
        /// </summary>
        public string IntegratorCode { get; set; }

        /// <summary>
        /// Your IntegratorKey
        /// </summary>
        public string IntegratorAccessKey { get; set; }

        /// <summary>
        /// "The client access key for the requester's ECN."
        /// </summary>
        public string ClientAccessKey { get; set; }

        /// <summary>
        /// The date the virtual card is to be activated for use.
        /// </summary>
        public DateTime ActivationDate { get; set; }

        /// <summary>
        /// "Indicates if the card is to be restricted to a narrow or broad merchant range"  Valid Values include BUSINESS or GLOBAL
        /// </summary>
        public string CardType { get; set; }

        /// <summary>
        /// ISO 3166 Alpha-2 Country Code.  Example: New Zealand = NZ.  This is the code of the country in which you are located.
        /// </summary>
        public string CountryCode { get; set; }

        /// <summary>
        /// "The ISO 4217 Alpha3 currency code for the card being created."  Example: NZD - New Zealand dollar
        /// </summary>
        public string CurrencyCode { get; set; }

        /// <summary>
        /// The date the card is to expire, and no longer be usable.
        /// </summary>
        public DateTime ExpiryDate { get; set; }

        /// <summary>
        /// Your unique transaction identifier for each card instance.  Example: 2014032715335500012
        /// </summary>
        public string IntegratorReference { get; set; }

        /// <summary>
        /// Maximum Authorisation Amount, in cents
        /// </summary>
        public int MaximumAuthAmount { get; set; }

        /// <summary>
        /// "The merchant category of merchants where this card may be used to make authorisations.  Valid values include AIRLINES, HOTELS etc"
        /// </summary>
        public string MerchantCategoryName { get; set; }

        /// <summary>
        /// Minimum Authorisation Amount, in cents
        /// </summary>
        public int MinAuthAmount { get; set; }

        /// <summary>
        /// Notes for the card.  This field will be populated with BOOKINGNUMBER|AGENCYCODE.
        /// In the following format:  1234567890|XYZ.
        /// </summary>
        public string Notes { get; set; }

        /// <summary>
        /// A free-text field for the requester to record a reference for the transaction.
        /// </summary>
        public string UserReferenceOne { get; set; }

        /// <summary>
        /// "A user name assigned to the requester by eNett. This is within the ECN".
        /// </summary>
        public string UserName { get; set; }
        #endregion
    }
}
