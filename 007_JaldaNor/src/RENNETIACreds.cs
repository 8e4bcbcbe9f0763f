/*
 * Caches agency credentials for each GDS and GDSID pair and loads them through
 * ProductAuthorisation on first use. The pair is read from the static CurrentModelInUse, so
 * callers must set that field before reading RENNETIACredentials.
 */
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
using BeltaTra;
using DalmeVia.Authorisation;
using System.Collections.Concurrent;

namespace JaldaNor
{
    public class RENNETIACreds
    {
        /// <summary>
        /// Read by RENNETIACredentials; set and read together under PelvirioVisa's lock so one
        /// request's model is not swapped mid-lookup.
        /// </summary>
        public static VisaAPIModel CurrentModelInUse;
        /// <summary>
        /// Entries are never removed, so a cached result stays for the life of the process.
        /// </summary>
        private static readonly ConcurrentDictionary<string, AuthorisationForRENNETIARespDto> _vsCredentials = new ConcurrentDictionary<string, AuthorisationForRENNETIARespDto>();
        public static AuthorisationForRENNETIARespDto RENNETIACredentials
        {
            get
            {
                VisaAPIModel model = CurrentModelInUse;
                // For example, GDS "1A" with GDSID "ABC" gives the key "1A|ABC".
                string key = $"{model.GDS}|{model.GDSID}";
                AuthorisationForRENNETIARespDto credentials;
                // A null lookup result is not stored, so an agency that fails the lookup is asked
                // for again on its next request.
                if (!_vsCredentials.TryGetValue(key, out credentials) || credentials == null)
                {
                    credentials = ProductAuthorisation.IsPCCAuthorisedForVisaEase("pelviriovisaintegrator", model.GDSID, model.GDS);
                    if (credentials != null)
                    {
                        _vsCredentials[key] = credentials;
                    }
                }

                return credentials;
            }
        }
    }


}
