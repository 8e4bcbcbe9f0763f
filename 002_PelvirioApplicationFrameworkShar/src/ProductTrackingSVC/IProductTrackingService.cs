namespace Pelvirio.ApplicationFramework.Shared.ProductTrackingSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ProductTrackingSVC.IProductTrackingService")]
    public interface IProductTrackingService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductTrackingService/TrackProduct", ReplyAction="http://tempuri.org/IProductTrackingService/TrackProductResponse")]
        Pelvirio.ApplicationFramework.Shared.ProductTrackingSVC.TrackProductResult TrackProduct(Pelvirio.ApplicationFramework.Shared.ProductTrackingSVC.TrackProductOptions options);
    }
}
