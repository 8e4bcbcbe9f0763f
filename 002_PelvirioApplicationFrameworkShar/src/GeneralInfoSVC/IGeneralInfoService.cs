namespace Pelvirio.ApplicationFramework.Shared.GeneralInfoSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="GeneralInfoSVC.IGeneralInfoService")]
    public interface IGeneralInfoService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IGeneralInfoService/GetAccountInfo", ReplyAction="http://tempuri.org/IGeneralInfoService/GetAccountInfoResponse")]
        Pelvirio.ApplicationFramework.Shared.GeneralInfoSVC.PelvirioAccountInfoResult GetAccountInfo(Pelvirio.ApplicationFramework.Shared.GeneralInfoSVC.PelvirioAccountInfoOptions options);
    }
}
