namespace Pelvirio.ApplicationFramework.Shared.ProductAuthorizationSVC {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="EGIAuthorisationResult", Namespace="http://schemas.datacontract.org/2004/07/PelvirioSOA.Core")]
    public partial class EGIAuthorisationResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressCityField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressCountryCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressLine1Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressLine2Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressLine3Field;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressPostcodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AddressStateField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AffiliateCollectIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string AgentNameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool ConstantPackagesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrencyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DefaultContactNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string DefaultEmailAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANApiKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANApiKeyNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANCIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANCIDNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANCollectApiKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANCollectCIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANCollectSecretKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgApiKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgApiKeyNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgCIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgCIDNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgSecretKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANPkgSecretKeyNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANSecretKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string EANSecretKeyNonEACField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private decimal GPSharePercentageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool GeoIDSearchPermittedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsAuthorizedField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LocaleCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool LoggingOnField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LoggingTypeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string MessageField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private int PelvirioAcctNumField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTPFromAddressField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTPPasswordField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTPPortField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTPServerField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool SMTPUseSSLField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SMTPUsernameField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SortOrderField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string SupportPhoneNumberField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string TripAdvisorDomainField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressCity {
            get {
                return this.AddressCityField;
            }
            set {
                if ((object.ReferenceEquals(this.AddressCityField, value) != true)) {
                    this.AddressCityField = value;
                    this.RaisePropertyChanged("AddressCity");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressCountryCode {
            get {
                return this.AddressCountryCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.AddressCountryCodeField, value) != true)) {
                    this.AddressCountryCodeField = value;
                    this.RaisePropertyChanged("AddressCountryCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressLine1 {
            get {
                return this.AddressLine1Field;
            }
            set {
                if ((object.ReferenceEquals(this.AddressLine1Field, value) != true)) {
                    this.AddressLine1Field = value;
                    this.RaisePropertyChanged("AddressLine1");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressLine2 {
            get {
                return this.AddressLine2Field;
            }
            set {
                if ((object.ReferenceEquals(this.AddressLine2Field, value) != true)) {
                    this.AddressLine2Field = value;
                    this.RaisePropertyChanged("AddressLine2");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressLine3 {
            get {
                return this.AddressLine3Field;
            }
            set {
                if ((object.ReferenceEquals(this.AddressLine3Field, value) != true)) {
                    this.AddressLine3Field = value;
                    this.RaisePropertyChanged("AddressLine3");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressPostcode {
            get {
                return this.AddressPostcodeField;
            }
            set {
                if ((object.ReferenceEquals(this.AddressPostcodeField, value) != true)) {
                    this.AddressPostcodeField = value;
                    this.RaisePropertyChanged("AddressPostcode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AddressState {
            get {
                return this.AddressStateField;
            }
            set {
                if ((object.ReferenceEquals(this.AddressStateField, value) != true)) {
                    this.AddressStateField = value;
                    this.RaisePropertyChanged("AddressState");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AffiliateCollectID {
            get {
                return this.AffiliateCollectIDField;
            }
            set {
                if ((object.ReferenceEquals(this.AffiliateCollectIDField, value) != true)) {
                    this.AffiliateCollectIDField = value;
                    this.RaisePropertyChanged("AffiliateCollectID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string AgentName {
            get {
                return this.AgentNameField;
            }
            set {
                if ((object.ReferenceEquals(this.AgentNameField, value) != true)) {
                    this.AgentNameField = value;
                    this.RaisePropertyChanged("AgentName");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool ConstantPackages {
            get {
                return this.ConstantPackagesField;
            }
            set {
                if ((this.ConstantPackagesField.Equals(value) != true)) {
                    this.ConstantPackagesField = value;
                    this.RaisePropertyChanged("ConstantPackages");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Currency {
            get {
                return this.CurrencyField;
            }
            set {
                if ((object.ReferenceEquals(this.CurrencyField, value) != true)) {
                    this.CurrencyField = value;
                    this.RaisePropertyChanged("Currency");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultContactNumber {
            get {
                return this.DefaultContactNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.DefaultContactNumberField, value) != true)) {
                    this.DefaultContactNumberField = value;
                    this.RaisePropertyChanged("DefaultContactNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string DefaultEmailAddress {
            get {
                return this.DefaultEmailAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.DefaultEmailAddressField, value) != true)) {
                    this.DefaultEmailAddressField = value;
                    this.RaisePropertyChanged("DefaultEmailAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANApiKey {
            get {
                return this.EANApiKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANApiKeyField, value) != true)) {
                    this.EANApiKeyField = value;
                    this.RaisePropertyChanged("EANApiKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANApiKeyNonEAC {
            get {
                return this.EANApiKeyNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANApiKeyNonEACField, value) != true)) {
                    this.EANApiKeyNonEACField = value;
                    this.RaisePropertyChanged("EANApiKeyNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANCID {
            get {
                return this.EANCIDField;
            }
            set {
                if ((object.ReferenceEquals(this.EANCIDField, value) != true)) {
                    this.EANCIDField = value;
                    this.RaisePropertyChanged("EANCID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANCIDNonEAC {
            get {
                return this.EANCIDNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANCIDNonEACField, value) != true)) {
                    this.EANCIDNonEACField = value;
                    this.RaisePropertyChanged("EANCIDNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANCollectApiKey {
            get {
                return this.EANCollectApiKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANCollectApiKeyField, value) != true)) {
                    this.EANCollectApiKeyField = value;
                    this.RaisePropertyChanged("EANCollectApiKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANCollectCID {
            get {
                return this.EANCollectCIDField;
            }
            set {
                if ((object.ReferenceEquals(this.EANCollectCIDField, value) != true)) {
                    this.EANCollectCIDField = value;
                    this.RaisePropertyChanged("EANCollectCID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANCollectSecretKey {
            get {
                return this.EANCollectSecretKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANCollectSecretKeyField, value) != true)) {
                    this.EANCollectSecretKeyField = value;
                    this.RaisePropertyChanged("EANCollectSecretKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgApiKey {
            get {
                return this.EANPkgApiKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgApiKeyField, value) != true)) {
                    this.EANPkgApiKeyField = value;
                    this.RaisePropertyChanged("EANPkgApiKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgApiKeyNonEAC {
            get {
                return this.EANPkgApiKeyNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgApiKeyNonEACField, value) != true)) {
                    this.EANPkgApiKeyNonEACField = value;
                    this.RaisePropertyChanged("EANPkgApiKeyNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgCID {
            get {
                return this.EANPkgCIDField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgCIDField, value) != true)) {
                    this.EANPkgCIDField = value;
                    this.RaisePropertyChanged("EANPkgCID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgCIDNonEAC {
            get {
                return this.EANPkgCIDNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgCIDNonEACField, value) != true)) {
                    this.EANPkgCIDNonEACField = value;
                    this.RaisePropertyChanged("EANPkgCIDNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgSecretKey {
            get {
                return this.EANPkgSecretKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgSecretKeyField, value) != true)) {
                    this.EANPkgSecretKeyField = value;
                    this.RaisePropertyChanged("EANPkgSecretKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANPkgSecretKeyNonEAC {
            get {
                return this.EANPkgSecretKeyNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANPkgSecretKeyNonEACField, value) != true)) {
                    this.EANPkgSecretKeyNonEACField = value;
                    this.RaisePropertyChanged("EANPkgSecretKeyNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANSecretKey {
            get {
                return this.EANSecretKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.EANSecretKeyField, value) != true)) {
                    this.EANSecretKeyField = value;
                    this.RaisePropertyChanged("EANSecretKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string EANSecretKeyNonEAC {
            get {
                return this.EANSecretKeyNonEACField;
            }
            set {
                if ((object.ReferenceEquals(this.EANSecretKeyNonEACField, value) != true)) {
                    this.EANSecretKeyNonEACField = value;
                    this.RaisePropertyChanged("EANSecretKeyNonEAC");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public decimal GPSharePercentage {
            get {
                return this.GPSharePercentageField;
            }
            set {
                if ((this.GPSharePercentageField.Equals(value) != true)) {
                    this.GPSharePercentageField = value;
                    this.RaisePropertyChanged("GPSharePercentage");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool GeoIDSearchPermitted {
            get {
                return this.GeoIDSearchPermittedField;
            }
            set {
                if ((this.GeoIDSearchPermittedField.Equals(value) != true)) {
                    this.GeoIDSearchPermittedField = value;
                    this.RaisePropertyChanged("GeoIDSearchPermitted");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsAuthorized {
            get {
                return this.IsAuthorizedField;
            }
            set {
                if ((this.IsAuthorizedField.Equals(value) != true)) {
                    this.IsAuthorizedField = value;
                    this.RaisePropertyChanged("IsAuthorized");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LocaleCode {
            get {
                return this.LocaleCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.LocaleCodeField, value) != true)) {
                    this.LocaleCodeField = value;
                    this.RaisePropertyChanged("LocaleCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool LoggingOn {
            get {
                return this.LoggingOnField;
            }
            set {
                if ((this.LoggingOnField.Equals(value) != true)) {
                    this.LoggingOnField = value;
                    this.RaisePropertyChanged("LoggingOn");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string LoggingType {
            get {
                return this.LoggingTypeField;
            }
            set {
                if ((object.ReferenceEquals(this.LoggingTypeField, value) != true)) {
                    this.LoggingTypeField = value;
                    this.RaisePropertyChanged("LoggingType");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Message {
            get {
                return this.MessageField;
            }
            set {
                if ((object.ReferenceEquals(this.MessageField, value) != true)) {
                    this.MessageField = value;
                    this.RaisePropertyChanged("Message");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public int PelvirioAcctNum {
            get {
                return this.PelvirioAcctNumField;
            }
            set {
                if ((this.PelvirioAcctNumField.Equals(value) != true)) {
                    this.PelvirioAcctNumField = value;
                    this.RaisePropertyChanged("PelvirioAcctNum");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTPFromAddress {
            get {
                return this.SMTPFromAddressField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTPFromAddressField, value) != true)) {
                    this.SMTPFromAddressField = value;
                    this.RaisePropertyChanged("SMTPFromAddress");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTPPassword {
            get {
                return this.SMTPPasswordField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTPPasswordField, value) != true)) {
                    this.SMTPPasswordField = value;
                    this.RaisePropertyChanged("SMTPPassword");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTPPort {
            get {
                return this.SMTPPortField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTPPortField, value) != true)) {
                    this.SMTPPortField = value;
                    this.RaisePropertyChanged("SMTPPort");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTPServer {
            get {
                return this.SMTPServerField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTPServerField, value) != true)) {
                    this.SMTPServerField = value;
                    this.RaisePropertyChanged("SMTPServer");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool SMTPUseSSL {
            get {
                return this.SMTPUseSSLField;
            }
            set {
                if ((this.SMTPUseSSLField.Equals(value) != true)) {
                    this.SMTPUseSSLField = value;
                    this.RaisePropertyChanged("SMTPUseSSL");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SMTPUsername {
            get {
                return this.SMTPUsernameField;
            }
            set {
                if ((object.ReferenceEquals(this.SMTPUsernameField, value) != true)) {
                    this.SMTPUsernameField = value;
                    this.RaisePropertyChanged("SMTPUsername");
                }
            }
        }

        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SortOrder {
            get {
                return this.SortOrderField;
            }
            set {
                if ((object.ReferenceEquals(this.SortOrderField, value) != true)) {
                    this.SortOrderField = value;
                    this.RaisePropertyChanged("SortOrder");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string SupportPhoneNumber {
            get {
                return this.SupportPhoneNumberField;
            }
            set {
                if ((object.ReferenceEquals(this.SupportPhoneNumberField, value) != true)) {
                    this.SupportPhoneNumberField = value;
                    this.RaisePropertyChanged("SupportPhoneNumber");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string TripAdvisorDomain {
            get {
                return this.TripAdvisorDomainField;
            }
            set {
                if ((object.ReferenceEquals(this.TripAdvisorDomainField, value) != true)) {
                    this.TripAdvisorDomainField = value;
                    this.RaisePropertyChanged("TripAdvisorDomain");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="eNettAuthorisationOptions", Namespace="http://schemas.datacontract.org/2004/07/PelvirioSOA.Core")]
    public partial class eNettAuthorisationOptions : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GDSIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HostGDSField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GDSID {
            get {
                return this.GDSIDField;
            }
            set {
                if ((object.ReferenceEquals(this.GDSIDField, value) != true)) {
                    this.GDSIDField = value;
                    this.RaisePropertyChanged("GDSID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostGDS {
            get {
                return this.HostGDSField;
            }
            set {
                if ((object.ReferenceEquals(this.HostGDSField, value) != true)) {
                    this.HostGDSField = value;
                    this.RaisePropertyChanged("HostGDS");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="eNettAuthorisationResult", Namespace="http://schemas.datacontract.org/2004/07/PelvirioSOA.Core")]
    public partial class eNettAuthorisationResult : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ClientAccessKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CountryCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string CurrencyCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ECNField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IntegratorCodeField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string IntegratorKeyField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private bool IsENettUserField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ClientAccessKey {
            get {
                return this.ClientAccessKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.ClientAccessKeyField, value) != true)) {
                    this.ClientAccessKeyField = value;
                    this.RaisePropertyChanged("ClientAccessKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CountryCode {
            get {
                return this.CountryCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CountryCodeField, value) != true)) {
                    this.CountryCodeField = value;
                    this.RaisePropertyChanged("CountryCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string CurrencyCode {
            get {
                return this.CurrencyCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.CurrencyCodeField, value) != true)) {
                    this.CurrencyCodeField = value;
                    this.RaisePropertyChanged("CurrencyCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ECN {
            get {
                return this.ECNField;
            }
            set {
                if ((object.ReferenceEquals(this.ECNField, value) != true)) {
                    this.ECNField = value;
                    this.RaisePropertyChanged("ECN");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IntegratorCode {
            get {
                return this.IntegratorCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.IntegratorCodeField, value) != true)) {
                    this.IntegratorCodeField = value;
                    this.RaisePropertyChanged("IntegratorCode");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string IntegratorKey {
            get {
                return this.IntegratorKeyField;
            }
            set {
                if ((object.ReferenceEquals(this.IntegratorKeyField, value) != true)) {
                    this.IntegratorKeyField = value;
                    this.RaisePropertyChanged("IntegratorKey");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsENettUser {
            get {
                return this.IsENettUserField;
            }
            set {
                if ((this.IsENettUserField.Equals(value) != true)) {
                    this.IsENettUserField = value;
                    this.RaisePropertyChanged("IsENettUser");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.SerializableAttribute()]
    [System.Runtime.Serialization.DataContractAttribute(Name="ManticPointAuthorisationOptions", Namespace="http://schemas.datacontract.org/2004/07/PelvirioSOA.Core")]
    public partial class ManticPointAuthorisationOptions : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string GDSIDField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string HostGDSField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ProductCodeField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string GDSID {
            get {
                return this.GDSIDField;
            }
            set {
                if ((object.ReferenceEquals(this.GDSIDField, value) != true)) {
                    this.GDSIDField = value;
                    this.RaisePropertyChanged("GDSID");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string HostGDS {
            get {
                return this.HostGDSField;
            }
            set {
                if ((object.ReferenceEquals(this.HostGDSField, value) != true)) {
                    this.HostGDSField = value;
                    this.RaisePropertyChanged("HostGDS");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ProductCode {
            get {
                return this.ProductCodeField;
            }
            set {
                if ((object.ReferenceEquals(this.ProductCodeField, value) != true)) {
                    this.ProductCodeField = value;
                    this.RaisePropertyChanged("ProductCode");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
