/*
 * Implements IGDS for Sabre by building a Unity container that maps each transaction interface to
 * its Sabre class, then resolving a GDSSabre from it so the returned object has one injected
 * implementation per [Dependency] property. The web-services, credential and logging switches live
 * in static members of GDSConnector and Comms.WebServicesAPI, not on the instance, so they are
 * shared by every caller. RegisterTransactions forces web-services mode off, so
 * TurnOnWebServicesMode has to come after it for the mode to stay on. CleanUpGDS also acts on the
 * shared connector rather than on anything this object holds.
 */
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Unity;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.GDS.Sabre.Transactions;

namespace Pelvirio.ApplicationFramework.GDS.Sabre
{
    /// <summary>
    /// Serves both as the registration entry point and as the holder of the resolved transaction
    /// objects. Only an instance returned by RegisterTransactions has its properties filled; one
    /// built with new keeps them null until they are set.
    /// </summary>
    public class GDSSabre : IGDS
    {
        #region IGDS Imp
        /// <summary>
        /// Constant identifier, the same for every instance.
        /// </summary>
        public string GDSName => "Sabre";
        /// <summary>
        /// Returns a new GDSSabre rather than this, so callers must keep and use the returned
        /// object. The container is local and is dropped after the call. No lifetime manager is
        /// given, so each registration is transient and each resolve would build fresh transaction
        /// objects.
        /// </summary>
        public IGDS RegisterTransactions()
        {
            // Register transactions
            GDSConnector.WebServicesModeOn = false;
            // GDSSabre itself is not registered, but Unity can still build a concrete class. After
            // constructing it, Unity fills each [Dependency] property from these mappings, so a
            // property whose interface is missing here would make the resolve fail.
            var sabreContainer = new UnityContainer()
                .RegisterType<IAddressTransactions, AddressTransactions>()
                .RegisterType<IAncillaryTransactions, AncillaryTransactions>()
                .RegisterType<IARNKTransactions, ARNKTransactions>()
                .RegisterType<IBookingFileTransactions, BookingFileTransactions>()
                .RegisterType<IBookingFileHistoryTransactions, BookingFileHistoryTransactions>()
                .RegisterType<IBookingListTransactions, BookingListTransactions>()
                .RegisterType<ICarTransactions, CarTransactions>()
                .RegisterType<IDuePaidInfoTransactions, DuePaidInfoTransactions>()
                .RegisterType<IEmailTransactions, EmailTransactions>()
                .RegisterType<IFareTransactions, FareTransactions>()
                .RegisterType<IFlightTransactions, FlightTransactions>()
                .RegisterType<IFormOfPaymentTransactions, FormOfPaymentTransactions>()
                .RegisterType<IFrequentFlyerTransactions, FrequentFlyerTransactions>()
                .RegisterType<IGeneralInfoTransactions, GeneralInfoTransactions>()
                .RegisterType<IGroupBookingTransactions, GroupBookingTransactions>()
                .RegisterType<IHostTransactions, HostTransactions>()
                .RegisterType<IHotelTransactions, HotelTransactions>()
                .RegisterType<IMealTransactions, MealTransactions>()
                .RegisterType<IOfferTransactions, OfferTransactions>()
                .RegisterType<IOptionQueueTransactions, OptionQueueTransactions>()
                .RegisterType<IOSIServiceRequestTransactions, OSIServiceRequestTransactions>()
                .RegisterType<IOtherServiceRequestTransactions, OtherServiceRequestTransactions>()
                .RegisterType<IPassengerTransactions, PassengerTransactions>()
                .RegisterType<IPhoneTransactions, PhoneTransactions>()
                .RegisterType<IProfileTransactions, ProfileTransactions>()
                .RegisterType<IRemarkTransactions, RemarkTransactions>()
                .RegisterType<IRuleTransactions, RuleTransactions>()
                .RegisterType<IQueueTransactions, QueueTransactions>()
                .RegisterType<ISeatTransactions, SeatTransactions>()
                .RegisterType<ISessionTransactions, SessionTransactions>()
                .RegisterType<ISSRServiceRequestTransactions, SSRServiceRequestTransactions>()
                .RegisterType<ITrainTransactions, TrainTransactions>()
                .RegisterType<ITicketTransactions, TicketTransactions>()
                .RegisterType<IGDSExceptions, GDSExceptions>();
            // Resolve performs property injection, so every [Dependency] property is set before
            // the object is handed back.
            return sabreContainer.Resolve<GDSSabre>();
        }

