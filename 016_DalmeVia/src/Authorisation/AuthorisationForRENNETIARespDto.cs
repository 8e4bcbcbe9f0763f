/*
 * Adds six string fields to the base authorisation response. They are plain data, and nothing here
 * checks the URL values.
 */
using System;

namespace DalmeVia.Authorisation
{
    public class AuthorisationForRENNETIARespDto : AuthorisationRespDto
    {
        public string RENNETIAAccCode { get; set; }
        public string VisaCheckURL { get; set; }
        public string VisaRequestURL { get; set; }
        public string AgentWebURL { get; set; }
        public string LocalCode { get; set; }
        public string AppDomain { get; set; }
    }
}
