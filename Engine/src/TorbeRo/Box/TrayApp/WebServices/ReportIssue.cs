#pragma warning disable 1591

// In the engine, under the namespace IssueReporter.cs (tray app) imports.
namespace TorbeRo.Box.TrayApp.WebServices {
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="ReportIssueSoap", Namespace="http://tempuri.org/")]
    public class ReportIssue : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public ReportIssue() {
            // The exe's .config, opened as a file: under Mono a SOAP proxy's constructor points ConfigurationManager.AppSettings at web.config.
            this.Url = System.Configuration.ConfigurationManager.OpenExeConfiguration(System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["ReportIssueUrl"]?.Value ?? "http://www.vendor.example/payment/ReportIssue.asmx";
            this.AllowAutoRedirect = true;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SubmitNotRegistered4", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public bool SubmitNotRegistered4(string productId, string version, string userName, string companyName, string email, bool sendContactDetails, string zipFile, string hash, string activateKey, out int errorStatus) {
            object[] results = this.Invoke("SubmitNotRegistered4", new object[] {
                        productId,
                        version,
                        userName,
                        companyName,
                        email,
                        sendContactDetails,
                        zipFile,
                        hash,
                        activateKey});
            errorStatus = ((int)(results[1]));
            return ((bool)(results[0]));
        }
    }
}

#pragma warning restore 1591
