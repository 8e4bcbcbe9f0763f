/*
 * Turns coded values read from booking XML into readable labels. Two methods read a fixed child
 * path under an XElement, and the text found there selects the label. A third maps a single string
 * code, and a fourth maps a list of indicator elements to a list of labels. Each method is static
 * and stateless, so calls can come in any order. Unknown codes get "Unknown" from the XElement
 * methods, are passed through unchanged by the string method, and are dropped by the list method.
 */
namespace Pelvirio.ApplicationFramework.GDS.AmadeusJALRATO.Helpers
{
    using System.Collections.Generic;
    using System.Xml.Linq;

    /// <summary>
    /// Holds only static lookup methods and keeps no instance state, so an instance offers nothing
    /// beyond the static calls.
    /// </summary>
    public class DataTypeConverter
    {
        /// <summary>
        /// Returns the label for the freetext type found under
        /// otherDataFreetext/freetextDetail/type of the given element. The match is exact and
        /// case-sensitive on the element text, so "p01" or " 2" with a leading space lands on the
        /// default. Codes mix plain numbers and P-prefixed values: for example, a type text of
        /// "P08" returns "Mailing" and "17" returns "Ticketing Information".
        /// </summary>
        internal static string DecipherOtherDataFreetextType(XElement dataElementsIndiv)
        {
            if (dataElementsIndiv != null)
            {
                // The Element chain assumes all three children exist once the element is non-null;
                // if any is missing, the chained call throws NullReferenceException rather than
                // reaching the default branch.
                switch (dataElementsIndiv.Element("otherDataFreetext").Element("freetextDetail").Element("type").Value)
                {
                    case "2":
                        return "Billing";
                    case "3":
                        return "B";
                    case "4":
                        return "H";
                    case "5":
                        return "Phone";
                    case "6":
                        return "A";
                    case "7":
                        return "M";
                    case "10":
                        return "Endorsement Information";
                    case "11":
                        return "Commission Information";
                    case "12":
                        return "Tour Number";
                    case "16":
                        return "Form Of Payment";
                    case "17":
                        return "Ticketing Information";
                    case "28":
                        return "Other Service Information";
                    case "45":
                        return "Original Issue";
                    case "60":
                        return "Manual Priority";
                    case "N":
                        return "Notification";
                    case "P01":
                        return "F";
                    case "P02":
                        return "E";
                    case "P03":
                        return "I";
                    case "P04":
                        return "Fare Discount";
                    case "P05":
                        return "Fare Print Override";
                    case "P06":
                        return "Automated Ticket";
                    case "P07":
                        return "AIR Sequence Number";
                    case "P08":
                        return "Mailing";
                    case "P09":
                        return "Address Verification";
                    case "P10":
                        return "AK-train pending information";
                    case "P11":
                        return "Temp TAG line";
                    case "P12":
                        return "TAG Line";
                    case "P13":
                        return "Retrieve Options";
                    case "P14":
                        return "Shadow AIR Sequence Number";
                    case "P15":
                        return "Manual Document";
                    case "P16":
                        return "Automated Invoice Number";
                    case "P17":
                        return "Control Number";
                    case "P18":
                        return "Ticketing Carrier";
                    case "P19":
                        return "Misc Document";
                    case "P20":
                        return "Accounting Information";
                    case "P21":
                        return "Option Information";
                    case "P22":
                        return "Receive Information";
                    case "P27":
                        return "Other Special Information";
                    case "P28":
                        return "Seat Key Options";
                    // Any type text not listed here, including an empty one, yields "Unknown",
                    // which callers can tell apart from the empty string returned for a null
                    // element.
                    default:
                        return "Unknown";
                }
            }

            // Only reached for a null element, so an empty string here means no element was given,
            // not an unrecognised code.
            return string.Empty;
        }

