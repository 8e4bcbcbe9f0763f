/*
 * Extends a parsed SSR with travel document details: document type and number, issue, expiry and
 * birth dates, issuing, nationality and applicable countries, and gender. It is built from an
 * existing SSR by copying that request's code, name, type, passenger, vendor, status, and current
 * and original item data.
 */
using System;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests
{
    public class TravelDocument : SSR
    {
        public TravelDocument(SSR SSRToExtend)
        {
            Code = SSRToExtend.Code;
            // Reading the source Name may run the code lookup, which fills the source Type. Type
            // is copied after Name so that it picks up that looked-up value.
            Name = SSRToExtend.Name;
            Type = SSRToExtend.Type;
            PaxName = SSRToExtend.PaxName;

            Vendor = SSRToExtend.Vendor;
            Status = SSRToExtend.Status;
            NumberRequired = SSRToExtend.NumberRequired;

            // The current and original data, numbers, and passenger and segment associations are
            // copied over, so the document points at the same booking-file entries as its source.
            CurrentData = SSRToExtend.CurrentData;
            CurrentNumber = SSRToExtend.CurrentNumber;
            CurrentPassengerAssociation = SSRToExtend.CurrentPassengerAssociation;
            CurrentSegmentAssociation = SSRToExtend.CurrentSegmentAssociation;

            OrigData = SSRToExtend.OrigData;
            OrigID = SSRToExtend.OrigID;
            OrigNumber = SSRToExtend.OrigNumber;
            OrigPassengerAssociation = SSRToExtend.OrigPassengerAssociation;
            OrigSegmentAssociation = SSRToExtend.OrigSegmentAssociation;
        }

        #region Properties

        public TravelDocumentType DocumentType { get; set; }
        public string DocumentNumber { get; set; }

        public DateTime? IssueDate { get; set; }
        public DateTime? ExpiryDate { get; set; }
        public DateTime? DateOfBirth { get; set; }

        public Country IssuedByCountry { get; set; }
        public string IssuedByLocation { get; set; }

        public Country NationalityCountry { get; set; }
        public string NationalityLocation { get; set; }

        public Country ApplicableToCountry { get; set; }

        public Gender Gender { get; set; }

        #endregion Properties
    }
}
