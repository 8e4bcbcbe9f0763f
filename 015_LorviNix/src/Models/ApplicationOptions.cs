using Pelvirio.ApplicationFramework.Models.ThrustCarbon;

namespace LorviNix.Models
{
	/// <summary>
	/// User-level options. Flags without an initializer start false and those with one start true.
	/// A new instance therefore retrieves e-tickets and fares, auto-selects addresses and departed
	/// segments, and ends the PNR automatically. ThrustCarbonConfiguration is null until assigned.
	/// </summary>
	public class ApplicationOptions
	{

		/// <summary>
		/// This is a temp var, whilst setting the Custom remarks selector
		/// and means that the default one takes back precedence for the 
		/// remarks data.
		/// </summary>
		public bool AllowedToCopyFromPreview { get; set; }

		/// <summary>
		/// Added to ensure remark only pushed through if on, needed
		/// as people wanted to use this selection box
		/// </summary>
		public bool PNRRemarkTurnedOff { get; set; }

		/// <summary>
		/// Defaults to true, like the other auto-selected flags here.
		/// </summary>
		public bool EmailAddressAutoSelected { get; set; } = true;

		/// <summary>
		/// This options states whether the eticket info will be retrieved
		/// default is true. 
		/// </summary>
		public bool RetrieveETickets { get; set; } = true;

		/// <summary>
		/// This option states whether fare details will be retrieved
		/// default is on. 
		/// </summary>
		public bool RetrieveFares { get; set; } = true;

		/// <summary>
		/// this options allows the user to
		/// uses their own remark qualifiers
		/// </summary>
		public string PNRRemarkFirstQualifier { get; set; } = "I";

		/// <summary>
		/// allows users to use custom second qualifiers
		/// </summary>
		public string PNRRemarkSecondQualifier { get; set; } = string.Empty;

		/// <summary>
		/// ITT will remember the users current last generated format
		/// and apply it again.
		/// </summary>
		public bool RememberUserOutputSettings { get; set; }

		/// <summary>
		/// When true, Hotel and Car segments will be available
		/// in ICS email attachments for ALL DAY events. When false
		/// (Default) Hotel and Car segments in ICS email attachments
		/// will have the configured start and end times
		/// based on what's available in the PNR.
		/// <para/>
		/// Setting this value to true when the Transfer
		/// Itineraries do not have associated times.
		/// </summary>
		public bool HotelAndCarShouldBeAllDayEventsInICS { get; set; }

		/// <summary>
		/// Allows users to use current location as seen in webfares
        /// within the account information. Rather than using
        /// the agents and companies settings. Note. If this setting
        /// not enabled, but the value is set, 'if' logic in views will
        /// throw issues.
        /// <para/>
        /// Should be set whenever ITT is in WebFares mode.
		/// </summary>
		public bool AccountInfoUseCurrentLocation { get; set; }


		/// <summary>
        /// Added to allow users to show departed segments or not
        /// so they can generate correct itineraries in this sense.
        /// <para/>
        /// Added V1.3
		/// </summary>
		public bool ShowDepartedSegmentsAutoSelected { get; set; } = true;

		///<summary>
		///Added option to skip prompt for ending PNR before save/nocturnal period.
		///</summary>
		public bool AutoEndPNR { get; set; } = true;

		/// <summary>
		/// Holds the current Thrust Carbon status
		/// and settings used for carbon emissions
		/// calculation and logging.
		/// </summary>
		public ThrustCarbonConfig ThrustCarbonConfiguration { get; set; }
	}
}
