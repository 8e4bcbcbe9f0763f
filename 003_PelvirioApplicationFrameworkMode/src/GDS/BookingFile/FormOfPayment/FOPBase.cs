using Pelvirio.ApplicationFramework.Models.General;
using System.Collections.Generic;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.FormOfPayment
{
    /// <summary>
    /// Base for all forms of payment. Each subclass supplies the name shown to users.
    /// </summary>
    public abstract class FOPBase : BookingFileItem
    {
        public FOPBase()
        {
            // Set in the constructor so AdditionalInfo is non-null on a new object.
            this.AdditionalInfo = new List<AdditionalInfo>();
        }

        public abstract string FriendlyName { get; }

        
        //********************** Amadeus-specific Fields ********************* 
        /// <summary>
        /// Amadeus only. We need access to a pricing question's UniqueID (because you can add/remove pricing questions, and the order displayed can change). E.g. when we add FOP later, we'll need to find the specific pricing question (via his UniqueID) so we can set the actual FOP to be entered on that PQ
        /// </summary>
        public string GDSSpecificId { get; set; }

        /// <summary>
        /// SABRE specific - eg. "CC-VI 420327**1214"
        /// </summary>
        public string CrypticCode { get; set; }

        //*******************************************************
        public string ReferenceCode { get; set; }
        /// <summary>
        /// Amount paid with this form of payment.
        /// </summary>
        public Money Value { get; set; }
        public List<AdditionalInfo> AdditionalInfo { get; set; }
        public string OrigDataUsedForFareMatchingOnAmadeus { get; set; }    //schemaId=UnknownSchemaItemFields, keyId=PerDataNotProcessed


    }
}
