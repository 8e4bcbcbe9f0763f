/*
 * Implements IGDS for Galileo by wiring a Unity container that maps each framework transaction
 * interface to its Galileo class, then resolving a GDSGalileo whose [Dependency] properties the
 * container fills. RegisterTransactions is the entry point: callers work with the instance it
 * returns, since the instance the method runs on gets none of its properties set. Mode and logging
 * switches write static flags on GDSConnector, so they act on every instance and on all later
 * sends. Because RegisterTransactions resets to desktop mode, web services are on only if
 * TurnOnWebServicesMode is called after it.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Unity;
using Pelvirio.ApplicationFramework.GDS.Galileo.Comms;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Fares;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Remarks;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Rules;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Segments;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.FormOfPayment;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Tickets;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile.Offers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.BookingFile;

namespace Pelvirio.ApplicationFramework.GDS.Galileo {
    public class GDSGalileo : IGDS {

        /// <summary>
        /// A fixed name; it does not change with the connection mode or credentials.
        /// </summary>
        public string GDSName {
            get {
                return "Galileo";
            }
        }

        /// <summary>
        /// Every call resets GDSConnector to desktop mode, which also clears its UseLatestDFL
        /// override so the DFL file check runs again on the next read; calling this after
        /// TurnOnWebServicesMode therefore switches web services off.
        /// </summary>
        public IGDS RegisterTransactions() {
            //default mode - web services mode is an option
            GDSConnector.WebServicesModeOn = false;

            // A new container on each call, so registrations never carry over and each call
            // returns a freshly wired GDSGalileo with its own transaction objects.
            UnityContainer container = new UnityContainer();
            // RegisterType with no lifetime manager gives a new instance each time the interface
            // is resolved; each mapping pairs a framework interface, written with its full
            // namespace, with the Galileo class of the same base name from the namespaces imported
            // above.
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IAddressTransactions, AddressTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.IAncillaryTransactions, AncillaryTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.IARNKTransactions, ARNKTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.BookingFile.IBookingFileTransactions, BookingFileTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IBookingFileHistoryTransactions, BookingFileHistoryTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IBookingListTransactions, BookingListTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.ICarTransactions, CarTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IDuePaidInfoTransactions, DuePaidInfoTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IEmailTransactions, EmailTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Fares.IFareTransactions, FareTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.IFlightTransactions, FlightTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment.IFormOfPaymentTransactions, FormOfPaymentTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IFrequentFlyerTransactions, FrequentFlyerTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IGeneralInfoTransactions, GeneralInfoTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IGroupBookingTransactions, GroupBookingTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.IHostTransactions, HostTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.IHotelTransactions, HotelTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IMealTransactions, MealTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Offers.IOfferTransactions, OfferTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IOptionQueueTransactions, OptionQueueTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.IOSIServiceRequestTransactions, OSIServiceRequestTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.IOtherServiceRequestTransactions, OtherServiceRequestTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IPassengerTransactions, PassengerTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IPhoneTransactions, PhoneTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.IProfileTransactions, ProfileTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Remarks.IRemarkTransactions, RemarkTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Rules.IRuleTransactions, RuleTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.IQueueTransactions, QueueTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ISeatTransactions, SeatTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.ISessionTransactions, SessionTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.ISSRServiceRequestTransactions, SSRServiceRequestTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Segments.ITrainTransactions, TrainTransactions>();
            container.RegisterType<ApplicationFramework.GDS.Transactions.BookingFile.Tickets.ITicketTransactions, TicketTransactions>();
            // GDSExceptions answers from GDSCache, so the injected exceptions reader sees whatever
            // response the last send stored, whichever instance made it.
            container.RegisterType<IGDSExceptions, GDSExceptions>();

            // Unity builds the concrete GDSGalileo without a registration of its own and fills
            // each [Dependency] property from the mappings above; if a mapping is missing or a
            // class can't be built, Resolve throws and nothing is returned.
            return container.Resolve<GDSGalileo>();
        }

        /// <summary>
        /// GDSConnector.CleanUp picks web services or desktop cleanup by the current static mode,
        /// so after a mode switch it cleans up the API of the new mode, not the old one.
        /// </summary>
        public void CleanUpGDS() {
            GDSConnector.CleanUp();
        }

        // needed for unity settting up of properties
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IAddressTransactions AddressTransactions { get; set; }
        /// <summary>
        /// These properties stay null on any instance not produced by the container, such as one
        /// created with new.
        /// </summary>
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.IAncillaryTransactions AncillaryTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.IARNKTransactions ARNKTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.BookingFile.IBookingFileTransactions BookingFileTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IBookingFileHistoryTransactions BookingFileHistoryTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IBookingListTransactions BookingListTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.ICarTransactions CarTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IDuePaidInfoTransactions DuePaidInfoTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IEmailTransactions EmailTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Fares.IFareTransactions FareTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.IFlightTransactions FlightTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.FormOfPayment.IFormOfPaymentTransactions FormOfPaymentTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IFrequentFlyerTransactions FrequentFlyerTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IGeneralInfoTransactions GeneralInfoTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IGroupBookingTransactions GroupBookingTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.IHostTransactions HostTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.IHotelTransactions HotelTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Offers.IOfferTransactions OfferTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IMealTransactions MealTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IOptionQueueTransactions OptionQueueTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.IOSIServiceRequestTransactions OSIServiceRequestTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.IOtherServiceRequestTransactions OtherServiceRequestTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IPassengerTransactions PassengerTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ContactData.IPhoneTransactions PhoneTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.IProfileTransactions ProfileTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Remarks.IRemarkTransactions RemarkTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Rules.IRuleTransactions RuleTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.IQueueTransactions QueueTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ISeatTransactions SeatTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.ISessionTransactions SessionTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests.ISSRServiceRequestTransactions SSRServiceRequestTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Segments.ITrainTransactions TrainTransactions { get; set; }
        [Dependency]
        public ApplicationFramework.GDS.Transactions.BookingFile.Tickets.ITicketTransactions TicketTransactions { get; set; }
        /// <summary>
        /// Each [Dependency] property needs a registration above, since Unity cannot construct an
        /// interface type on its own; adding a property without one makes RegisterTransactions
        /// throw.
        /// </summary>
        [Dependency]
        public IGDSExceptions GDSExceptions { get; set; }

        /// <summary>
        /// Switches every caller to web services with the given credentials; it can be called again
        /// to swap credentials while already in web services mode.
        /// </summary>
        public void TurnOnWebServicesMode(APICredentials credentials) {
            // Cleanup runs only when moving from sessioned to unsessioned credentials: old
            // Sessioned true and new false cleans up, while old false, old null, or new true skips
            // it; credentials is dereferenced only after the first two checks pass.
            if (WebServicesAPI.Credentials != null && WebServicesAPI.Credentials.Sessioned && !credentials.Sessioned) {
                WebServicesAPI.CleanUp();
            }

            // The setter also forces UseLatestDFL to true; as a static flag it switches
            // SendStructuredEntry and the cryptic sends for every caller at once.
            GDSConnector.WebServicesModeOn = true;
            // Credentials are replaced in every case; cleanup happened only for the
            // sessioned-to-unsessioned change checked above.
            WebServicesAPI.Credentials = credentials;
        }

        /// <summary>
        /// Sets a static flag, so logging is on for every instance; no method here turns it off,
        /// and RegisterTransactions leaves it unchanged.
        /// </summary>
        public void TurnOnTransactionLogging() {
            GDSConnector.TransactionLoggingOn = true;
        }
    }
}
