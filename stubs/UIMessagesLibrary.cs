// Stand-in for the maker's UIMessagesLibrary assembly (not available): the requests HMIManager sends its DTM,
// the DTM's responses and the events it raises. Only the members HMIManager and the DTM stand-in use.
using System.Collections.Generic;
using KernelInterfaces.Techno;

namespace UIMessagesLibrary.UISpecificMessages
{
    #region Requests
    public class RegisterViewRqst : UiRequestMessage
    {
        public RegisterViewRqst(string panelId, int uiFunctionId) : base(panelId)
        {
            UIFunctionId = uiFunctionId;
        }

        public int UIFunctionId { get; private set; }
    }

    public class UnRegisterViewRqst : UiRequestMessage
    {
        public UnRegisterViewRqst(string panelId, int uiFunctionId) : base(panelId)
        {
            UIFunctionId = uiFunctionId;
        }

        public int UIFunctionId { get; private set; }
    }

    public class ExecuteSyncActionRqst : UiRequestMessage
    {
        public ExecuteSyncActionRqst(string panelId) : base(panelId) { }
        public string EventName { get; set; }
        public string ServiceId { get; set; }
    }

    public class OnExecuteAsyncActionRqst : UiRequestMessage
    {
        public OnExecuteAsyncActionRqst(string panelId) : base(panelId) { }
        public string EventName { get; set; }
        public string SynchronousServiceId { get; set; }
        public string AsynchronousServiceId { get; set; }
    }

    public class GetListFunctionnalPropertiesRqst : UiRequestMessage
    {
        public GetListFunctionnalPropertiesRqst(string panelId) : base(panelId) { }
    }

    public class SetDialogResultRqst : UiRequestMessage
    {
        public SetDialogResultRqst(string panelId) : base(panelId) { }
        public object[] DialogResult { get; set; }
    }

    public class GetUserDataRqst : UiRequestMessage
    {
        public GetUserDataRqst(string panelId) : base(panelId) { }
    }

    public class GetHelpDataRqst : UiRequestMessage
    {
        public GetHelpDataRqst(string panelId) : base(panelId) { }
        public string DeviceID { get; set; }
    }

    public class GetFromExtraDataPMRqst : UiRequestMessage
    {
        public GetFromExtraDataPMRqst(string panelId) : base(panelId) { }
        public string AttributeFullPath { get; set; }
    }

    public class GetShowHelpRqst : UiRequestMessage
    {
        public GetShowHelpRqst(string panelId) : base(panelId) { }
    }

    public class GetHelpContextByPanelIdRqst : UiRequestMessage
    {
        public GetHelpContextByPanelIdRqst(string panelId) : base(panelId) { }
    }
    #endregion

    #region Responses
    /// <summary>A view the DTM registered: where its panel type lives and how it is shown.</summary>
    public class RegisterViewRsp : UiResponseMessage
    {
        public string OwnerUIModule { get; set; }
        public string PanelId { get; set; }
        public string AssemblyPath { get; set; }
        public string PanelFullNameType { get; set; }
        public string Configuration { get; set; }
        public string BinaryPath { get; set; }
        public string DomainId { get; set; }
        public bool IsMultiProcPanel { get; set; }
        public bool IsDialogBox { get; set; }
        public bool IsEnabled { get; set; }
        public bool Visible { get; set; }
    }

    public class UnRegisterViewRsp : UiResponseMessage
    {
    }

    public class ExecuteSyncActionRsp : UiResponseMessage
    {
        public string SynchronousServiceId { get; set; }
        public object SyncResult { get; set; }
    }

    public class OnExecuteAsyncActionRsp : UiResponseMessage
    {
    }

    public class GetListFunctionnalPropertiesRsp : UiResponseMessage
    {
        public Dictionary<string, object> FunctionalPropertiesDico { get; set; }
    }

    public class GetUserDataRsp : UiResponseMessage
    {
        public object[] UserData { get; set; }
    }

    /// <summary>Where a device's help is: file, navigation type (0 topic id, 1 topic, 2 named destination, 3 page), context, mime type.</summary>
    public class GetHelpDataRsp : UiResponseMessage
    {
        public string FilePath { get; set; }
        public int HelpNavigator { get; set; }
        public string HelpContext { get; set; }
        public string MimeType { get; set; }
    }

    public class GetFromExtraDataPMRsp : UiResponseMessage
    {
        public object AttributeValue { get; set; }
    }

    public class GetShowHelpRsp : UiResponseMessage
    {
        public bool ShowHelp { get; set; }
    }

    public class GetHelpContextByPanelIdRsp : UiResponseMessage
    {
        public string HelpContext { get; set; }
    }
    #endregion

    #region Events
    public class OnAsyncActionEvent : UiEventMessage
    {
        public string EventTrigger { get; set; }
        public string SynchronousServiceId { get; set; }
        public string AsynchronousServiceId { get; set; }
        public object SyncResult { get; set; }
        public object AsyncResult { get; set; }
    }

    /// <summary>A DTM event for the whole UI; <c>RequestType</c> names it.</summary>
    public class HMILocaleEventMessage : OnAsyncActionEvent
    {
        public string RequestType { get; set; }
        public string Message { get; set; }
        public string Value { get; set; }
    }

    public class NotificationLinkedPropertyChanged : UiEventMessage
    {
        public string PropertyName { get; set; }
        public object PropertyValue { get; set; }
    }
    #endregion
}
