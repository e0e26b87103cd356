#pragma warning disable 1591

namespace TorbeRo.Box.Engine.WebServices {
    using System;
    using System.Web.Services;
    using System.Diagnostics;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="TrialActivationSoap", Namespace="http://tempuri.org/")]
    public class TrialActivation : System.Web.Services.Protocols.SoapHttpClientProtocol {
    
        private System.Threading.SendOrPostCallback GetTrialKeyOperationCompleted;

        private System.Threading.SendOrPostCallback GetTrialKey2OperationCompleted;

        /// <remarks/>
        public TrialActivation() {
            // The exe's .config, opened as a file: under Mono a SOAP proxy's constructor points ConfigurationManager.AppSettings at web.config.
            this.Url = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["TrialActivationUrl"]?.Value ?? "http://www.vendor.example/payment/TrialActivation.asmx";
            this.AllowAutoRedirect = true;
        }
        
        /// <remarks/>
        public event GetTrialKeyCompletedEventHandler GetTrialKeyCompleted;
        
        /// <remarks/>
        public event GetTrialKey2CompletedEventHandler GetTrialKey2Completed;
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTrialKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrialKey(string code, out int errorCode) {
            object[] results = this.Invoke("GetTrialKey", new object[] {
                        code});
            errorCode = ((int)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetTrialKey(string code, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTrialKey", new object[] {
                        code}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetTrialKey(System.IAsyncResult asyncResult, out int errorCode) {
            object[] results = this.EndInvoke(asyncResult);
            errorCode = ((int)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetTrialKeyAsync(string code) {
            this.GetTrialKeyAsync(code, null);
        }
        
        /// <remarks/>
        public void GetTrialKeyAsync(string code, object userState) {
            if ((this.GetTrialKeyOperationCompleted == null)) {
                this.GetTrialKeyOperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTrialKeyOperationCompleted);
            }
            this.InvokeAsync("GetTrialKey", new object[] {
                        code}, this.GetTrialKeyOperationCompleted, userState);
        }
        
        private void OnGetTrialKeyOperationCompleted(object arg) {
            if ((this.GetTrialKeyCompleted != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTrialKeyCompleted(this, new GetTrialKeyCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetTrialKey2", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrialKey2(string code, string email, out int errorCode) {
            object[] results = this.Invoke("GetTrialKey2", new object[] {
                        code,
                        email});
            errorCode = ((int)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public System.IAsyncResult BeginGetTrialKey2(string code, string email, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTrialKey2", new object[] {
                        code,
                        email}, callback, asyncState);
        }
        
        /// <remarks/>
        public string EndGetTrialKey2(System.IAsyncResult asyncResult, out int errorCode) {
            object[] results = this.EndInvoke(asyncResult);
            errorCode = ((int)(results[1]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        public void GetTrialKey2Async(string code, string email) {
            this.GetTrialKey2Async(code, email, null);
        }
        
        /// <remarks/>
        public void GetTrialKey2Async(string code, string email, object userState) {
            if ((this.GetTrialKey2OperationCompleted == null)) {
                this.GetTrialKey2OperationCompleted = new System.Threading.SendOrPostCallback(this.OnGetTrialKey2OperationCompleted);
            }
            this.InvokeAsync("GetTrialKey2", new object[] {
                        code,
                        email}, this.GetTrialKey2OperationCompleted, userState);
        }
        
        private void OnGetTrialKey2OperationCompleted(object arg) {
            if ((this.GetTrialKey2Completed != null)) {
                System.Web.Services.Protocols.InvokeCompletedEventArgs invokeArgs = ((System.Web.Services.Protocols.InvokeCompletedEventArgs)(arg));
                this.GetTrialKey2Completed(this, new GetTrialKey2CompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
        
        /// <remarks/>
        public new void CancelAsync(object userState) {
            base.CancelAsync(userState);
        }
    }
}

#pragma warning restore 1591
