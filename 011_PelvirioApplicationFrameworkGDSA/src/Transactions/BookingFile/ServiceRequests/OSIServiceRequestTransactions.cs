/*
 * Reads the cached PNR XML in GDSCache.GDSPNR and turns each data element whose segmentName is
 * "OS" into an OSI model, in document order. Each model takes its text from longFreetext, its
 * number from lineNumber, and its passenger and segment associations from AssociationsConverter. A
 * vendor is added only when a company code is present.
 */
using Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Models.General;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile.ServiceRequests
{
	public class OSIServiceRequestTransactions : IOSIServiceRequestTransactions
	{
		public List<Models.GDS.BookingFile.ServiceRequests.OSI> GetOSIServiceRequests()
		{
			List<Models.GDS.BookingFile.ServiceRequests.OSI> newOthers = new List<Models.GDS.BookingFile.ServiceRequests.OSI>();
			// The filter reads elementManagementData/segmentName on every dataElementsIndiv, so
			// each entry needs both elements for the query to run.
			var othersFromEpnr = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "OS");

			foreach (var item in othersFromEpnr)
			{
				AssociationsConverter associations = new AssociationsConverter(item);
				XElement otherData = item.Element("otherDataFreetext");

				Models.GDS.BookingFile.ServiceRequests.OSI osi = new Models.GDS.BookingFile.ServiceRequests.OSI()
				{
					OrigData = otherData.Element("longFreetext").Value,
					OrigNumber = Convert.ToInt32(item.Element("elementManagementData").Element("lineNumber").Value),
					OrigPassengerAssociation = associations.Passengers,
					OrigSegmentAssociation = associations.Segments
				};

				XElement freetextDetail = otherData.Element("freetextDetail");
				// freetextDetail and companyId are both optional, and Vendor stays unset when
				// either is absent.
				if (freetextDetail != null)
				{
					XElement companyId = freetextDetail.Element("companyId");
					if (companyId != null)
					{
						osi.Vendor = new Models.General.Vendor()
						{
							Code = companyId.Value
						};
					}
				}

				newOthers.Add(osi);
			}

			return newOthers;
		}
	}
}
