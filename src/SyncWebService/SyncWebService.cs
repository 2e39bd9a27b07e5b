using System;
using System.Xml.Serialization;

namespace WelroLio.Capsure.SyncWebService {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.4927")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://sync.example/v3/SyncSVC")]
    public enum FileTypes {
        
        Any,
        
        Fandeck,
        
        Firmware,
        
        DeviceSettings,
        
        DeviceRights,
        
        ApplicationRights,
        
        Bootloader,

        WelcomeScreen,
        MeasurementScreen,
        InversionMatrix,
        
        StartSound,
        EndSound,
        MulticolorSound
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://sync.example/v3/SyncSVC", ConfigurationName="SyncWebService.SyncSvcHttpGet")]
    public interface SyncSvcHttpGet {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/OpenDeviceSessionRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/OpenDeviceSessionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        OpenDeviceSessionResponse OpenDeviceSession(OpenDeviceSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/OpenDeviceSessionRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/OpenDeviceSessionResponse")]
        System.IAsyncResult BeginOpenDeviceSession(OpenDeviceSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        OpenDeviceSessionResponse EndOpenDeviceSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/CloseDeviceSessionRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/CloseDeviceSessionResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        CloseDeviceSessionResponse CloseDeviceSession(CloseDeviceSessionRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/CloseDeviceSessionRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/CloseDeviceSessionResponse")]
        System.IAsyncResult BeginCloseDeviceSession(CloseDeviceSessionRequest request, System.AsyncCallback callback, object asyncState);
        
        CloseDeviceSessionResponse EndCloseDeviceSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/GetAvailableFilesRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/GetAvailableFilesResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        GetAvailableFilesResponse GetAvailableFiles(GetAvailableFilesRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/GetAvailableFilesRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/GetAvailableFilesResponse")]
        System.IAsyncResult BeginGetAvailableFiles(GetAvailableFilesRequest request, System.AsyncCallback callback, object asyncState);
        
        GetAvailableFilesResponse EndGetAvailableFiles(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/IsDeviceRegisteredRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/IsDeviceRegisteredResponse")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        IsDeviceRegisteredResponse IsDeviceRegistered(IsDeviceRegisteredRequest request);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/IsDeviceRegisteredRequest", ReplyAction="http://sync.example/v3/SyncSVC/SyncSvcHttpGet/IsDeviceRegisteredResponse")]
        System.IAsyncResult BeginIsDeviceRegistered(IsDeviceRegisteredRequest request, System.AsyncCallback callback, object asyncState);
        
        IsDeviceRegisteredResponse EndIsDeviceRegistered(System.IAsyncResult result);
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://sync.example/v3/SyncSVC", ConfigurationName="SyncWebService.SyncSvcSoap")]
    public interface SyncSvcSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/OpenDeviceSession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        DeviceSession OpenDeviceSession(string deviceID, string securityKey, int securityType, string language);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/OpenDeviceSession", ReplyAction="*")]
        System.IAsyncResult BeginOpenDeviceSession(string deviceID, string securityKey, int securityType, string language, System.AsyncCallback callback, object asyncState);
        
        DeviceSession EndOpenDeviceSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/CloseDeviceSession", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        DeviceSession CloseDeviceSession(string sessionID);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/CloseDeviceSession", ReplyAction="*")]
        System.IAsyncResult BeginCloseDeviceSession(string sessionID, System.AsyncCallback callback, object asyncState);
        
        DeviceSession EndCloseDeviceSession(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/GetAvailableFiles", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        AvailableFiles GetAvailableFiles(string SessionID, FileTypes FileType);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/GetAvailableFiles", ReplyAction="*")]
        System.IAsyncResult BeginGetAvailableFiles(string SessionID, FileTypes FileType, System.AsyncCallback callback, object asyncState);
        
        AvailableFiles EndGetAvailableFiles(System.IAsyncResult result);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://sync.example/v3/SyncSVC/IsDeviceRegistered", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute()]
        bool IsDeviceRegistered(string deviceID);
        
        [System.ServiceModel.OperationContractAttribute(AsyncPattern=true, Action="http://sync.example/v3/SyncSVC/IsDeviceRegistered", ReplyAction="*")]
        System.IAsyncResult BeginIsDeviceRegistered(string deviceID, System.AsyncCallback callback, object asyncState);
        
        bool EndIsDeviceRegistered(System.IAsyncResult result);
    }
}
