namespace Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProductAuthorizationSVC.IProductAuthorizationService")]
    public interface IProductAuthorizationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/IsPCCAuthorized", ReplyAction="http://tempuri.org/IProductAuthorizationService/IsPCCAuthorizedResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.IsPCCAuthorizedResult IsPCCAuthorized(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.IsPCCAuthorizedOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetEANCredentials", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetEANCredentialsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.EGIAuthorisationResult GetEANCredentials(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.EGIAuthorisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetENettCredentials", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetENettCredentialsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.eNettAuthorisationResult GetENettCredentials(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.eNettAuthorisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetManticPointCredentials", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetManticPointCredentialsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.ManticPointAuthorisationResult GetManticPointCredentials(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.ManticPointAuthorisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetRENNETIACredentials", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetRENNETIACredentialsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.RENNETIAAuthorisationResult GetRENNETIACredentials(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.RENNETIAAuthorisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/IncrementProductCounter", ReplyAction="http://tempuri.org/IProductAuthorizationService/IncrementProductCounterResponse")]
        void IncrementProductCounter(int officeId, int productId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetAuthorisedProducts", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetAuthorisedProductsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.ToolbarProductResult[] GetAuthorisedProducts(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.ToolbarProductOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetAllPossibleGDSIDLinkedToAccount", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetAllPossibleGDSIDLinkedToAccountResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.PossibleGDSIDResult[] GetAllPossibleGDSIDLinkedToAccount(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.PossibleGDSIDOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetAccountInfo", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetAccountInfoResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.PelvirioAccountInfoResult GetAccountInfo(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.PelvirioAccountInfoOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductAuthorizationService/GetToolbarMarqueeText", ReplyAction="http://tempuri.org/IProductAuthorizationService/GetToolbarMarqueeTextResponse")]
        string GetToolbarMarqueeText(Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC.ToolbarProductOptions options);
    }
}