        public void CleanUpGDS()
        {
            // Delegates to the static connector, so the call affects state shared by all users of
            // GDSConnector, not only this instance.
            GDSConnector.CleanUp();
        }

        #region Parsers

        /// <summary>
        /// Unity sets each property below from the mapping in RegisterTransactions. The property's
        /// interface type, not its name, selects the implementation.
        /// </summary>
        [Dependency]
        public IAddressTransactions AddressTransactions { get; set; }
        [Dependency]
        public IAncillaryTransactions AncillaryTransactions { get; set; }
        [Dependency]
        public IARNKTransactions ARNKTransactions { get; set; }
        [Dependency]
        public IBookingFileTransactions BookingFileTransactions { get; set; }
        [Dependency]
        public IBookingFileHistoryTransactions BookingFileHistoryTransactions { get; set; }
        [Dependency]
        public IBookingListTransactions BookingListTransactions { get; set; }
        [Dependency]
        public ICarTransactions CarTransactions { get; set; }
        [Dependency]
        public IDuePaidInfoTransactions DuePaidInfoTransactions { get; set; }
        [Dependency]
        public IEmailTransactions EmailTransactions { get; set; }
        [Dependency]
        public IFareTransactions FareTransactions { get; set; }
        [Dependency]
        public IFlightTransactions FlightTransactions { get; set; }
        [Dependency]
        public IFormOfPaymentTransactions FormOfPaymentTransactions { get; set; }
        [Dependency]
        public IFrequentFlyerTransactions FrequentFlyerTransactions { get; set; }
        [Dependency]
        public IGeneralInfoTransactions GeneralInfoTransactions { get; set; }
        [Dependency]
        public IGroupBookingTransactions GroupBookingTransactions { get; set; }
        [Dependency]
        public IHostTransactions HostTransactions { get; set; }
        [Dependency]
        public IHotelTransactions HotelTransactions { get; set; }
        [Dependency]
        public IMealTransactions MealTransactions { get; set; }
        [Dependency]
        public IOfferTransactions OfferTransactions { get; set; }
        [Dependency]
        public IOptionQueueTransactions OptionQueueTransactions { get; set; }
        [Dependency]
        public IOSIServiceRequestTransactions OSIServiceRequestTransactions { get; set; }
        [Dependency]
        public IOtherServiceRequestTransactions OtherServiceRequestTransactions { get; set; }
        [Dependency]
        public IPassengerTransactions PassengerTransactions { get; set; }
        [Dependency]
        public IPhoneTransactions PhoneTransactions { get; set; }
        [Dependency]
        public IProfileTransactions ProfileTransactions { get; set; }
        [Dependency]
        public IRemarkTransactions RemarkTransactions { get; set; }
        [Dependency]
        public IRuleTransactions RuleTransactions { get; set; }
        [Dependency]
        public IQueueTransactions QueueTransactions { get; set; }
        [Dependency]
        public ISeatTransactions SeatTransactions { get; set; }
        [Dependency]
        public ISessionTransactions SessionTransactions { get; set; }
        [Dependency]
        public ISSRServiceRequestTransactions SSRServiceRequestTransactions { get; set; }
        [Dependency]
        public ITrainTransactions TrainTransactions { get; set; }
        [Dependency]
        public ITicketTransactions TicketTransactions { get; set; }
        /// <summary>
        /// Injected like the transaction properties, from the GDSExceptions mapping registered
        /// last.
        /// </summary>
        [Dependency]
        public IGDSExceptions GDSExceptions { get; set; }
        #endregion

        /// <summary>
        /// Must run after RegisterTransactions, which sets WebServicesModeOn back to false. The
        /// flag and the credentials are static, so they apply to every caller.
        /// </summary>
        public void TurnOnWebServicesMode(APICredentials credentials)
        {
            GDSConnector.WebServicesModeOn = true;
            // The credentials are stored on the shared web-services API object, ready for later
            // requests; nothing here checks them for null.
            Comms.WebServicesAPI.Credentials = credentials;
                
        }
                
        public void TurnOnTransactionLogging()
        {
            // This only switches logging on; nothing in this class turns it off again.
            GDSConnector.TransactionLoggingOn = true;
        }
        #endregion
    }
}
