namespace Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProductCustomisationSVC.IProductCustomisationService")]
    public interface IProductCustomisationService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductCustomisationService/GetCustomisation", ReplyAction="http://tempuri.org/IProductCustomisationService/GetCustomisationResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationResult GetCustomisation(Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductCustomisationService/GetCustomisationSpecificType", ReplyAction="http://tempuri.org/IProductCustomisationService/GetCustomisationSpecificTypeResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationResult GetCustomisationSpecificType(Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductCustomisationService/GetBooControllerMethods", ReplyAction="http://tempuri.org/IProductCustomisationService/GetBooControllerMethodsResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetBooControllerMethodsResult GetBooControllerMethods(Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetBooControllerMethodsOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductCustomisationService/GetCustomisationViewWithViewModel", ReplyAction="http://tempuri.org/IProductCustomisationService/GetCustomisationViewWithViewModelResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationViewAndViewModelResult GetCustomisationViewWithViewModel(Pelvirio.ApplicationFramework.Shared.ProductCustomisationSVC.GetCustomisationViewAndViewModelOptions options);
    }
}
