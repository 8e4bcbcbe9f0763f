/*
 * Shared helpers that render the email subject, the email body and the PDF file name from the
 * selected template definition and one data dictionary. Before rendering, they can add optional
 * header and footer values to that dictionary.
 */
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.Templating;
using LorviNix.Models;
using Serilog;
using System.Collections.Generic;

namespace LorviNix.Utilities
{
    internal class CommonFunctions
    {
        private static readonly ILogger _log = SerilogHelper.ZENMETRALogger.ForContext<CommonFunctions>();

        /// <summary>
        /// Uses Dictionary.Add, so the EmailHeader and EmailFooter keys must be absent. A second
        /// call on the same dictionary with either flag on throws ArgumentException.
        /// </summary>
        internal static void HandleHeaderAndFooter(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary) 
        {
            if (model.SelectedTemplateDefinition.DisplayOptions.EmailHeaderVisible) 
            {
                _log.Information("Email Common - Add Header");
                dataDictionary.Add("EmailHeader", model.EmailHeader);
            }

            if (model.SelectedTemplateDefinition.DisplayOptions.EmailFooterVisible) 
            {
                _log.Information("Email Common - Add Footer");
                dataDictionary.Add("EmailFooter", model.EmailFooter);
            }
        }

        internal static string GenerateEmailTemplate(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Email Common - Generate Template");
            return TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailTemplate);
        }

        internal static string GenerateEmailSubject(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            _log.Information("Email Common - Generate Subject");
            // Strips every CR, LF and tab after rendering so the subject is a single line; for
            // example "Trip\r\n\tLondon" becomes "TripLondon".
            return TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailSubjectTemplate).Replace("\r", "").Replace("\n", "").Replace("\t", "");
        }

        internal static string GetPDFName(ItineraryGenerateOptions model, Dictionary<string, object> dataDictionary)
        {
            // Only LF and tab are stripped here, not CR. The extension check is case-sensitive:
            // "Itinerary" becomes "Itinerary.pdf", while "Itinerary.PDF" becomes
            // "Itinerary.PDF.pdf".
            var retVal = TemplateGenerator.Generate(dataDictionary, model.SelectedTemplateDefinition.EmailAttachmentFileNameTemplate).Replace("\n", "").Replace("\t", "");
            if (!retVal.EndsWith(".pdf"))
            {
                retVal += ".pdf";
            }
            return retVal;
        }


    }
}
