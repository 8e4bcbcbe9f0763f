using System;
using System.Collections.Generic;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.Models.GDS.BookingFile
{
    /// <summary>
    /// A passenger in the booking file, with name, type and the documents, frequent flyer numbers
    /// and baggage allowances read for them.
    /// </summary>
    public class Passenger : PassengerNumbers
    {
        #region Properties

        public PassengerName Name { get; set; }
        public string Type { get; set; }
        public int Age { get; set; }
        public DateTime DateOfBirth { get; set; }
        public Country Nationality { get; set; }
        public Gender GenderFromPassport { get; set; }
        public string Remark { get; set; }
        public string SabreNameNumber { get; set; }
        public string PassengerProfileID { get; set; }
        public List<TravelDocument> TravelDocuments { get; set; }
        public List<FrequentFlyer> FrequentFlyerDetails { get; set; }
        public List<BaggageAllowance> BaggageAllowance { get; set; }

        #endregion
    }
}
