/*
 * Decides whether a visa is needed for one request. It looks up the agency's RENNETIA credentials
 * and rejects agencies that are unauthorised or have no account code. It answers without a service
 * call when nationality equals destination, and otherwise calls CIBTAPI.GetVisaCheck and maps its
 * Main into a VisaRequiredResponseModel. Any exception, including the ones it throws itself, is
 * returned as errorLog on a response that carries only the request details.
 */
using Pelvirio.ApplicationFramework.Shared.Helpers;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using BeltaTra;
using static JaldaNor.RENNETIAVisaRS;
using DalmeVia.Authorisation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;

namespace JaldaNor
{
    public class PelvirioVisa
    {
        /// <summary>
        /// Keeps setting RENNETIACreds.CurrentModelInUse and reading the credentials derived from
        /// it as one step, because both use a static field shared by all requests.
        /// </summary>
        private static readonly object _credentialsLock = new object();

        public VisaRequiredResponseModel IsVisaRequiredRENNETIA(VisaAPIModel VisaReqModel)
        {
            try
            {
                AuthorisationForRENNETIARespDto rennetiaCredentials;
                lock (_credentialsLock)
                {
                    RENNETIACreds.CurrentModelInUse = VisaReqModel;
                    rennetiaCredentials = RENNETIACreds.RENNETIACredentials;
                }

                // A null credentials object also throws here and reaches the catch, the same way
                // as the explicit throws.
                if (rennetiaCredentials.IsAuthorised == false)
                {
                    throw new Exception($"Your agency is not authorised to use this product.{Environment.NewLine}{rennetiaCredentials.Message}");
                }
                
                if (string.IsNullOrEmpty(rennetiaCredentials.RENNETIAAccCode))
                {
                    throw new Exception("Your RENNETIA details are not configured. Please contact Pelvirio Solutions");
                }

                // Replaces any account number the caller supplied, so RequestDetails shows the
                // configured code.
                VisaReqModel.AccountNo = rennetiaCredentials.RENNETIAAccCode;

                // The comparison is exact and case-sensitive, so "gb" against "GB" still goes to
                // the service.
                if (VisaReqModel.Nationality == VisaReqModel.Destination)
                {
                    return new VisaRequiredResponseModel()
                    {
                        RequestDetails = VisaReqModel,
                        result = "NOTFOUND",
                        visaRequired = false
                    };
                }

                Main mainResp = CIBTAPI.GetVisaCheck(VisaReqModel.Destination, VisaReqModel.Nationality, 
                    VisaReqModel.TravelReason, VisaReqModel.Residency, VisaReqModel.AccountNo, rennetiaCredentials.LocalCode);
                // visaRequired is true when Root exists and visarequired is anything other than
                // "false" in any letter case. A missing value also counts as true, so "False"
                // gives false but a null field gives true.
                VisaRequiredResponseModel returnResp = new VisaRequiredResponseModel()
                {
                    NativeResponse = mainResp.FullJsonResponse,
                    RequestDetails = VisaReqModel,
                    RENNETIAAgentWebURL = rennetiaCredentials.AgentWebURL,
                    RENNETIALandingURL = mainResp.Root?.landingurl,
                    result = mainResp.Result,
                    visaRequired = mainResp.Root != null && mainResp.Root?.visarequired?.ToUpper() != "FALSE",
                    visaElectronic = mainResp.Root?.isElectronic ?? false,
                    embassyDirect = mainResp.Root?.embassyDirect ?? false,
                    visaComment = mainResp.Root?.visaCheckComments
                };

                // When Result is null after a swallowed exception, RENNETIAErrors is also null and
                // Select throws, which the catch turns into an errorLog.
                if (mainResp.Result != "SUCCESS")
                {
                    returnResp.errorLog = string.Join(", ", mainResp.RENNETIAErrors.Select(e => e.reason));
                }

                return returnResp;
            }
            catch (Exception ex)
            {
                string exMessage = ExceptionParser.GetInnerException(ex);
                return new VisaRequiredResponseModel()
                {
                    errorLog = exMessage,
                    RequestDetails = VisaReqModel
                };
            }
        }


        /// <summary>
        /// Maps each code to its display name, with a new dictionary built on every call.
        /// </summary>
        public Dictionary<string, string> GetTravelReasons()
        {
            return new Dictionary<string, string>() { { "B", "Business" }, { "T", "Tourist" }, { "TR", "Transit" } };
        }
    }
}
