/*
 * Reads Zalrevio letter data from a booking: general remarks with qualifier L, one OSI request,
 * and an Excel workbook whose path comes from the generation options. The single build method
 * fills the port agent, signature, seaman and vessel properties on this instance in a fixed order.
 * Missing or unreadable values are collected as readable messages in MissingDataWarnings instead
 * of failing the call. Port agent and signature details come either from PNR remarks field by
 * field or, when a remark gives a key, from the matching row of the Port Agent, Signatures and
 * Office Address sheets. Any exception is logged and turned into a warning, and the letter details
 * object is still added to the template dictionary at the end.
 */
using NPOI.SS.UserModel;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ContactData;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Remarks;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using Pelvirio.ApplicationFramework.Shared.Helpers;
using System.IO;
using NPOI.XSSF.UserModel;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.ServiceRequests;
using Pelvirio.ApplicationFramework.Models.GDS.BookingFile.Segments;

namespace LorviNix.Models.CustomerSpecific
{
    public class ZalrevioCustom
    {

        /// <summary>
        /// One logger shared by all instances, tagged with this class as its source context.
        /// </summary>
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<ZalrevioCustom>();
        /// <summary>
        /// Cleared at the start of each build call, so after a call it describes only that call.
        /// </summary>
        public List<string> MissingDataWarnings { get; set; } = new List<string>();

        #region Properties

        public ZalrevioSignatureDetails SignatureDetails { get; set; }
        public ZalrevioPortAgentDetails PortAgentDetails { get; set; }

        /// <summary>
        /// Unlike the signature and port agent objects, this is not reset at the start of a build;
        /// it is replaced only when the booking has at least one seaman remark.
        /// </summary>
        public ZalrevioSeamanDetails SeamanDetails { get; set; }

