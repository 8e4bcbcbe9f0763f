/*
 * Turns the account details returned by the product authorisation lookup into the framework's own
 * account model. GetAccountInfo passes the PCC and host GDS straight to the lookup. It then copies
 * each returned field one-for-one into a new object, with no conversion, defaulting or validation
 * along the way.
 */
using Pelvirio.ApplicationFramework.Models.General;
using Pelvirio.ApplicationFramework.Shared.WebApiServices;
namespace Pelvirio.ApplicationFramework.Common.General
{
    public class GeneralFunctions
    {
        public PelvirioAccountInfo GetAccountInfo(string PCC, string hostGDS)
        {
            // The lookup must return a non-null response, because every field below is read from
            // it directly.
            DalmeVia.Authorisation.AccountInfoRespDto authoriserProductsRespDto = ProductAuthorisation.GetAccountInfo(PCC, hostGDS);
            return new PelvirioAccountInfo()
            {
                GDSID = authoriserProductsRespDto.GDSID,
                HostGDS = authoriserProductsRespDto.HostGDS,
                PelvirioAccountNum = authoriserProductsRespDto.PelvirioAccountNum,
                PelvirioOfficeID = authoriserProductsRespDto.PelvirioOfficeID,
                PelvirioOfficeName = authoriserProductsRespDto.PelvirioOfficeName,
                Name = authoriserProductsRespDto.Name,
                Address1 = authoriserProductsRespDto.Address1,
                Address2 = authoriserProductsRespDto.Address2,
                City = authoriserProductsRespDto.City,
                County = authoriserProductsRespDto.County,
                PostCode = authoriserProductsRespDto.PostCode,
                MainPhone = authoriserProductsRespDto.MainPhone,
                MainFax = authoriserProductsRespDto.MainFax,
                MainEmail = authoriserProductsRespDto.MainEmail,
                OOHPhone = authoriserProductsRespDto.OOHPhone,
                OOHEmail = authoriserProductsRespDto.OOHEmail,
            };
        }
    }
}
