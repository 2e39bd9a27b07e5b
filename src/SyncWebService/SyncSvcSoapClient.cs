namespace WelroLio.Capsure.SyncWebService {
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class SyncSvcSoapClient : System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>, WelroLio.Capsure.SyncWebService.SyncSvcSoap {
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate onBeginOpenDeviceSessionDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate onEndOpenDeviceSessionDelegate;
        
        private System.Threading.SendOrPostCallback onOpenDeviceSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate onBeginCloseDeviceSessionDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate onEndCloseDeviceSessionDelegate;
        
        private System.Threading.SendOrPostCallback onCloseDeviceSessionCompletedDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate onBeginGetAvailableFilesDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate onEndGetAvailableFilesDelegate;
        
        private System.Threading.SendOrPostCallback onGetAvailableFilesCompletedDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate onBeginIsDeviceRegisteredDelegate;
        
        private System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate onEndIsDeviceRegisteredDelegate;
        
        private System.Threading.SendOrPostCallback onIsDeviceRegisteredCompletedDelegate;
        
        public event System.EventHandler<OpenDeviceSessionCompletedEventArgs> OpenDeviceSessionCompleted;
        
        public event System.EventHandler<CloseDeviceSessionCompletedEventArgs> CloseDeviceSessionCompleted;
        
        public event System.EventHandler<GetAvailableFilesCompletedEventArgs> GetAvailableFilesCompleted;
        
        public event System.EventHandler<IsDeviceRegisteredCompletedEventArgs> IsDeviceRegisteredCompleted;
        
        public SyncSvcSoapClient() {
        }
        
        public SyncSvcSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public SyncSvcSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncSvcSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public SyncSvcSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public WelroLio.Capsure.SyncWebService.DeviceSession OpenDeviceSession(string deviceID, string securityKey, int securityType, string language) {
            return base.Channel.OpenDeviceSession(deviceID, securityKey, securityType, language);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginOpenDeviceSession(string deviceID, string securityKey, int securityType, string language, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginOpenDeviceSession(deviceID, securityKey, securityType, language, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public WelroLio.Capsure.SyncWebService.DeviceSession EndOpenDeviceSession(System.IAsyncResult result) {
            return base.Channel.EndOpenDeviceSession(result);
        }
        
        private System.IAsyncResult OnBeginOpenDeviceSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string deviceID = ((string)(inValues[0]));
            string securityKey = ((string)(inValues[1]));
            int securityType = ((int)(inValues[2]));
            string language = ((string)(inValues[3]));
            return this.BeginOpenDeviceSession(deviceID, securityKey, securityType, language, callback, asyncState);
        }

        private object[] OnEndOpenDeviceSession(System.IAsyncResult result) {
            WelroLio.Capsure.SyncWebService.DeviceSession retVal = this.EndOpenDeviceSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnOpenDeviceSessionCompleted(object state) {
            if ((this.OpenDeviceSessionCompleted != null)) {
                System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.OpenDeviceSessionCompleted(this, new OpenDeviceSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void OpenDeviceSessionAsync(string deviceID, string securityKey, int securityType, string language) {
            this.OpenDeviceSessionAsync(deviceID, securityKey, securityType, language, null);
        }
        
        public void OpenDeviceSessionAsync(string deviceID, string securityKey, int securityType, string language, object userState) {
            if ((this.onBeginOpenDeviceSessionDelegate == null)) {
                this.onBeginOpenDeviceSessionDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate(this.OnBeginOpenDeviceSession);
            }
            if ((this.onEndOpenDeviceSessionDelegate == null)) {
                this.onEndOpenDeviceSessionDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate(this.OnEndOpenDeviceSession);
            }
            if ((this.onOpenDeviceSessionCompletedDelegate == null)) {
                this.onOpenDeviceSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnOpenDeviceSessionCompleted);
            }
            base.InvokeAsync(this.onBeginOpenDeviceSessionDelegate, new object[] {
                        deviceID,
                        securityKey,
                        securityType,
                        language}, this.onEndOpenDeviceSessionDelegate, this.onOpenDeviceSessionCompletedDelegate, userState);
        }
        
        public WelroLio.Capsure.SyncWebService.DeviceSession CloseDeviceSession(string sessionID) {
            return base.Channel.CloseDeviceSession(sessionID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginCloseDeviceSession(string sessionID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginCloseDeviceSession(sessionID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public WelroLio.Capsure.SyncWebService.DeviceSession EndCloseDeviceSession(System.IAsyncResult result) {
            return base.Channel.EndCloseDeviceSession(result);
        }
        
        private System.IAsyncResult OnBeginCloseDeviceSession(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string sessionID = ((string)(inValues[0]));
            return this.BeginCloseDeviceSession(sessionID, callback, asyncState);
        }

        private object[] OnEndCloseDeviceSession(System.IAsyncResult result) {
            WelroLio.Capsure.SyncWebService.DeviceSession retVal = this.EndCloseDeviceSession(result);
            return new object[] {
                    retVal};
        }
        
        private void OnCloseDeviceSessionCompleted(object state) {
            if ((this.CloseDeviceSessionCompleted != null)) {
                System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.CloseDeviceSessionCompleted(this, new CloseDeviceSessionCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void CloseDeviceSessionAsync(string sessionID) {
            this.CloseDeviceSessionAsync(sessionID, null);
        }
        
        public void CloseDeviceSessionAsync(string sessionID, object userState) {
            if ((this.onBeginCloseDeviceSessionDelegate == null)) {
                this.onBeginCloseDeviceSessionDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate(this.OnBeginCloseDeviceSession);
            }
            if ((this.onEndCloseDeviceSessionDelegate == null)) {
                this.onEndCloseDeviceSessionDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate(this.OnEndCloseDeviceSession);
            }
            if ((this.onCloseDeviceSessionCompletedDelegate == null)) {
                this.onCloseDeviceSessionCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnCloseDeviceSessionCompleted);
            }
            base.InvokeAsync(this.onBeginCloseDeviceSessionDelegate, new object[] {
                        sessionID}, this.onEndCloseDeviceSessionDelegate, this.onCloseDeviceSessionCompletedDelegate, userState);
        }
        
        public WelroLio.Capsure.SyncWebService.AvailableFiles GetAvailableFiles(string SessionID, WelroLio.Capsure.SyncWebService.FileTypes FileType) {
            return base.Channel.GetAvailableFiles(SessionID, FileType);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginGetAvailableFiles(string SessionID, WelroLio.Capsure.SyncWebService.FileTypes FileType, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginGetAvailableFiles(SessionID, FileType, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public WelroLio.Capsure.SyncWebService.AvailableFiles EndGetAvailableFiles(System.IAsyncResult result) {
            return base.Channel.EndGetAvailableFiles(result);
        }
        
        private System.IAsyncResult OnBeginGetAvailableFiles(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string SessionID = ((string)(inValues[0]));
            WelroLio.Capsure.SyncWebService.FileTypes FileType = ((WelroLio.Capsure.SyncWebService.FileTypes)(inValues[1]));
            return this.BeginGetAvailableFiles(SessionID, FileType, callback, asyncState);
        }

        private object[] OnEndGetAvailableFiles(System.IAsyncResult result) {
            WelroLio.Capsure.SyncWebService.AvailableFiles retVal = this.EndGetAvailableFiles(result);
            return new object[] {
                    retVal};
        }
        
        private void OnGetAvailableFilesCompleted(object state) {
            if ((this.GetAvailableFilesCompleted != null)) {
                System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.GetAvailableFilesCompleted(this, new GetAvailableFilesCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void GetAvailableFilesAsync(string SessionID, WelroLio.Capsure.SyncWebService.FileTypes FileType) {
            this.GetAvailableFilesAsync(SessionID, FileType, null);
        }
        
        public void GetAvailableFilesAsync(string SessionID, WelroLio.Capsure.SyncWebService.FileTypes FileType, object userState) {
            if ((this.onBeginGetAvailableFilesDelegate == null)) {
                this.onBeginGetAvailableFilesDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate(this.OnBeginGetAvailableFiles);
            }
            if ((this.onEndGetAvailableFilesDelegate == null)) {
                this.onEndGetAvailableFilesDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate(this.OnEndGetAvailableFiles);
            }
            if ((this.onGetAvailableFilesCompletedDelegate == null)) {
                this.onGetAvailableFilesCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnGetAvailableFilesCompleted);
            }
            base.InvokeAsync(this.onBeginGetAvailableFilesDelegate, new object[] {
                        SessionID,
                        FileType}, this.onEndGetAvailableFilesDelegate, this.onGetAvailableFilesCompletedDelegate, userState);
        }
        
        public bool IsDeviceRegistered(string deviceID) {
            return base.Channel.IsDeviceRegistered(deviceID);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public System.IAsyncResult BeginIsDeviceRegistered(string deviceID, System.AsyncCallback callback, object asyncState) {
            return base.Channel.BeginIsDeviceRegistered(deviceID, callback, asyncState);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        public bool EndIsDeviceRegistered(System.IAsyncResult result) {
            return base.Channel.EndIsDeviceRegistered(result);
        }
        
        private System.IAsyncResult OnBeginIsDeviceRegistered(object[] inValues, System.AsyncCallback callback, object asyncState) {
            string deviceID = ((string)(inValues[0]));
            return this.BeginIsDeviceRegistered(deviceID, callback, asyncState);
        }

        private object[] OnEndIsDeviceRegistered(System.IAsyncResult result) {
            bool retVal = this.EndIsDeviceRegistered(result);
            return new object[] {
                    retVal};
        }
        
        private void OnIsDeviceRegisteredCompleted(object state) {
            if ((this.IsDeviceRegisteredCompleted != null)) {
                System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs e = ((System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.InvokeAsyncCompletedEventArgs)(state));
                this.IsDeviceRegisteredCompleted(this, new IsDeviceRegisteredCompletedEventArgs(e.Results, e.Error, e.Cancelled, e.UserState));
            }
        }
        
        public void IsDeviceRegisteredAsync(string deviceID) {
            this.IsDeviceRegisteredAsync(deviceID, null);
        }
        
        public void IsDeviceRegisteredAsync(string deviceID, object userState) {
            if ((this.onBeginIsDeviceRegisteredDelegate == null)) {
                this.onBeginIsDeviceRegisteredDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.BeginOperationDelegate(this.OnBeginIsDeviceRegistered);
            }
            if ((this.onEndIsDeviceRegisteredDelegate == null)) {
                this.onEndIsDeviceRegisteredDelegate = new System.ServiceModel.ClientBase<WelroLio.Capsure.SyncWebService.SyncSvcSoap>.EndOperationDelegate(this.OnEndIsDeviceRegistered);
            }
            if ((this.onIsDeviceRegisteredCompletedDelegate == null)) {
                this.onIsDeviceRegisteredCompletedDelegate = new System.Threading.SendOrPostCallback(this.OnIsDeviceRegisteredCompleted);
            }
            base.InvokeAsync(this.onBeginIsDeviceRegisteredDelegate, new object[] {
                        deviceID}, this.onEndIsDeviceRegisteredDelegate, this.onIsDeviceRegisteredCompletedDelegate, userState);
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class OpenDeviceSessionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string deviceID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string securityKey;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=2)]
        public string securityType;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=3)]
        public string language;
        
        public OpenDeviceSessionRequest() {
        }
        
        public OpenDeviceSessionRequest(string deviceID, string securityKey, string securityType, string language) {
            this.deviceID = deviceID;
            this.securityKey = securityKey;
            this.securityType = securityType;
            this.language = language;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class OpenDeviceSessionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sync.example/v3/SyncSVC", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public WelroLio.Capsure.SyncWebService.DeviceSession DeviceSession;
        
        public OpenDeviceSessionResponse() {
        }
        
        public OpenDeviceSessionResponse(WelroLio.Capsure.SyncWebService.DeviceSession DeviceSession) {
            this.DeviceSession = DeviceSession;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class CloseDeviceSessionRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string sessionID;
        
        public CloseDeviceSessionRequest() {
        }
        
        public CloseDeviceSessionRequest(string sessionID) {
            this.sessionID = sessionID;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class CloseDeviceSessionResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sync.example/v3/SyncSVC", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public WelroLio.Capsure.SyncWebService.DeviceSession DeviceSession;
        
        public CloseDeviceSessionResponse() {
        }
        
        public CloseDeviceSessionResponse(WelroLio.Capsure.SyncWebService.DeviceSession DeviceSession) {
            this.DeviceSession = DeviceSession;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class GetAvailableFilesRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string SessionID;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=1)]
        public string FileType;
        
        public GetAvailableFilesRequest() {
        }
        
        public GetAvailableFilesRequest(string SessionID, string FileType) {
            this.SessionID = SessionID;
            this.FileType = FileType;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class GetAvailableFilesResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sync.example/v3/SyncSVC", Order=0)]
        [System.Xml.Serialization.XmlElementAttribute(IsNullable=true)]
        public WelroLio.Capsure.SyncWebService.AvailableFiles AvailableFiles;
        
        public GetAvailableFilesResponse() {
        }
        
        public GetAvailableFilesResponse(WelroLio.Capsure.SyncWebService.AvailableFiles AvailableFiles) {
            this.AvailableFiles = AvailableFiles;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class IsDeviceRegisteredRequest {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="", Order=0)]
        public string deviceID;
        
        public IsDeviceRegisteredRequest() {
        }
        
        public IsDeviceRegisteredRequest(string deviceID) {
            this.deviceID = deviceID;
        }
    }
    
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    public class IsDeviceRegisteredResponse {
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://sync.example/v3/SyncSVC", Order=0)]
        public bool boolean;
        
        public IsDeviceRegisteredResponse() {
        }
        
        public IsDeviceRegisteredResponse(bool boolean) {
            this.boolean = boolean;
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class OpenDeviceSessionCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public OpenDeviceSessionCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public WelroLio.Capsure.SyncWebService.DeviceSession Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((WelroLio.Capsure.SyncWebService.DeviceSession)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class CloseDeviceSessionCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public CloseDeviceSessionCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public WelroLio.Capsure.SyncWebService.DeviceSession Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((WelroLio.Capsure.SyncWebService.DeviceSession)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class GetAvailableFilesCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public GetAvailableFilesCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public WelroLio.Capsure.SyncWebService.AvailableFiles Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((WelroLio.Capsure.SyncWebService.AvailableFiles)(this.results[0]));
            }
        }
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    public class IsDeviceRegisteredCompletedEventArgs1 : System.ComponentModel.AsyncCompletedEventArgs {
        
        private object[] results;
        
        public IsDeviceRegisteredCompletedEventArgs1(object[] results, System.Exception exception, bool cancelled, object userState) : 
                base(exception, cancelled, userState) {
            this.results = results;
        }
        
        public bool Result {
            get {
                base.RaiseExceptionIfNecessary();
                return ((bool)(this.results[0]));
            }
        }
    }
}
