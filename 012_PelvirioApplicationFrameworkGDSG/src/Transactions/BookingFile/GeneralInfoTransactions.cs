/*
 * Builds a GeneralInfo summary from the cached PNR XML: creator, owning office, creation date,
 * in-use and simultaneous-update flags, account number, profile names, group details and ticket
 * and fare indicators. Every value is read from GDSCache.GDSPNR, so the booking must already be in
 * the cache. A PNR that carries transaction error code 8222, or that has no GenPNRInfo element,
 * yields an empty GeneralInfo.
 */
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System;
using System.Linq;
using System.Xml.Linq;

namespace Pelvirio.ApplicationFramework.GDS.Galileo.Transactions.BookingFile
{
    /// <summary>
    /// All GeneralInfo methods from the GDSConnector that are relevant to Galileo.<para/>
    /// See: Interfaces.ITransactions.IGeneralInfo;
    /// </summary>
    public class GeneralInfoTransactions : GDS.Transactions.BookingFile.IGeneralInfoTransactions
    {
        /// <summary>
        /// Get General Booking Info such as DLRQ and creation dates, this also includes acct number if there is one
        /// </summary>
        public GeneralInfo GetGeneralInfo()
        {
            // If any TransactionErrorCode/Code element equals this value, the method returns early
            // with an empty result.
            var errString = "8222";

            if (GDSCache.GDSPNR.Descendants("TransactionErrorCode").Descendants("Code").Where(ec => ec.Value == errString).Any() || !GDSCache.GDSPNR.Descendants("GenPNRInfo").Any())
            {
                return new GeneralInfo();
            }

            var genPNRInfo = GDSCache.GDSPNR.Descendants("GenPNRInfo").FirstOrDefault();

            // CreatingAgentID removes the owning agency PCC from the creator sign-on and then
            // trims it; for example, a sign-on "ABC1XY" with PCC "ABC1" gives "XY". LastUpdated
            // and ReceivedFrom are left at their defaults.
            var genInfo = new GeneralInfo()
            {
                CreatingAgentID = genPNRInfo.Element("CreatingAgntSignOn").Value.Replace(genPNRInfo.Element("OwningAgncyPCC").Value, "").Trim(),
                CreationDate = DateTimeConverter.ConvertLongHostFormat(genPNRInfo.Element("CreationDt").Value, "0000"),
                LastUpdated = new DateTime(),
                CurrentlyInUse = genPNRInfo.Element("InUseInd").Value == "Y",
                PNROfficeID = PseudoCityCode.GetPCC(genPNRInfo.Element("OwningAgncyPCC").Value),
                ReceivedFrom = string.Empty,
                RecordLocator = GDSCache.GDSPNR.Descendants("GenPNRInfo").First().Element("RecLoc").Value,
                SimultaneousUpdates = genPNRInfo.Element("SimultaneousUpdInd").Value == "Y",
                CreatingSetType = genPNRInfo.Element("OrigBkLocn").Value
            };

            // The account number comes from the first invoice remark with keyword 3009, 3015, 3014
            // or 3007, but only if that remark has an Rmk element.
            var invRemarks = GDSCache.GDSPNR.Descendants("InvoiceRmk").Where(ir => ir.Descendants("Keyword").Single().Value == "3009" || ir.Descendants("Keyword").FirstOrDefault().Value == "3015" || ir.Descendants("Keyword").FirstOrDefault().Value == "3014" || ir.Descendants("Keyword").FirstOrDefault().Value == "3007");
            if (invRemarks.Any() && invRemarks.First().Descendants("Rmk").Any())
            {
                genInfo.AccountNumber = invRemarks.FirstOrDefault().Element("Rmk").Value;
            }
            else if (GDSCache.GDSPNR.Descendants("CustID").Any())
            {
                // The CustID text is used only when no matching invoice remark with an Rmk
                // supplies the account number; if neither exists, AccountNumber is left unset.
                genInfo.AccountNumber = GDSCache.GDSPNR.Descendants("CustID").Single().Element("Text").Value;
            }

            // Each profile name is taken from the first ProfileClientFileAssoc whose BAR element
            // (or MAR element, for the agency name) is not empty; if there is none, the value is
            // an empty string.
            var profName = GDSCache.GDSPNR.Descendants("ProfileClientFileAssoc").Where(bar => !bar.Element("BAR").IsEmpty);
            genInfo.ProfileName = profName.Any() ? profName.FirstOrDefault().Element("BAR").Value : string.Empty;
            var profNameAgency = GDSCache.GDSPNR.Descendants("ProfileClientFileAssoc").Where(mar => !mar.Element("MAR").IsEmpty);
            genInfo.ProfileNameAgency = profNameAgency.Any() ? profNameAgency.FirstOrDefault().Element("MAR").Value : string.Empty;

            // A last-name entry with NameType "G" marks a group booking; only the first such entry
            // fills the group name and the allowed seat count.
            var groupElem = GDSCache.GDSPNR.Descendants("LNameInfo").Where(lni => lni.Descendants("NameType").Where(nt => nt.Value == "G").Any());

            if (groupElem.Any())
            {
                genInfo.GroupBookingInfo.GroupName = groupElem.First().Element("LName").Value;
                genInfo.GroupBookingInfo.NumberOfSeatsAllowed = Convert.ToInt32(groupElem.First().Element("NumPsgrs").Value);
                // The assigned seat count is the number of every FNameInfo element in the PNR, not
                // only the names under the group.
                genInfo.GroupBookingInfo.NumberOfSeatsAssigned = GDSCache.GDSPNR.Descendants("FNameInfo").Count(); // representative of groupsize for displaying to user

            }

            // Each indicator is true only for "Y"; any other value gives false.
            var fareInd = genPNRInfo.Element("TkNumExistInd").Value;
            genInfo.TicketNumbersExist = fareInd == "Y";
            fareInd = genPNRInfo.Element("FareDataExistsInd").Value;
            genInfo.FaresExist = fareInd == "Y";

            return genInfo;
        }
    }
}
