/*
 * Builds the GDSAmadeusJALRATO implementation of IGDS. RegisterTransactions maps one concrete
 * class to each transactions interface in a Unity container, then resolves this class from it, so
 * Unity's property injection fills every [Dependency] property. Callers then reach GDS operations
 * through those properties. The class keeps no state of its own: the connection mode and the
 * logging flag are GDSConnector's static properties, which RegisterTransactions,
 * TurnOnWebServicesMode and TurnOnTransactionLogging write, and CleanUpGDS passes teardown to
 * GDSConnector. RegisterTransactions must run first, because it resets desktop mode, and web
 * services mode must be turned on after it.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.Transactions;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Tickets;
using Unity;
using Pelvirio.ApplicationFramework.Models.General;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO
{
    // Amadeus GDS interface
    public class GDSAmadeusJALRATO : IGDS
    {
        #region IGDS interface
        /// <summary>
        /// Fixed name that is returned on every read, with no connection needed.
        /// </summary>
        public string GDSName => "AmadeusJALRATO";

        /// <summary>
        /// Returns a new, fully wired GDSAmadeusJALRATO built by the container, not the object it
        /// is called on, so callers must keep and use the return value.
        /// </summary>
        public IGDS RegisterTransactions()
        {
            // Resets to desktop mode on every call, so calling this again undoes an earlier
            // TurnOnWebServicesMode.
            GDSConnector.WebServicesModeOn = false;

            // The container is a local variable and this class does not keep it after the method
            // returns.
            var container = new UnityContainer();

            // Each mapping tells Unity which concrete class to build when a property of that
            // interface type is injected. No lifetime manager is given, so each injection gets a
            // new instance. Every [Dependency] property below has a matching line here, and a
            // property whose interface was not registered would make Resolve throw.
            container.RegisterType<IAddressTransactions, AddressTransactions>();
            container.RegisterType<IAncillaryTransactions, AncillaryTransactions>();
            container.RegisterType<IARNKTransactions, ARNKTransactions>();
            container.RegisterType<IBookingFileTransactions, BookingFileTransactions>();
            container.RegisterType<IBookingFileHistoryTransactions, BookingFileHistoryTransactions>();
            container.RegisterType<IBookingListTransactions, BookingListTransactions>();
            container.RegisterType<ICarTransactions, CarTransactions>();
            container.RegisterType<IDuePaidInfoTransactions, DuePaidInfoTransactions>();
            container.RegisterType<IEmailTransactions, EmailTransactions>();
            container.RegisterType<IFareTransactions, FareTransactions>();
            container.RegisterType<IFlightTransactions, FlightTransactions>();
            container.RegisterType<IFormOfPaymentTransactions, FormOfPaymentTransactions>();
            container.RegisterType<IFrequentFlyerTransactions, FrequentFlyerTransactions>();
            container.RegisterType<IGeneralInfoTransactions, GeneralInfoTransactions>();
            container.RegisterType<IGroupBookingTransactions, GroupBookingTransactions>();
            container.RegisterType<IHostTransactions, HostTransactions>();
            container.RegisterType<IHotelTransactions, HotelTransactions>();
            container.RegisterType<IMealTransactions, MealTransactions>();
            container.RegisterType<IOfferTransactions, OfferTransactions>();
            container.RegisterType<IOptionQueueTransactions, OptionQueueTransactions>();
            container.RegisterType<IOSIServiceRequestTransactions, OSIServiceRequestTransactions>();
            container.RegisterType<IOtherServiceRequestTransactions, OtherServiceRequestTransactions>();
            container.RegisterType<IPassengerTransactions, PassengerTransactions>();
            container.RegisterType<IPhoneTransactions, PhoneTransactions>();
            container.RegisterType<IProfileTransactions, ProfileTransactions>();
            container.RegisterType<IRemarkTransactions, RemarkTransactions>();
            container.RegisterType<IRuleTransactions, RuleTransactions>();
            container.RegisterType<IQueueTransactions, QueueTransactions>();
            container.RegisterType<ISeatTransactions, SeatTransactions>();
            container.RegisterType<ISessionTransactions, SessionTransactions>();
            container.RegisterType<ISSRServiceRequestTransactions, SSRServiceRequestTransactions>();
            container.RegisterType<ITrainTransactions, TrainTransactions>();
            container.RegisterType<ITicketTransactions, TicketTransactions>();
            // This maps to the GDSExceptions class in this namespace, which reads the last
            // responses held in GDSCache.
            container.RegisterType<IGDSExceptions, GDSExceptions>();

            // Unity can build the concrete class even though it is not registered, and then sets
            // each [Dependency] property from the mappings above.
            return container.Resolve<GDSAmadeusJALRATO>();
        }

        /// <summary>
        /// Ends whichever link WebServicesModeOn selects at the moment of the call, so changing the
        /// mode before cleanup changes which link gets cleaned up.
        /// </summary>
        public void CleanUpGDS()
        {
            GDSConnector.CleanUp();
        }

        /// <summary>
        /// Unity sets this during Resolve in RegisterTransactions; on an instance made with new,
        /// this and the other [Dependency] properties stay null until assigned.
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
        /// Gives callers the last structured and cryptic responses held in GDSCache.
        /// </summary>
        [Dependency]
        public IGDSExceptions GDSExceptions { get; set; }

        /// <summary>
        /// Sets a static connector flag, so the change affects every GDSConnector call and
        /// GDSCache's choice of query format for the whole process, not just this instance.
        /// </summary>
        public void TurnOnWebServicesMode(APICredentials credentials)
        {
            GDSConnector.WebServicesModeOn = true;
            // The credentials are stored on the static WebServicesAPI, which all callers share,
            // and not on this instance.
            Comms.WebServicesAPI.Credentials = credentials;
        }

        /// <summary>
        /// The flag stays on once set: this class never clears it, and RegisterTransactions leaves
        /// it unchanged.
        /// </summary>
        public void TurnOnTransactionLogging()
        {
            GDSConnector.TransactionLoggingOn = true;
        }
        #endregion
    }
}