        /// <summary>
        /// True when any qualifier L remark contains PORTUGUESE LOG - YES; recomputed on every
        /// build.
        /// </summary>
        public bool PortugugeseLetterRequired { get; set; }
        /// <summary>
        /// Text after SEAMAN in the first matching YY OSI request, or null when there is no such
        /// request.
        /// </summary>
        public string VesselName { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Build custom data dictionary
        /// </summary>
        public void BuildDataDictionaryCustomerSpecific(List<Segment> segments, Dictionary<string, object> DataDictionary, ItineraryGenerateOptions _model)
        {
            // A failure anywhere in this block stops the remaining sections, but control still
            // reaches the finally block.
            try
            {
                _log.Information("Starting Zalrevio custom logic process");

                //Blank out any Warnings/suggestions
                this.MissingDataWarnings.Clear();

                // Both objects are recreated on every call, so values from an earlier booking
                // never carry over into them.
                SignatureDetails = new ZalrevioSignatureDetails();
                PortAgentDetails = new ZalrevioPortAgentDetails();

                // Only general remarks whose joined qualifiers are exactly L are read. Where is
                // deferred, so each later Any or FirstOrDefault scans the remarks again, and when
                // a marker appears twice the first remark wins.
                var remarks = _model.gds.RemarkTransactions.GetGeneralRemarks().Where(rm => rm.QualifiersJoined == "L");

                // A missing workbook location becomes an empty string, which makes the FileStream
                // constructor throw once a spreadsheet lookup is needed. That open sits outside
                // the inner try blocks, so the outer catch ends the build there.
                var excelSpreadSheet = _model.ZalrevioMarineLetterDataLocation ?? "";

                #region Extract Portuguese lettering required

                this.PortugugeseLetterRequired = remarks.Any(rm => rm.OrigData.Contains("PORTUGUESE LOG - YES"));

                #endregion
                #region Extract Port Agency

                // The contact counts as required unless a NOT REQUIRED remark is present. The flag
                // only decides which missing-field warnings are raised; extraction runs either
                // way.
                PortAgentDetails.PortAgentDetailsRequired = !remarks.Any(rm => rm.OrigData.Contains("PORT AGENCY CONTACT - NOT REQUIRED"));

                _log.Information("Zalrevio Port Agency details are " + (PortAgentDetails.PortAgentDetailsRequired ? "" : "not ") + " required");

                // The marker is split off and the rest is trimmed, so a remark ending in PORT
                // AGENCY - XY yields XY. Because the chosen remark contains the marker, Split
                // returns at least two parts.
                var portAgent = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY - "))?.OrigData?.Split(new string[] { "PORT AGENCY - " }, StringSplitOptions.None)?[1]?.Trim();

                // A blank value or OTHER means the agent is described field by field in remarks;
                // any other value is used as a key into the Port Agent sheet.
                if (string.IsNullOrWhiteSpace(portAgent) || portAgent == "OTHER")
                {
                    _log.Information("Zalrevio Port Agency details found in PNR");

                    PortAgentDetails.CompanyName = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY NAME - "))?.OrigData?.Split(new string[] { "PORT AGENCY NAME - " }, StringSplitOptions.None)?[1]?.Trim();

                    if (string.IsNullOrWhiteSpace(PortAgentDetails.CompanyName) && PortAgentDetails.PortAgentDetailsRequired)
                    {
                        MissingDataWarnings.Add("Port agency name is missing from PNR.");
                    }

                    // The address remark is split on commas after the outer trim, so every part
                    // after the first keeps its leading space. With no address remark nothing is
                    // added.
                    PortAgentDetails.OfficeAddress.AddressData.AddRange(remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY ADDRESS - "))?.OrigData?.Split(new string[] { "PORT AGENCY ADDRESS - " }, StringSplitOptions.None)?[1]?.Trim().Split(new string[] { "," }, StringSplitOptions.None) ?? Array.Empty<string>());

                    // Checked right after the add, so the warning appears when the address remark
                    // is absent and the contact is required.
                    if (PortAgentDetails.OfficeAddress.NumberOfLines == 0 && PortAgentDetails.PortAgentDetailsRequired)
                    {
                        MissingDataWarnings.Add("Port agency address is missing from PNR.");
                    }

                    PortAgentDetails.CityandCountry = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY LOCATION - "))?.OrigData?.Split(new string[] { "PORT AGENCY LOCATION - " }, StringSplitOptions.None)?[1]?.Trim();

                    // This warning is raised whether or not the contact is required, unlike the
                    // name, address, phone and email checks.
                    if (string.IsNullOrWhiteSpace(PortAgentDetails.CityandCountry))
                    {
                        MissingDataWarnings.Add("Port agency location is missing from PNR.");
                    }

                    PortAgentDetails.PhoneNumbers = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY CONTACT - "))?.OrigData?.Split(new string[] { "PORT AGENCY CONTACT - " }, StringSplitOptions.None)?[1]?.Trim();

                    if (string.IsNullOrWhiteSpace(PortAgentDetails.PhoneNumbers) && PortAgentDetails.PortAgentDetailsRequired)
                    {
                        MissingDataWarnings.Add("Port agency phone number is missing from PNR.");
                    }

                    PortAgentDetails.EmailAddresses = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PORT AGENCY EMAIL ADDRESS - "))?.OrigData?.Split(new string[] { "PORT AGENCY EMAIL ADDRESS - " }, StringSplitOptions.None)?[1]?.Trim();

                    if (string.IsNullOrWhiteSpace(PortAgentDetails.EmailAddresses) && PortAgentDetails.PortAgentDetailsRequired)
                    {
                        MissingDataWarnings.Add("Port agency email address is missing from PNR.");
                    }
                }
                else
                {
                    // The remark key is kept alongside the sheet data looked up with it.
                    PortAgentDetails.GDSRemarkDetails = portAgent;

                    _log.Information("Zalrevio Port Agency extracting from Excel spreadsheet");


                    // The stream is disposed at the end of the using block, even when the inner
                    // catch handles a read failure.
                    using (var sourceFileStream = new FileStream(excelSpreadSheet, FileMode.Open, FileAccess.Read))
                    {
                        // A failure while loading the workbook or reading rows is reported as a
                        // single warning, and any fields already set stay as they are.
                        try
                        {
                            var workbook = new XSSFWorkbook(sourceFileStream, false);

                            var dataSheet = workbook.GetSheet("Port Agent");


                            var found = false;

                            // Row 0 is treated as a header and skipped. LastRowNum is the
                            // zero-based index of the last row, so the loop includes it. GetRow
                            // returns null for rows that were never written, hence the null check
                            // below.
                            for (var i = 1; i <= dataSheet.LastRowNum; i++)
                            {
                                var row = dataSheet.GetRow(i);

                                // Column 0 is compared with the remark key after trimming,
                                // ignoring case. The first matching row wins and the break ends
                                // the scan.
                                if (row != null && (row.GetCell(0)?.StringCellValue?.Trim())?.ToUpper() == portAgent.ToUpper())
                                {
                                    found = true;
                                    // Columns map as 1 company, 2 to 5 address lines with blank
                                    // cells skipped, 6 phone numbers and 7 email addresses; column
                                    // 5 also fills CityandCountry.
                                    PortAgentDetails.CompanyName = GetCellStringValue(row.GetCell(1));
                                    if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(2))))
                                        PortAgentDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(2)));

                                    if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(3))))
                                        PortAgentDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(3)));

