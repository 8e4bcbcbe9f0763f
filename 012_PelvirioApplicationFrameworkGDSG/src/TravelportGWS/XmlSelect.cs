// The XML Select web service client (the ASMX proxy generated from the service description, as the
// delegates in TravelportGWS.cs are).
namespace Pelvirio.ApplicationFramework.GDS.Galileo.TravelportGWS {
    using System.Diagnostics;
    using System.Web.Services;
    using System.ComponentModel;
    using System.Web.Services.Protocols;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="XmlSelectSoap", Namespace="http://webservices.galileo.com")]
    public partial class XmlSelect : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        private System.Threading.SendOrPostCallback BeginSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback EndSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitXmlOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitXmlOnSessionOperationCompleted;
        
        private System.Threading.SendOrPostCallback SubmitTerminalTransactionOperationCompleted;
        
        /// <remarks/>
        public XmlSelect() {
            this.Url = "https://webservices.galileo.com/XmlSelect";
        }
        
        /// <remarks/>
        public event BeginSessionCompletedEventHandler BeginSessionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.galileo.com/BeginSession", RequestNamespace="http://webservices.galileo.com", ResponseNamespace="http://webservices.galileo.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string BeginSession(string Profile) {
            object[] results = this.Invoke("BeginSession", new object[] {
                        Profile});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void BeginSessionAsync(string Profile) {
            this.BeginSessionAsync(Profile, null);
        }
        
        /// <remarks/>
        public void BeginSessionAsync(string Profile, object userState) {
            if ((this.BeginSessionOperationCompleted == null)) {
                this.BeginSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnBeginSessionOperationCompleted);
            }
            this.InvokeAsync("BeginSession", new object[] {
                        Profile}, this.BeginSessionOperationCompleted, userState);
        }
        
        private void OnBeginSessionOperationCompleted(object arg) {
            if ((this.BeginSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.BeginSessionCompleted(this, new BeginSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public event EndSessionCompletedEventHandler EndSessionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.galileo.com/EndSession", RequestNamespace="http://webservices.galileo.com", ResponseNamespace="http://webservices.galileo.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void EndSession(string Token) {
            this.Invoke("EndSession", new object[] {
                        Token});
        }
        
        /// <remarks/>
        public void EndSessionAsync(string Token) {
            this.EndSessionAsync(Token, null);
        }
        
        /// <remarks/>
        public void EndSessionAsync(string Token, object userState) {
            if ((this.EndSessionOperationCompleted == null)) {
                this.EndSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnEndSessionOperationCompleted);
            }
            this.InvokeAsync("EndSession", new object[] {
                        Token}, this.EndSessionOperationCompleted, userState);
        }
        
        private void OnEndSessionOperationCompleted(object arg) {
            if ((this.EndSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.EndSessionCompleted(this, new System.ComponentModel.AsyncCompletedEventArgs(invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public event SubmitXmlCompletedEventHandler SubmitXmlCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.galileo.com/SubmitXml", RequestNamespace="http://webservices.galileo.com", ResponseNamespace="http://webservices.galileo.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement SubmitXml(string Profile, System.Xml.XmlElement Request, System.Xml.XmlElement Filter) {
            object[] results = this.Invoke("SubmitXml", new object[] {
                        Profile,
                        Request,
                        Filter});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <remarks/>
        public void SubmitXmlAsync(string Profile, System.Xml.XmlElement Request, System.Xml.XmlElement Filter) {
            this.SubmitXmlAsync(Profile, Request, Filter, null);
        }
        
        /// <remarks/>
        public void SubmitXmlAsync(string Profile, System.Xml.XmlElement Request, System.Xml.XmlElement Filter, object userState) {
            if ((this.SubmitXmlOperationCompleted == null)) {
                this.SubmitXmlOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitXmlOperationCompleted);
            }
            this.InvokeAsync("SubmitXml", new object[] {
                        Profile,
                        Request,
                        Filter}, this.SubmitXmlOperationCompleted, userState);
        }
        
        private void OnSubmitXmlOperationCompleted(object arg) {
            if ((this.SubmitXmlCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitXmlCompleted(this, new SubmitXmlCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public event SubmitXmlOnSessionCompletedEventHandler SubmitXmlOnSessionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.galileo.com/SubmitXmlOnSession", RequestNamespace="http://webservices.galileo.com", ResponseNamespace="http://webservices.galileo.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public System.Xml.XmlElement SubmitXmlOnSession(string Token, System.Xml.XmlElement Request, System.Xml.XmlElement Filter) {
            object[] results = this.Invoke("SubmitXmlOnSession", new object[] {
                        Token,
                        Request,
                        Filter});
            return ((System.Xml.XmlElement)(results[0]));
        }
        
        /// <remarks/>
        public void SubmitXmlOnSessionAsync(string Token, System.Xml.XmlElement Request, System.Xml.XmlElement Filter) {
            this.SubmitXmlOnSessionAsync(Token, Request, Filter, null);
        }
        
        /// <remarks/>
        public void SubmitXmlOnSessionAsync(string Token, System.Xml.XmlElement Request, System.Xml.XmlElement Filter, object userState) {
            if ((this.SubmitXmlOnSessionOperationCompleted == null)) {
                this.SubmitXmlOnSessionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitXmlOnSessionOperationCompleted);
            }
            this.InvokeAsync("SubmitXmlOnSession", new object[] {
                        Token,
                        Request,
                        Filter}, this.SubmitXmlOnSessionOperationCompleted, userState);
        }
        
        private void OnSubmitXmlOnSessionOperationCompleted(object arg) {
            if ((this.SubmitXmlOnSessionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitXmlOnSessionCompleted(this, new SubmitXmlOnSessionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public event SubmitTerminalTransactionCompletedEventHandler SubmitTerminalTransactionCompleted;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://webservices.galileo.com/SubmitTerminalTransaction", RequestNamespace="http://webservices.galileo.com", ResponseNamespace="http://webservices.galileo.com", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string SubmitTerminalTransaction(string Token, string Request, string IntermediateResponse) {
            object[] results = this.Invoke("SubmitTerminalTransaction", new object[] {
                        Token,
                        Request,
                        IntermediateResponse});
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void SubmitTerminalTransactionAsync(string Token, string Request, string IntermediateResponse) {
            this.SubmitTerminalTransactionAsync(Token, Request, IntermediateResponse, null);
        }
        
        /// <remarks/>
        public void SubmitTerminalTransactionAsync(string Token, string Request, string IntermediateResponse, object userState) {
            if ((this.SubmitTerminalTransactionOperationCompleted == null)) {
                this.SubmitTerminalTransactionOperationCompleted = new System.Threading.SendOrPostCallback(this.OnSubmitTerminalTransactionOperationCompleted);
            }
            this.InvokeAsync("SubmitTerminalTransaction", new object[] {
                        Token,
                        Request,
                        IntermediateResponse}, this.SubmitTerminalTransactionOperationCompleted, userState);
        }
        
        private void OnSubmitTerminalTransactionOperationCompleted(object arg) {
            if ((this.SubmitTerminalTransactionCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.SubmitTerminalTransactionCompleted(this, new SubmitTerminalTransactionCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class BeginSessionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal BeginSessionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class GetIdentityInfoCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal GetIdentityInfoCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitXmlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitXmlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class MultiSubmitXmlCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal MultiSubmitXmlCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitXmlOnSessionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitXmlOnSessionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitTerminalTransactionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitTerminalTransactionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public string Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((string)(this.results[0]));
            }
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9032.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public partial class SubmitCruiseTransactionCompletedEventArgs : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        internal SubmitCruiseTransactionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public System.Xml.XmlElement Result {
            get {
                this.RaiseExceptionIfNecessary();
                return ((System.Xml.XmlElement)(this.results[0]));
            }
        }
    }
}
