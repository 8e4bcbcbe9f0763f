/*
 * Builds Other service request models from each PNR data element whose segmentName is "SK",
 * reading the ssr child of its serviceRequest. Associations normally come from
 * AssociationsConverter. When the free text carries an explicit passenger or segment reference
 * that a configured pattern matches, that reference is used instead. Its "/P" or "/S" token is
 * then cut from Text, while OrigData keeps the raw free text.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ServiceRequests
{
	public class OtherServiceRequestTransactions : IOtherServiceRequestTransactions
	{
		public List<Models.GDS.BookingFile.ServiceRequests.Other> GetOtherServiceRequests()
		{
			List<Models.GDS.BookingFile.ServiceRequests.Other> newOthers = new List<Models.GDS.BookingFile.ServiceRequests.Other>();
			var othersFromEpnr = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "SK");

			foreach (var item in othersFromEpnr)
			{
				AssociationsConverter associations = new AssociationsConverter(item);
				XElement elementManagementData = item.Element("elementManagementData");
				XElement serviceRequest = item.Element("serviceRequest");
				XElement ssr = serviceRequest.Element("ssr");

                // A missing freeText gives an empty string, so both regex matches fail and the
                // converter's associations are used.
                string SKFreeText = ssr.Element("freeText")?.Value ?? string.Empty;

				// The patterns are looked up by name through ZENMETRAConfigHelper.RegExFromSOA and
				// must define the named groups PaxAssoc and SegAssoc used below.
				Match paxMatch = Regex.Match(SKFreeText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_PassengerAssociation"));
				Match segMatch = Regex.Match(SKFreeText, ZENMETRAConfigHelper.RegExFromSOA("Amadeus_SegmentAssociation"));

				// Status is set to HK rather than read from the element. A missing type gives an
				// empty Code, and a missing quantity gives NumberRequired 0.
				Models.GDS.BookingFile.ServiceRequests.Other other = new Models.GDS.BookingFile.ServiceRequests.Other()
				{
					Kind = "SK",
					OrigData = SKFreeText,
					Text = SKFreeText,
					OrigNumber = Convert.ToInt32(elementManagementData.Element("lineNumber").Value),

					Code = ssr.Element("type") != null ? ssr.Element("type").Value : string.Empty,
					Status = new Models.General.Status()
					{
						Code = "HK"
					},
					NumberRequired = ssr.Element("quantity") != null ? Convert.ToInt32(ssr.Element("quantity").Value) : 0
				};

				if (ssr.Element("companyId") != null)
				{
					other.Vendor = new Models.General.Vendor()
					{
						Code = ssr.Element("companyId").Value
					};
				}

				if (paxMatch.Success)
				{
					other.OrigPassengerAssociation = new StarString(GDSCache.AssociationsAndCharacter, paxMatch.Groups["PaxAssoc"].Value);
					// Example: Text "ABC/P2" with PaxAssoc "2" becomes "ABC". Replace removes
					// every occurrence of the token, not only the matched one.
					other.Text = other.Text.Replace("/P" + paxMatch.Groups["PaxAssoc"].Value, string.Empty);
				}
				else
				{
					other.OrigPassengerAssociation = associations.Passengers;
				}

				if (segMatch.Success)
				{
					other.OrigSegmentAssociation = new StarString(GDSCache.AssociationsAndCharacter, segMatch.Groups["SegAssoc"].Value);
					other.Text = other.Text.Replace("/S" + segMatch.Groups["SegAssoc"].Value, string.Empty);
				}
				else
				{
					other.OrigSegmentAssociation = associations.Segments;
				}

				newOthers.Add(other);
			}

			return newOthers;
		}
	}
}