                                    if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(4))))
                                        PortAgentDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(4)));

                                    if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(5))))
                                        PortAgentDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(5)));


                                    PortAgentDetails.CityandCountry = GetCellStringValue(row.GetCell(5));

                                    PortAgentDetails.PhoneNumbers = GetCellStringValue(row.GetCell(6));
                                    PortAgentDetails.EmailAddresses = GetCellStringValue(row.GetCell(7));
                                    break;
                                }
                            }

                            // When no row matches the key, the port agent fields stay empty and a
                            // warning names the key.
                            if (!found)
                            {
                                MissingDataWarnings.Add("No matching port agency found in Excel spreadsheet for " + portAgent + ".");
                            }
                        }
                        catch (Exception ex)
                        {

                            _log.Error(ex, "An error occurred while reading the Excel file for Port Agency details.");
                            MissingDataWarnings.Add("An error occurred while reading the Excel file for Port Agency details. Please check the logs for more information.");
                        }
                    }

                }

                #endregion
                #region Extract Signature Information

                // Templates whose display name contains ASIA skip the PNR lookup and use the
                // default Asia signature.
                if (!_model.SelectedTemplateDefinition.DisplayName.Contains("ASIA"))
                {

                    // For other templates, this remark also selects the default Asia signature.
                    if (remarks.Any(rm => rm.OrigData.Contains("SIGNATURE - ASIA - HALVERSEN")))
                    {
                        SignatureDetails.UseAsiaDefaultSignature = true;
                    }
                    else
                    {
                        _log.Information("Zalrevio extracting Signature Info from PNR");
                        // Two remark forms are read. LOG SIGNATURE - gives a key into the
                        // Signatures sheet, or OTHER. LOG SIGNATURE NAME - gives free text holding
                        // a name and a city; Replace removes the marker but does not trim the
                        // rest.
                        var signatureInfo = remarks.FirstOrDefault(rm => rm.OrigData.Contains("LOG SIGNATURE - "))?.OrigData?.Split(new string[] { "LOG SIGNATURE - " }, StringSplitOptions.None)?[1]?.Trim();
                        var altSigInfo = remarks.FirstOrDefault(rm => rm.OrigData.Contains("LOG SIGNATURE NAME - "))?.OrigData?.Replace("LOG SIGNATURE NAME - ", "");

                        // The workbook is opened only when at least one of the two forms is
                        // present.
                        if (string.IsNullOrWhiteSpace(signatureInfo) && string.IsNullOrWhiteSpace(altSigInfo))
                        {
                            MissingDataWarnings.Add("Signature details are missing from PNR.");
                            _log.Information("Zalrevio - No signature information found in PNR");
                        }
                        else
                        {

                            // The workbook is also opened for the name and city form, because the
                            // office address still comes from the Office Address sheet.
                            using (var sourceFileStream = new FileStream(excelSpreadSheet, FileMode.Open, FileAccess.Read))
                            {
                                try
                                {


                                    var workbook = new XSSFWorkbook(sourceFileStream, false);


                                    var found = false;

                                    // Found in list
                                    if (!string.IsNullOrWhiteSpace(signatureInfo) && signatureInfo != "OTHER")
                                    {
                                        SignatureDetails.GDSRemarkDetails = signatureInfo;

                                        // Marks the signature as coming from the Signatures sheet;
                                        // the office lookup below checks this flag to keep that
                                        // sheet's phone and website.
                                        found = true;
                                        _log.Information("Zalrevio Signature - Direct match found in PNR - extracting from Excel spreadsheet");

                                        var dataSheet = workbook.GetSheet("Signatures");

                                        var foundsig = false;

                                        // Same scan as for the Port Agent sheet: the header row is
                                        // skipped, empty rows are ignored and the first match on
                                        // column 0 wins. Numeric or boolean keys are compared as
                                        // text through GetCellStringValue.
                                        for (var i = 1; i <= dataSheet.LastRowNum; i++)
                                        {
                                            var row = dataSheet.GetRow(i);

                                            if (row != null)
                                            {
                                                var id = GetCellStringValue(row.GetCell(0))?.ToUpper();
                                                if (id == signatureInfo.ToUpper())
                                                {
                                                    foundsig = true;
                                                    // Columns map as 1 name, 2 title, 3 office city, 4
                                                    // phone numbers and 5 website; the city then drives
                                                    // the office lookup.
                                                    SignatureDetails.Name = GetCellStringValue(row.GetCell(1));
                                                    SignatureDetails.Title = GetCellStringValue(row.GetCell(2));
                                                    SignatureDetails.OfficeCity = GetCellStringValue(row.GetCell(3));

                                                    SignatureDetails.PhoneNumbers = GetCellStringValue(row.GetCell(4));
                                                    SignatureDetails.WebsiteAddress = GetCellStringValue(row.GetCell(5));
                                                    break;
                                                }
                                            }
                                        }

                                        if (!foundsig)
                                        {
                                            MissingDataWarnings.Add("No matching Location-Name found in Excel spreadsheet for " + signatureInfo);
                                        }
                                    }
                                    // else will assume we have an "Other" entry
                                    // so it will likely be Name - City
                                    // then lets find city from the Office Address tab
                                    else
                                    {
                                        _log.Information("Zalrevio Signature - Name - Location found in PNR - extracting from Excel spreadsheet");

                                        SignatureDetails.GDSRemarkDetails = altSigInfo;

                                        // The spaced separator is preferred, so in AB CD-EF -
                                        // PORTCITY the name is AB CD-EF and the city is PORTCITY.
                                        // Without a spaced dash, the text before the first dash
                                        // becomes the name and the text after it, up to any next
                                        // dash, becomes the city.
                                        var sigSeparator = altSigInfo.Contains(" - ") ? " - " : "-";
                                        var parts = altSigInfo.Split(new string[] { sigSeparator }, StringSplitOptions.None);
                                        SignatureDetails.Name = parts?[0]?.Trim();
                                        SignatureDetails.OfficeCity = parts?[1]?.Trim();
                                    }

                                    // Runs for both forms whenever an office city is known; a
                                    // blank city skips the office lookup and adds no warning.
                                    if (!string.IsNullOrWhiteSpace(SignatureDetails.OfficeCity))
                                    {
                                        var officesheet = workbook.GetSheet("Office Address");
                                        var foundoffice = false;
                                        for (var i = 1; i <= officesheet.LastRowNum; i++)
                                        {
                                            var row = officesheet.GetRow(i);

                                            // Matched on column 0 against the office city, trimmed
                                            // and ignoring case.
                                            if (row != null && (row.GetCell(0)?.StringCellValue?.Trim())?.ToUpper() == SignatureDetails.OfficeCity?.ToUpper())
                                            {
                                                foundoffice = true;
                                                // Columns map as 1 company, 2 to 8 address lines
                                                // with blank cells skipped, 9 phone numbers and 10
                                                // website.
                                                SignatureDetails.CompanyName = GetCellStringValue(row.GetCell(1));
                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(2))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(2)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(3))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(3)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(4))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(4)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(5))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(5)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(6))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(6)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(7))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(7)));

                                                if (!string.IsNullOrWhiteSpace(GetCellStringValue(row.GetCell(8))))
                                                    SignatureDetails.OfficeAddress.AddressData.Add(GetCellStringValue(row.GetCell(8)));

                                                // For a keyed signature, the phone and website read
                                                // from the Signatures sheet are kept; only the name
                                                // and city form takes them from the office row.
                                                if (found)
                                                    break;

                                                SignatureDetails.PhoneNumbers = GetCellStringValue(row.GetCell(9));
                                                SignatureDetails.WebsiteAddress = GetCellStringValue(row.GetCell(10));
                                                break;
                                            }
                                        }
                                        if (!foundoffice)
                                        {
                                            MissingDataWarnings.Add("No matching office details found in Excel spreadsheet for " + SignatureDetails.OfficeCity + ".");
                                        }
                                    }
                                }
                                catch (Exception ex)
                                {
                                    _log.Error(ex, "An error occurred while reading the Excel file for Signature and Office details.");
                                    MissingDataWarnings.Add("An error occurred while reading the Excel file for Signature and Office details. Please check the logs for more information.");
                                }


                            }


                        }
                    }
                }
                else
                {
                    SignatureDetails.UseAsiaDefaultSignature = true;
                }


                #endregion

                #region Extract Seaman information

                // Each seaman field comes from the first qualifier L remark that contains its
                // marker; the values stay as text except the birth date.
                var seamanBookNum = remarks.FirstOrDefault(rm => rm.OrigData.Contains("SEAMANS BOOK NUMBER - "))?.OrigData.Split(new string[] { "SEAMANS BOOK NUMBER - " }, StringSplitOptions.None)?[1]?.Trim();

                var seamandob = remarks.FirstOrDefault(rm => rm.OrigData.Contains("DATE OF BIRTH - "))?.OrigData.Split(new string[] { "DATE OF BIRTH - " }, StringSplitOptions.None)?[1]?.Trim();

                var seamannationality = remarks.FirstOrDefault(rm => rm.OrigData.Contains("NATIONALITY - "))?.OrigData.Split(new string[] { "NATIONALITY - " }, StringSplitOptions.None)?[1]?.Trim();

                var seamanpassportnum = remarks.FirstOrDefault(rm => rm.OrigData.Contains("PASSPORT NUMBER - "))?.OrigData.Split(new string[] { "PASSPORT NUMBER - " }, StringSplitOptions.None)?[1]?.Trim();


                // A seaman object is built when at least one of the four values is present;
                // otherwise the property keeps its previous value.
                if (!string.IsNullOrWhiteSpace(seamanBookNum) ||
                    !string.IsNullOrWhiteSpace(seamandob) ||
                    !string.IsNullOrWhiteSpace(seamannationality) ||
                    !string.IsNullOrWhiteSpace(seamanpassportnum)
                    )
                {
                    _log.Information("Zalrevio Seaman details found in PNR");
                    this.SeamanDetails = new ZalrevioSeamanDetails()
                    {
                        BookNumber = seamanBookNum,
                        PaxDOB = DateTime.TryParse(seamandob, out var result) ? result : (DateTime?)null,
                        Nationality = seamannationality,
                        PassportNum = seamanpassportnum
                    };
                }
                #endregion
                #region Extract Vessel Name

                // Only OSI requests for vendor code YY whose text starts with SEAMAN are
                // considered. For SEAMAN MV EXAMPLE, the vessel name is MV EXAMPLE.
                var seamanOsi = _model.gds.OSIServiceRequestTransactions.GetOSIServiceRequests().FirstOrDefault(osi => osi.Vendor.Code == "YY" && osi.OrigData.StartsWith("SEAMAN "));

                VesselName = seamanOsi?.OrigData.Split(new string[] { "SEAMAN " }, StringSplitOptions.None)?[1]?.Trim();

                if (string.IsNullOrWhiteSpace(VesselName))
                {
                    MissingDataWarnings.Add("Vessel name is missing from PNR.");
                }

                #endregion
            }
            catch (Exception ex)
            {
                // When a section fails, the values set before the failure stay on the instance and
                // the later sections are not run.
                _log.Error(ex, "An error occurred while processing Zalrevio custom logic.");
                MissingDataWarnings.Add("Error Occurred - " + ExceptionParser.GetInnerException(ex));

            }
            finally
            {
                // Runs even after an error, so the template always receives the letter details
                // from the options. Dictionary.Add throws if the key already exists, and an
                // exception raised in this finally block leaves the method.
                DataDictionary.Add("ZalrevioLetterDetails", _model.ZalrevioLetterDetails);
            }



        }

        /// <summary>
        /// Converts a cell to text by its type. Strings are trimmed. Numbers use double.ToString
        /// with the current culture, so 5 becomes 5 and 1.5 may become 1,5. Booleans become True or
        /// False. A null cell, and any other cell type such as blank, formula or error, gives null.
        /// </summary>
        private string GetCellStringValue(ICell cell)
        {
            if (cell == null) return null;

            if (cell.CellType == CellType.String)
                return cell.StringCellValue?.Trim();

            if (cell.CellType == CellType.Numeric)
                return cell.NumericCellValue.ToString();

            if (cell.CellType == CellType.Boolean)
                return cell.BooleanCellValue.ToString();


            return null;
        }

        #endregion
    }

    #region Inherited Classes

    /// <summary>
    /// Contact fields shared by the signature and port agent objects.
    /// </summary>
    public abstract class ZalrevioContactClass
    {
        public string GDSRemarkDetails { get; set; }
        public string CompanyName { get; set; }

        /// <summary>
        /// Created together with the object, so the build can add address lines without first
        /// checking OfficeAddress for null.
        /// </summary>
        public Address OfficeAddress { get; set; } = new Address();

        public string PhoneNumbers { get; set; }
    }

    public class ZalrevioSignatureDetails : ZalrevioContactClass
    {
        public string Name { get; set; }

        public string Title { get; set; }

        public string OfficeCity { get; set; }

        public string WebsiteAddress { get; set; }

        /// <summary>
        /// When this is true, the build leaves the other signature fields unset.
        /// </summary>
        public bool UseAsiaDefaultSignature { get; set; }
    }

    public class ZalrevioPortAgentDetails : ZalrevioContactClass
    {
        /// <summary>
        /// Controls only which missing-field warnings the build raises.
        /// </summary>
        public bool PortAgentDetailsRequired { get; set; }

        public string EmailAddresses { get; set; }

        /// <summary>
        /// Filled from the location remark or from column 5 of the Port Agent sheet.
        /// </summary>
        public string CityandCountry { get; set; }


    }

    public class ZalrevioSeamanDetails
    {
        /// <summary>
        /// Null when the birth date remark is missing or cannot be parsed.
        /// </summary>
        public DateTime? PaxDOB { get; set; }

        public string PassportNum { get; set; }

        public string BookNumber { get; set; }

        public string Nationality { get; set; }


    }
    #endregion
}
