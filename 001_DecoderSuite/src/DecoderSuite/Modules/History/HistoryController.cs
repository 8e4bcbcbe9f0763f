/*
 * Checks that the session's SOA ID and host GDS are authorised for the history decoder, then loads
 * the current booking file and returns its history items in a DecoderViewModel. Authorisation has
 * to pass before any booking data is read. If it is refused, an exception is thrown instead of
 * returning a model. A retrieval error whose message contains the hub-communication text is
 * rethrown. Any other retrieval error is recorded in ErrorMessages, and the model is returned with
 * an empty history list.
 */
using Pelvirio.ApplicationFramework.GDS;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DecoderSuite.Modules.History
{
	public class HistoryController: IModuleController
	{
		private const string PRODUCT_CODE = "dshistorydecoder1";
		private static readonly Serilog.ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<HistoryController>();
		public string LatestVersion { get; set; }
		public DecoderViewModel Run(IGDS gds)
		{
			DecoderViewModel result = new DecoderViewModel();

			_log.Information("History - Start");
			_log.Information("Retrieve Session Info");
			var sessionInfo = gds.SessionTransactions.GetGDSSessionInfo();
			_log.Information("Check Authorisation using SOAID:{soaId} and GDS:{gds}", sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
			var authResponse = Pelvirio.ApplicationFramework.Shared.WebApiServices.ProductAuthorisation.IsPCCAuthorisedWithDetails(PRODUCT_CODE, sessionInfo.PelvirioSOAID, sessionInfo.HostGDS);
			// Set before the authorisation check, so callers can read the latest version even when
			// the exception below is thrown.
			this.LatestVersion = authResponse.LatestVersion;
			_log.Information("Authorisation Response - {soaId}, {@authResp}", sessionInfo.PelvirioSOAID, authResponse);

			if (!authResponse.IsAuthorised)
			{
				throw new Exception("History Decoder not authorised for " + sessionInfo.PelvirioSOAID);
			}

			//Get History
			_log.Information("Retrieve History");
			List<BookingHistoryItem> BookingFileHistory = new List<BookingHistoryItem>();
			try
			{
				// The current booking file is retrieved before its history is requested, and both
				// calls share one try block.
				gds.BookingFileTransactions.RetrieveCurrentBookingFile();
				BookingFileHistory = gds.BookingFileHistoryTransactions.GetBookingFileHistory();
			}
			catch (Exception ex)
			{
				_log.Error(ex, "Error Extracting History");
				// Only failures whose message contains this text end the run; every other failure
				// leaves BookingFileHistory as the empty list created above.
				if (ex.Message.Contains("Pelvirio Hub communication failed"))
				{
					throw ex;
				}
				else
				{
					result.ErrorMessages.Add(new Models.ErrorMessages() { ErrorSection = "History", ErrorException = ex });
				}
			}

			_log.Information("History - End");
			result.HistoryItems = BookingFileHistory;
			return result;
		}
	}
}
