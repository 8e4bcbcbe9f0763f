namespace Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="EncodeDecodeSVC.IEncodeDecodeService")]
    public interface IEncodeDecodeService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarrierInfo", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarrierInfoResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierInfoResult GetCarrierInfo(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierInfoOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarrierDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarrierDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeResult GetCarrierDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarrierEncode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarrierEncodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierEncodeResult GetCarrierEncode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierEncodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarrierHost", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarrierHostResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierHostResult GetCarrierHost(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierHostOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarrierCodeFromTicketingCode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarrierCodeFromTicketingCodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeResult GetCarrierCodeFromTicketingCode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetTicketingCodeFromCarrierCode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetTicketingCodeFromCarrierCodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeResult GetTicketingCodeFromCarrierCode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinName", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinNameResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNameResult GetFlightClassAndCabinName(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNameOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinNameExtended", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinNameExtendedResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNameResult GetFlightClassAndCabinNameExtended(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNameExtendedOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetFlightClassName", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetFlightClassNameResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassNameResult GetFlightClassName(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassNameOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinNamesForVendor", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetFlightClassAndCabinNamesForVendorResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNamesForVendorResult GetFlightClassAndCabinNamesForVendor(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightClassAndCabinNamesForVendorOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetEquipmentDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetEquipmentDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetEquipmentDecodeResult GetEquipmentDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetEquipmentDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetFlightServiceDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetFlightServiceDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightServiceResult GetFlightServiceDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetFlightServiceOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetIATAInfoFromIATACode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetIATAInfoFromIATACodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATAInfoFromIATACodeResult GetIATAInfoFromIATACode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATAInfoFromIATACodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetIATANameFromIATACode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetIATANameFromIATACodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATANameFromIATACodeResult GetIATANameFromIATACode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATANameFromIATACodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetIATACodeFromIATAName", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetIATACodeFromIATANameResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATACodeFromIATANameResult GetIATACodeFromIATAName(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetIATACodeFromIATANameOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCityNameFromIATACode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCityNameFromIATACodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityNameFromIATACodeResult GetCityNameFromIATACode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityNameFromIATACodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCountryCodeFromIATACode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCountryCodeFromIATACodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryCodeFromIATACodeResult GetCountryCodeFromIATACode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryCodeFromIATACodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCountryNameFromIATACodeOrTwoLetterCode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCountryNameFromIATACodeOrTwoLetterCodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryNameResult GetCountryNameFromIATACodeOrTwoLetterCode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryNameOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCityFromTravelPortDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCityFromTravelPortDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityFromTravelPortDecodeResult GetCityFromTravelPortDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityFromTravelPortDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCityPortDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCityPortDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityPortDecodeResult GetCityPortDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCityPortDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetTravelPortDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetTravelPortDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetTravelPortDecodeResult GetTravelPortDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetTravelPortDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetHotelChainDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetHotelChainDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetHotelChainDecodeResult GetHotelChainDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetHotelChainDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetHotelCodeName", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetHotelCodeNameResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetHotelCodeNameResult GetHotelCodeName(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetHotelCodeNameOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarVendorDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarVendorDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarVendorDecodeResult GetCarVendorDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarVendorDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCarTypeDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCarTypeDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarTypeDecodeResult GetCarTypeDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarTypeDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetRailVendorDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetRailVendorDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRailVendorDecodeResult GetRailVendorDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRailVendorDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetRailVendorInfo", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetRailVendorInfoResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRailVendorInfoResult GetRailVendorInfo(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRailVendorInfoOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetAmtrakStationInfoFromCode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetAmtrakStationInfoFromCodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetAmtrakInfoFromCodeResult GetAmtrakStationInfoFromCode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetAmtrakInfoFromCodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetCountryInformation", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetCountryInformationResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryInformationResult GetCountryInformation(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCountryInformationOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetDecimalPlacesFromCurrency", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetDecimalPlacesFromCurrencyResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetDecimalPlacesFromCurrencyCodeResult GetDecimalPlacesFromCurrency(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetDecimalPlacesFromCurrencyCodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetPassengerTitles", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetPassengerTitlesResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetPassengerTitlesResult GetPassengerTitles();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetStatusCodeDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetStatusCodeDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetStatusCodeDecodeResult GetStatusCodeDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetStatusCodeDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetMealCodeDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetMealCodeDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetMealCodeResult GetMealCodeDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetMealCodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetSeatAttributeDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetSeatAttributeDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSeatAttributeDecodeResult GetSeatAttributeDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSeatAttributeDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetSSRDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetSSRDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSSRDecodeResult GetSSRDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSSRDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetAllSSRCodes", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetAllSSRCodesResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSSRDecodeResult[] GetAllSSRCodes(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetSSRDecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetRateGuarantee", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetRateGuaranteeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRateGuaranteeResult GetRateGuarantee(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetRateGuaranteeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetOTACodeDecode", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetOTACodeDecodeResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetOTADecodeResult GetOTACodeDecode(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetOTADecodeOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetListOfCurrencyCodes", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetListOfCurrencyCodesResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetListOfCurrencyCodesResult GetListOfCurrencyCodes(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetListOfCurrencyCodesOptions options);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IEncodeDecodeService/GetAllCarriersInAlliance", ReplyAction="http://tempuri.org/IEncodeDecodeService/GetAllCarriersInAllianceResponse")]
        Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierInfoResult[] GetAllCarriersInAlliance(Pelvirio.ApplicationFramework.Shared.EncodeDecodeSVC.GetCarrierInfoOptions options);
    }
}