        /// <summary>
        /// Works like DecipherOtherDataFreetextType but reads structuredAddress/informationType and
        /// knows only five address kinds. Some codes appear in both mappings yet give different
        /// labels: "P08" gives "Mailing Address" here and "Mailing" there. The two methods are
        /// therefore not interchangeable on the same code.
        /// </summary>
        internal static string DecipherStructuredAddressInformationType(XElement dataElementsIndiv)
        {
            if (dataElementsIndiv != null)
            {
                // A missing structuredAddress or informationType child throws
                // NullReferenceException; a present but unlisted value falls to "Unknown".
                switch (dataElementsIndiv.Element("structuredAddress").Element("informationType").Value)
                {
                    case "2":
                        return "Billing Address";
                    case "P08":
                        return "Mailing Address";
                    case "P19":
                        return "Misc Mailing Address";
                    case "P24":
                        return "Home Mailing Address";
                    case "P25":
                        return "Delivery Mailing Address";
                    default:
                        return "Unknown";
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Maps a three-letter equipment code to a description. Unlike the two XElement methods,
        /// there is no null guard and no "Unknown" label. A null code reaches the default branch
        /// and comes back as null, and any unlisted code, for example "XYZ", is returned exactly as
        /// given.
        /// </summary>
        internal static string DecipherVehicleSpecialEquipment(string code)
        {
            switch (code)
            {
                case "ABS":
                    return "Anti-Lock Brake System";
                case "AIR":
                    return "Air Conditioning";
                case "ATD":
                    return "Anti-Theft Device";
                case "BYC":
                    return "Bycicle Rack";
                case "CAL":
                    return "Car Alarm";
                case "CBR":
                    return "CB Radio";
                case "CCT":
                    return "Cruise Control";
                case "CLS":
                    return "Central Locking System";
                case "CSB":
                    return "Baby Seat";
                case "DAB":
                    return "Driver side airbag";
                case "DSL":
                    return "Diesel";
                case "FMR":
                    return "FM Radio";
                case "FRT":
                    return "Front Wheel Drive";
                case "HCH":
                    return "Hatchback";
                case "HCL":
                    return "Left-Hand Drive";
                case "HCR":
                    return "Right-Hand Drive";
                case "ICS":
                    return "Integrated Child Safety Seat";
                case "LDP":
                    return "Laser Disc Player";
                case "LFF":
                    return "Lead Free Fuel";
                case "LUG":
                    return "Luggage Rack";
                case "NSK":
                    return "Non Smoker Car";
                case "PAB":
                    return "Power-Assisted Brake";
                case "PAS":
                    return "Power-Assisted Steering";
                case "PAX":
                    return "Number Of Passengers";
                case "PDL":
                    return "Power Door Locks";
                case "PHN":
                    return "Mobile Phone";
                case "PWS":
                    return "Power Windows";
                case "RAD":
                    return "Radio";
                case "RSB":
                    return "Rear Seat Belts";
                case "SKR":
                    return "Ski Rack";
                case "SKV":
                    return "Ski Equipped vehicle";
                case "SNO":
                    return "Snow Chains";
                case "STR":
                    return "Winter Tyres";
                case "SUR":
                    return "Sunroof";
                case "TAP":
                    return "Cassette Player";
                case "TEL":
                    return "Telephone";
                case "TRH":
                    return "Trailer Hitch";
                case "TSW":
                    return "Tilt Steering Wheel";
                case "TVI":
                    return "Television";
                // Returning the code itself keeps unrecognised equipment visible to the caller
                // instead of hiding it behind a generic label.
                default:
                    return code;
            }
        }

        /// <summary>
        /// Builds one label per recognised indicator element, keeping the input order. A null list
        /// yields an empty list, never null. Repeated indicators are added again, so two elements
        /// with text "NR" give "Non refundable" twice.
        /// </summary>
        internal static List<string> DecipherTicketingIndicators(List<XElement> priceTicketIndicators)
        {
            var ticketingIndicators = new List<string>();

            if (priceTicketIndicators != null)
            {
                foreach (var ticketingIndicator in priceTicketIndicators)
                {
                    // Matching is on the element's full text, exact and case-sensitive. There is
                    // no default branch, so any value not listed adds nothing; an input of "NR",
                    // "ZZ", "PA" produces two labels, not three.
                    switch (ticketingIndicator.Value)
                    {
                        case "3":
                            ticketingIndicators.Add("Non-reissuable/non-exchangeable Indicator");
                            break;
                        case "700":
                            ticketingIndicators.Add("Present credit card");
                            break;
                        case "702":
                            ticketingIndicators.Add("Currency override");
                            break;
                        case "704":
                            ticketingIndicators.Add("Global indicator in fare calculation");
                            break;
                        case "705":
                            ticketingIndicators.Add("No advance purchase");
                            break;
                        case "706":
                            ticketingIndicators.Add("No maximum and minimum stay fares");
                            break;
                        case "707":
                            ticketingIndicators.Add("No minimum stay fares");
                            break;
                        case "708":
                            ticketingIndicators.Add("No maximum stay fares");
                            break;
                        case "709":
                            ticketingIndicators.Add("No penalty fares");
                            break;
                        case "710":
                            ticketingIndicators.Add("No restriction fares");
                            break;
                        case "728":
                            ticketingIndicators.Add("Present debit card");
                            break;
                        case "D":
                            ticketingIndicators.Add("Domestic Itinerary");
                            break;
                        case "DF":
                            ticketingIndicators.Add("Discount fares were applied");
                            break;
                        case "I":
                            ticketingIndicators.Add("Internatinal Itinerary");
                            break;
                        case "NE":
                            ticketingIndicators.Add("Non endorseable");
                            break;
                        case "NR":
                            ticketingIndicators.Add("Non refundable");
                            break;
                        case "PA":
                            ticketingIndicators.Add("Penalty applies");
                            break;
                        case "R":
                            ticketingIndicators.Add("Net reporting");
                            break;
                        case "S":
                            ticketingIndicators.Add("Self sale");
                            break;
                        case "T":
                            ticketingIndicators.Add("Tax on commission");
                            break;
                        case "TF":
                            ticketingIndicators.Add("Inclusive tour fare amounts not to be printed");
                            break;
                        // These four single-character modes share one branch and append the raw
                        // value to a fixed prefix, so an element with text "X" adds "Ticketing
                        // mode - X".
                        case "/":
                        case "N":
                        case "O":
                        case "X":
                            ticketingIndicators.Add("Ticketing mode - " + ticketingIndicator.Value);
                            break;
                    }
                }
            }

            return ticketingIndicators;
        }

    }
}
