/*
 * Builds one GeneralInfo summary from the cached PNR: record locator, last update, account number,
 * profile, office and creation data, received-from text, whether ticket numbers and fares exist,
 * and group seat counts. All of the work runs inside one try block whose catch discards the
 * exception. A missing element therefore stops filling at that point, and the partly filled object
 * is still returned. When a profile control number is found and web services mode is off, a
 * structured profile query is sent, and its response can replace the profile name.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared;
using System;
using Pelvirio.ApplicationFramework.GDS.Transactions.BookingFile;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using DalmeVia.EncodeDecode;
using Pelvirio.ApplicationFramework.Shared.Helpers;

namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Transactions.BookingFile
{
    public class GeneralInfoTransactions : IGeneralInfoTransactions
    {
        #region Accessors

        public GeneralInfo GetGeneralInfo()
        {
            GeneralInfo generalInfo = new GeneralInfo();

            try
            { 
                IEnumerable<XElement> pnrHeaders = GDSCache.GDSPNR.Descendants("pnrHeader");
                // At least one pnrHeader must exist, otherwise First throws and an empty
                // GeneralInfo is returned; a missing controlNumber gives an empty locator.
                generalInfo.RecordLocator = pnrHeaders.First().Descendants("controlNumber").Any() ? pnrHeaders.First().Descendants("controlNumber").First().Value : string.Empty;
                // The time is optional and is passed as an empty string when absent; with no date
                // at all, LastUpdated stays DateTime.MinValue.
                generalInfo.LastUpdated = pnrHeaders.First().Descendants("date").Any() ? DateTimeConverter.ConvertHostFormat(pnrHeaders.First().Descendants("date").First().Value, pnrHeaders.First().Descendants("time").FirstOrDefault()?.Value ?? string.Empty) : DateTime.MinValue;

                // Only the first account number found anywhere among the data elements is used.
                IEnumerable<XElement> accountNumbers = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Descendants("accounting").Descendants("account").Descendants("number");
                generalInfo.AccountNumber = accountNumbers.Any() ? accountNumbers.First().Value : string.Empty;

                // A reservation entry with controlType "C" supplies the profile's control number,
                // which serves as ProfileName until the query below replaces it.
                IEnumerable<XElement> controlNumbers = pnrHeaders.Descendants("reservationInfo").Descendants("reservation").Where(res => res.Element("controlType") != null && res.Element("controlType").Value == "C");
                generalInfo.ProfileName = controlNumbers.Any() ? controlNumbers.First().Element("controlNumber").Value : string.Empty;
                generalInfo.ProfileNameAgency = string.Empty;

                if (!string.IsNullOrEmpty(generalInfo.ProfileName) && !GDSConnector.WebServicesModeOn)
                {
                    // The reply is read from GDSCache.LastStructuredResponse rather than from a
                    // return value, so this send must finish before the next line reads the cache.
                    GDSConnector.SendStructuredEntry(string.Format(Resources.JSONQueriesStandard.RetrieveProfileByRecordLocator, generalInfo.ProfileName, "3"));
                    IEnumerable<XElement> agencyProfiles = GDSCache.LastStructuredResponse.RawResponse.Descendants("CompanyInfo").Descendants("CompanyName");
                    if (agencyProfiles.Any())
                    {
                        XElement profileName = agencyProfiles.First().Element("_x0023_value");
                        // If the company name lacks this child, ProfileName keeps the control
                        // number found above.
                        if (profileName != null)
                        {
                            generalInfo.ProfileName = profileName.Value;
                        }
                    }
                }

                // The secondRpInformation branch is the only one that yields a real creation date
                // and agent signature.
                if (GDSCache.GDSPNR.Descendants("securityInformation").Descendants("secondRpInformation").Any())   // Contains same information as responsibilityInformation
                {
                    XElement secondRpInformation = GDSCache.GDSPNR.Descendants("securityInformation").Descendants("secondRpInformation").First();
                    generalInfo.PNROfficeID = secondRpInformation.Element("creationOfficeId").Value;
                    generalInfo.CreationDate = DateTimeConverter.ConvertHostFormat(secondRpInformation.Element("creationDate").Value, secondRpInformation.Element("creationTime").Value, true);
                    generalInfo.CreatingAgentID = secondRpInformation.Element("agentSignature").Value;
                }
                else
                {
                    // FirstOrDefault gives null when this node is absent as well; the next line
                    // then throws, and PNROfficeID and every later field stay unset.
                    XElement responsibilityInformation = GDSCache.GDSPNR.Descendants("securityInformation").Descendants("responsibilityInformation").FirstOrDefault();
                    generalInfo.PNROfficeID = responsibilityInformation.Element("officeId").Value;
                    generalInfo.CreationDate = DateTime.Now;    // There is no available general info element to provide this, however Amadeus may have multiple RF's and this is the creation date
                    generalInfo.CreatingAgentID = string.Empty; // no Creating Agent ID available in this format.
                }

                // Every dataElementsIndiv must have elementManagementData/segmentName, or the
                // filter throws. otherDataFreetext is only read for RF elements, because && stops
                // early.
                IEnumerable<XElement> receivedFroms = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Where(dei => dei.Element("elementManagementData").Element("segmentName").Value == "RF" && dei.Element("otherDataFreetext").Element("freetextDetail").Element("type").Value == "P22");
                generalInfo.ReceivedFrom = receivedFroms.Any() ? receivedFroms.First().Element("otherDataFreetext").Element("longFreetext").Value : string.Empty;

                // Only the presence of P06 free text is recorded, not the ticket numbers
                // themselves.
                IEnumerable<XElement> ticketNumbers = GDSCache.GDSPNR.Descendants("dataElementsMaster").Descendants("dataElementsIndiv").Descendants("otherDataFreetext").Where(oft => oft.Element("freetextDetail").Element("type").Value == "P06");
                generalInfo.TicketNumbersExist = ticketNumbers.Any();

                generalInfo.FaresExist = GDSCache.TSTExists();

                // NG Group Name Element must be followed by an NM New Passenger
                IEnumerable<XElement> ngElements = GDSCache.GDSPNR.Descendants("travellerInfo").Where(ti => ti.Element("elementManagementPassenger") != null && ti.Element("elementManagementPassenger").Element("segmentName").Value == "NG");
                // For example, an NG element with quantity 10 and four NM traveller elements gives
                // 10 seats allowed and 4 assigned.
                if (ngElements.Any())
                {
                    IEnumerable<XElement> nmElements = GDSCache.GDSPNR.Descendants("travellerInfo").Descendants("elementManagementPassenger").Where(emp => emp.Element("segmentName").Value == "NM");
                    XElement nmElementHead = ngElements.First().Element("passengerData").Element("travellerInformation").Element("traveller");
                    // A non-numeric quantity makes Convert.ToInt32 throw, leaving the group info
                    // partly set.
                    int allowedSeats = Convert.ToInt32(nmElementHead.Element("quantity").Value);

                    generalInfo.GroupBookingInfo.GroupName = nmElementHead.Element("surname").Value;
                    generalInfo.GroupBookingInfo.NumberOfSeatsAllowed = allowedSeats;
                    generalInfo.GroupBookingInfo.NumberOfSeatsAssigned = nmElements.Count();
                }
            }
            catch (Exception) { }

            // Reached on both success and failure, so callers cannot tell a complete result from a
            // partial one.
            return generalInfo;
        }
        #endregion
    }
}
