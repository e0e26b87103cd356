#pragma warning disable 1591

namespace TorbeRo.Box.Engine.WebServices {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="Activation2Soap", Namespace="http://tempuri.org/")]
    public class Activation2 : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public Activation2() {
            // The exe's .config, opened as a file: under Mono a SOAP proxy's constructor points ConfigurationManager.AppSettings at web.config.
            this.Url = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["Activation2Url"]?.Value ?? "http://www.vendor.example/payment/Activation2.asmx";
            this.AllowAutoRedirect = true;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/GetActivationExpiresKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetActivationExpiresKey(string localInfo, string userOs, out int licenseType, out string licenseKey, out System.DateTime renewExpireDate, out int restrictionValue1, out int restrictionValue2, [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)] out System.Nullable<System.DateTime> licenseExpireDate) {
            object[] results = this.Invoke("GetActivationExpiresKey", new object[] {
                        localInfo,
                        userOs});
            licenseType = ((int)(results[1]));
            licenseKey = ((string)(results[2]));
            renewExpireDate = ((System.DateTime)(results[3]));
            restrictionValue1 = ((int)(results[4]));
            restrictionValue2 = ((int)(results[5]));
            licenseExpireDate = ((System.Nullable<System.DateTime>)(results[6]));
            return ((string)(results[0]));
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/ReleaseActivationKey", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public int ReleaseActivationKey(string localInfo, string releaseInfo) {
            object[] results = this.Invoke("ReleaseActivationKey", new object[] {
                        localInfo,
                        releaseInfo});
            return ((int)(results[0]));
        }
    }
}

#pragma warning restore 1591
