/*
 * Arguments for the web service proxies' asynchronous calls. A generic base keeps the raw array a
 * SOAP call returns and gives its first element typed as Result. Each subclass only fixes the
 * result type for one operation (string, bool or int) and passes everything else to the base.
 */
namespace TorbeRo.Box.Engine.WebServices {
    
    
    /// <summary>
    /// Results of an asynchronous web service call; Result is the call's return value.
    /// </summary>
    public abstract class CompletedEventArgs<TResult> : System.ComponentModel.AsyncCompletedEventArgs {
        
        /// <summary>
        /// Element 0 is the return value and any out values follow it, as in
        /// Activation2.GetActivationExpiresKey.
        /// </summary>
        private object[] results;
        
        /// <summary>
        /// Internal, so only code in this assembly can create these.
        /// </summary>
        internal CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        /// <remarks/>
        public TResult Result {
            get {
                // Before any result is read, this throws: InvalidOperationException if the call
                // was cancelled, or TargetInvocationException wrapping its error. So results is
                // never indexed after a failure.
                this.RaiseExceptionIfNecessary();
                return ((TResult)(this.results[0]));
            }
        }
    }
    
    public class GetTrialKeyCompletedEventArgs : CompletedEventArgs<string> {
        internal GetTrialKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    public class GetTrialKey2CompletedEventArgs : CompletedEventArgs<string> {
        internal GetTrialKey2CompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    public class GetActivationKeyCompletedEventArgs : CompletedEventArgs<string> {
        internal GetActivationKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    /// <summary>
    /// Result gives only the key string; the license values the synchronous call returns as out
    /// parameters sit at results[1] onward and are not exposed here.
    /// </summary>
    public class GetActivationExpiresKeyCompletedEventArgs : CompletedEventArgs<string> {
        internal GetActivationExpiresKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    public class CanActivateWithThisVersionCompletedEventArgs : CompletedEventArgs<bool> {
        internal CanActivateWithThisVersionCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
    
    public class ReleaseActivationKeyCompletedEventArgs : CompletedEventArgs<int> {
        internal ReleaseActivationKeyCompletedEventArgs(object[] results, System.Exception exception, bool cancelled, object userState) : base(results, exception, cancelled, userState) { }
    }
}
