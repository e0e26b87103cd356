namespace TorbeRo.Box.Engine.WebServices {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("wsdl", "2.0.50727.3038")]
    public delegate void GetTrialKey2CompletedEventHandler(object sender, GetTrialKey2CompletedEventArgs e);
}
