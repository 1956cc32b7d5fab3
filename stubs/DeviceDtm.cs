// Plain stand-in for the DTM, the host program that answers HMIManager's UI requests (IAKUIMessaging,
// INoComUIMessaging) and raises its events. It answers from what its caller declares: views, help, functional
// properties, user data, extra data and services.
using System;
using System.Collections.Generic;
using System.Threading;
using ArchitectureLayer.Architecture;
using KernelInterfaces.Techno;
using UIMessagesLibrary.UISpecificMessages;

namespace DtmStandIn
{
    /// <summary>A view the DTM declares: the function id that opens it and its registration.</summary>
    public class DtmView : RegisterViewRsp
    {
        public int FunctionId { get; set; }
    }

    public class DeviceDtm : IAKUIMessaging, INoComUIMessaging, IKernel
    {
        public readonly List<DtmView> Views = new List<DtmView>();
        /// <summary>Panel ids of the views registered and not yet unregistered.</summary>
        public readonly HashSet<string> RegisteredPanels = new HashSet<string>();
        public readonly Dictionary<string, GetHelpDataRsp> HelpData = new Dictionary<string, GetHelpDataRsp>(); // by device id
        public readonly Dictionary<string, string> HelpContexts = new Dictionary<string, string>(); // by panel id
        public readonly Dictionary<string, Dictionary<string, object>> FunctionalProperties = new Dictionary<string, Dictionary<string, object>>(); // by panel id
        public readonly Dictionary<string, object[]> UserData = new Dictionary<string, object[]>(); // by panel id
        public readonly Dictionary<string, object[]> DialogResults = new Dictionary<string, object[]>(); // by panel id
        public readonly Dictionary<string, object> ExtraData = new Dictionary<string, object>(); // by attribute path
        public readonly Dictionary<string, Func<object[]>> Services = new Dictionary<string, Func<object[]>>(); // by service id

        public bool IsMultiProc { get; set; }
        public bool ShowHelp { get; set; }

        public event DtmEventOccuredEventHandler DtmSpecificEventOccured;

        public void RaiseEvent(params UiEventMessage[] eventMessages)
        {
            DtmEventOccuredEventHandler handler = DtmSpecificEventOccured;
            if (handler != null)
                handler(eventMessages);
        }

        public IAsyncResult BeginSendMessages(UiRequestMessage[] requests, Delegate callback, object state)
        {
            List<UiEventMessage> events = new List<UiEventMessage>();
            DtmAsyncResult result = new DtmAsyncResult(Array.ConvertAll(requests, request => Answer(request, events)), state);
            if (callback != null)
                callback.DynamicInvoke(result);
            if (events.Count > 0)
                RaiseEvent(events.ToArray());
            return result;
        }

        public UiResponseMessage[] EndSendMessages(IAsyncResult asyncResult)
        {
            return ((DtmAsyncResult)asyncResult).Responses;
        }

        public IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests)
        {
            return BeginSendMessages(requests, null, null);
        }

        public UiResponseMessage[] EndSendNoComMessages(IAsyncResult asyncResult)
        {
            return EndSendMessages(asyncResult);
        }

        private UiResponseMessage Answer(UiRequestMessage request, List<UiEventMessage> events)
        {
            switch (request)
            {
                case RegisterViewRqst register:
                    DtmView view = Views.Find(v => string.IsNullOrEmpty(register.PanelId) ? v.FunctionId == register.UIFunctionId : v.PanelId == register.PanelId);
                    if (view != null)
                        RegisteredPanels.Add(view.PanelId);
                    return view; // no view: no registration
                case UnRegisterViewRqst _:
                    RegisteredPanels.Remove(request.PanelId);
                    return new UnRegisterViewRsp();
                case GetListFunctionnalPropertiesRqst _:
                    Dictionary<string, object> properties = FunctionalProperties.ContainsKey(request.PanelId)
                        ? new Dictionary<string, object>(FunctionalProperties[request.PanelId]) : new Dictionary<string, object>();
                    properties["KERNEL"] = this;
                    return new GetListFunctionnalPropertiesRsp { FunctionalPropertiesDico = properties };
                case GetUserDataRqst _:
                    return new GetUserDataRsp { UserData = Find(UserData, request.PanelId) };
                case SetDialogResultRqst dialogResult:
                    DialogResults[request.PanelId] = dialogResult.DialogResult;
                    return null;
                case GetHelpDataRqst helpData:
                    return Find(HelpData, helpData.DeviceID);
                case GetHelpContextByPanelIdRqst _:
                    return new GetHelpContextByPanelIdRsp { HelpContext = Find(HelpContexts, request.PanelId) };
                case GetShowHelpRqst _:
                    return new GetShowHelpRsp { ShowHelp = ShowHelp };
                case GetFromExtraDataPMRqst extraData:
                    return new GetFromExtraDataPMRsp { AttributeValue = Find(ExtraData, extraData.AttributeFullPath) };
                case ExecuteSyncActionRqst sync:
                    return new ExecuteSyncActionRsp { SynchronousServiceId = sync.ServiceId, SyncResult = Run(sync.ServiceId) };
                case OnExecuteAsyncActionRqst async:
                    events.Add(new HMILocaleEventMessage
                    {
                        RequestType = "UIDtmAsyncResponseEvent",
                        EventTrigger = async.EventName,
                        SynchronousServiceId = async.SynchronousServiceId,
                        SyncResult = Run(async.SynchronousServiceId),
                        AsynchronousServiceId = async.AsynchronousServiceId,
                        AsyncResult = Run(async.AsynchronousServiceId)
                    });
                    return new OnExecuteAsyncActionRsp();
            }
            throw new NotSupportedException(request.GetType().Name);
        }

        private object[] Run(string serviceId)
        {
            return string.IsNullOrEmpty(serviceId) ? null : Services[serviceId]();
        }

        private static T Find<T>(Dictionary<string, T> values, string key)
        {
            T value;
            values.TryGetValue(key ?? "", out value);
            return value;
        }

        private class DtmAsyncResult : IAsyncResult
        {
            private readonly ManualResetEvent completed = new ManualResetEvent(true);

            public DtmAsyncResult(UiResponseMessage[] responses, object state)
            {
                Responses = responses;
                AsyncState = state;
            }

            public UiResponseMessage[] Responses { get; private set; }
            public object AsyncState { get; private set; }
            public WaitHandle AsyncWaitHandle { get { return completed; } }
            public bool CompletedSynchronously { get { return true; } }
            public bool IsCompleted { get { return true; } }
        }
    }
}
