/*
 * Defines the root object for one GDS connection: a single interface that exposes every
 * transaction group as a settable property, from booking file, segments and remarks to queues,
 * session and raw host entry. Callers reach all work through these properties, so a group must be
 * assigned before it is used. Beside the groups it offers a registration step, a cleanup step,
 * switches for web services mode (taking APICredentials) and for transaction logging, and a
 * read-only GDS name.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS
{
    public interface IGDS
    {
        /// <summary>
        /// Returns IGDS, so a call can be chained, e.g.
        /// gds.RegisterTransactions().SessionTransactions.
        /// </summary>
        IGDS RegisterTransactions();
        void CleanUpGDS();


        /// <summary>
        /// Every property has a public setter, so any single group can be replaced on an existing
        /// IGDS instance.
        /// </summary>
        IAddressTransactions AddressTransactions { get; set; }
        IAncillaryTransactions AncillaryTransactions { get; set; }
        IARNKTransactions ARNKTransactions { get; set; }
        Transactions.BookingFile.BookingFile.IBookingFileTransactions BookingFileTransactions { get; set; }
        Transactions.BookingFile.IBookingFileHistoryTransactions BookingFileHistoryTransactions { get; set; }
        Transactions.BookingFile.IBookingListTransactions BookingListTransactions { get; set; }
        ICarTransactions CarTransactions { get; set; }
        Transactions.BookingFile.IDuePaidInfoTransactions DuePaidInfoTransactions { get; set; }
        IEmailTransactions EmailTransactions { get; set; }
        IFareTransactions FareTransactions { get; set; }
        IFlightTransactions FlightTransactions { get; set; }
        IFormOfPaymentTransactions FormOfPaymentTransactions { get; set; }
        Transactions.BookingFile.IFrequentFlyerTransactions FrequentFlyerTransactions { get; set; }
        Transactions.BookingFile.IGeneralInfoTransactions GeneralInfoTransactions { get; set; }
        Transactions.BookingFile.IGroupBookingTransactions GroupBookingTransactions { get; set; }
        IHostTransactions HostTransactions { get; set; }
        IHotelTransactions HotelTransactions { get; set; }
        Transactions.BookingFile.IMealTransactions MealTransactions { get; set; }
        IOfferTransactions OfferTransactions { get; set; }
        Transactions.BookingFile.IOptionQueueTransactions OptionQueueTransactions { get; set; }
        IOSIServiceRequestTransactions OSIServiceRequestTransactions { get; set; }
        IOtherServiceRequestTransactions OtherServiceRequestTransactions { get; set; }
        Transactions.BookingFile.IPassengerTransactions PassengerTransactions { get; set; }
        IPhoneTransactions PhoneTransactions { get; set; }
        Transactions.BookingFile.IProfileTransactions ProfileTransactions { get; set; }
        Transactions.BookingFile.Remarks.IRemarkTransactions RemarkTransactions { get; set; }
        IRuleTransactions RuleTransactions { get; set; }
        IQueueTransactions QueueTransactions { get; set; }
        Transactions.BookingFile.ISeatTransactions SeatTransactions { get; set; }
        ISessionTransactions SessionTransactions { get; set; }
        ISSRServiceRequestTransactions SSRServiceRequestTransactions { get; set; }
        ITrainTransactions TrainTransactions { get; set; }
        ITicketTransactions TicketTransactions { get; set; }
        /// <summary>
        /// Sits with the transaction groups but exposes structured and cryptic responses rather
        /// than booking data.
        /// </summary>
        IGDSExceptions GDSExceptions { get; set; }

        void TurnOnWebServicesMode(APICredentials credentials);
        void TurnOnTransactionLogging();

        string GDSName { get; } // Amadeus, Galileo, Apollo (?) (and the number, e.g. Galileo 1J, Galileo 1V)
    }
}
