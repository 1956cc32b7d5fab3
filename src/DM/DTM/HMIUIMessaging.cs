/*
 * Wraps a UI messaging channel so callers can send typed UI request messages and later collect
 * their responses. Each Send method wraps one request in a one-element array. Most requests go
 * through SendUIRequestAsync on the main channel and are ended with WaitUIResponseAsync. The
 * functional-property, dialog-result and user-data requests use the no-COM channel and must be
 * ended with WaitUINoComResponseAsync. The constructor subscribes to the channel's specific events
 * and re-raises them through DtmEventOccured, and Release removes that subscription.
 */
using System;

using UIMessagesLibrary.UISpecificMessages;

// Techno imports
using KernelInterfaces.Techno;


namespace HMIManager.UIMessenger
{  
    internal class HMIUIMessaging
    {

        /// <summary>
        /// Main channel, used by SendUIRequestAsync, WaitUIResponseAsync and the event
        /// subscription.
        /// </summary>
        IAKUIMessaging akUiMessaging;
        // For floating parameter events
        INoComUIMessaging noComUIMessaging;

		/// <summary>
		/// The second channel is the same object cast to the no-COM interface; if the object does
		/// not implement it, the field stays null and the no-COM methods fail with a null
		/// reference.
		/// </summary>
		public HMIUIMessaging(IAKUIMessaging akUiMessaging)
		{
            this.akUiMessaging = akUiMessaging;
            // For floating parameter events
            noComUIMessaging = akUiMessaging as INoComUIMessaging;
            // The channel holds a reference to this object through this handler until Release is
            // called.
            akUiMessaging.DtmSpecificEventOccured+=new DtmEventOccuredEventHandler(OnSpecificEventOccuredFromDtm);
		}

        /// <summary>
        /// Raised with the same message array that the channel delivers to
        /// OnSpecificEventOccuredFromDtm.
        /// </summary>
        public event DtmEventOccuredEventHandler DtmEventOccured;

        public IAsyncResult SendUIViewRequestAsync(string panelId, int uiFunctionId)
        {
            RegisterViewRqst registerViewRqst = new RegisterViewRqst(panelId, uiFunctionId);
            UiRequestMessage[] requests = new RegisterViewRqst[] { registerViewRqst };
            return SendUIRequestAsync(this, requests, null);
        }

        public IAsyncResult SendUIReleaseViewRequestAsync(string panelId, int uiFunctionId)
        {
            UnRegisterViewRqst unRegisterViewRqst = new UnRegisterViewRqst(panelId, uiFunctionId);
            UiRequestMessage[] requests = new UiRequestMessage[] { unRegisterViewRqst };
            return SendUIRequestAsync(this, requests, null);
        }

        public IAsyncResult SendUIExecuteSyncAction(string eventName, string serviceId,Delegate del)
        {
            // Built with a null constructor argument; the event name and service id set below
            // identify the action.
            ExecuteSyncActionRqst executeSyncActionRqst = new ExecuteSyncActionRqst(null);
            executeSyncActionRqst.EventName = eventName;
            executeSyncActionRqst.ServiceId = serviceId;

            UiRequestMessage[] requests = new UiRequestMessage[] { executeSyncActionRqst };
            // Unlike the view requests, this passes the caller's delegate as the completion
            // callback.
            return SendUIRequestAsync(this, requests,del);
        }

        public IAsyncResult SendUIExecuteAsyncAction(string eventName,
                                                     string synchronousServiceId,
                                                     string asynchronousServiceId,
                                                     Delegate del)
        {
            OnExecuteAsyncActionRqst executeAsyncActionRqst = new OnExecuteAsyncActionRqst(null);
            executeAsyncActionRqst.EventName = eventName;
            executeAsyncActionRqst.AsynchronousServiceId = asynchronousServiceId;
            executeAsyncActionRqst.SynchronousServiceId = synchronousServiceId;

            UiRequestMessage[] requests = new UiRequestMessage[] { executeAsyncActionRqst };
            return SendUIRequestAsync(this, requests, del);
        }


        public IAsyncResult SendUIRetreiveFunctionnalProperties(string panelId)
        {
            GetListFunctionnalPropertiesRqst listFunctionnalPropertiesRqst = new GetListFunctionnalPropertiesRqst(panelId);
            UiRequestMessage[] requests = new GetListFunctionnalPropertiesRqst[] { listFunctionnalPropertiesRqst };
            // Sent on the no-COM channel, so the result must be ended with
            // WaitUINoComResponseAsync and not with WaitUIResponseAsync.
            return noComUIMessaging.BeginSendNoComMessages(requests);
        }

        public IAsyncResult SetDialogResult(string panelId, object[] dialogResult)
        {
            SetDialogResultRqst dialogResultRqst = new SetDialogResultRqst(panelId);
            dialogResultRqst.DialogResult = dialogResult;
            UiRequestMessage[] requests = new SetDialogResultRqst[] { dialogResultRqst };
            return noComUIMessaging.BeginSendNoComMessages(requests);
        }

        public IAsyncResult SendRetreiveUserData(string panelId)
        {
            GetUserDataRqst userDataRqst = new GetUserDataRqst(panelId);
            UiRequestMessage[] requests = new GetUserDataRqst[] { userDataRqst };
            return noComUIMessaging.BeginSendNoComMessages(requests);
        }

        public IAsyncResult SendRetreiveHelpData(string deviceId)
        {
            // The panel id is empty; the device id set in DeviceID selects the help data.
            GetHelpDataRqst uiRqstGetHelpData = new GetHelpDataRqst("");
            uiRqstGetHelpData.DeviceID = deviceId;
            UiRequestMessage[] requests = new GetHelpDataRqst[] { uiRqstGetHelpData };
            return SendUIRequestAsync(this, requests, null);
        }

        public IAsyncResult SendGetFromExtraDataPM(string attributeFullPath)
        {
            GetFromExtraDataPMRqst uiRqstGetFromExtraDataPM = new GetFromExtraDataPMRqst("");
            uiRqstGetFromExtraDataPM.AttributeFullPath = attributeFullPath;
            UiRequestMessage[] requests = new GetFromExtraDataPMRqst[] { uiRqstGetFromExtraDataPM };
            return SendUIRequestAsync(this, requests, null);
        }

         public IAsyncResult SendRetreiveShowHelpData()
        {
            GetShowHelpRqst uiRqstGetShowHelpData = new GetShowHelpRqst("");
            UiRequestMessage[] requests = new GetShowHelpRqst[] { uiRqstGetShowHelpData };
            return SendUIRequestAsync(this, requests, null);
        }

        public IAsyncResult SendGetHelpContextByPanelId(string panelId)
        {
            GetHelpContextByPanelIdRqst uiRqstGetHelpContextByPanelId = new GetHelpContextByPanelIdRqst(panelId);
            UiRequestMessage[] requests = new GetHelpContextByPanelIdRqst[] { uiRqstGetHelpContextByPanelId };
            return SendUIRequestAsync(this, requests, null);
        }

        /// <summary>
        /// Returns null when requests is null, and the Wait methods turn a null result into a null
        /// response, so a missing request gives no response rather than an error. The sender
        /// argument is not used.
        /// </summary>
        public IAsyncResult SendUIRequestAsync(object sender, UiRequestMessage[] requests, Delegate callback)
        {
            IAsyncResult asyncResult = null;
            if (requests != null)
            {
                asyncResult=akUiMessaging.BeginSendMessages(requests, callback, null);
            }
            return asyncResult;
        }
        
        public UiResponseMessage[] WaitUIResponseAsync(object sender, IAsyncResult asyncResult)
        {
            UiResponseMessage[] response = null;
            if ( asyncResult != null )
            {
                response=akUiMessaging.EndSendMessages(asyncResult);
            }
            return response;
        }

        public UiResponseMessage[] WaitUINoComResponseAsync(object sender, IAsyncResult asyncResult)
        {
            UiResponseMessage[] response = null;
            if (asyncResult != null)
            {
                response=noComUIMessaging.EndSendNoComMessages(asyncResult);
            }
            return response;
        }
        
        /// <summary>
        /// Removing a new delegate instance works because delegates compare equal by target and
        /// method, so this undoes the constructor's subscription.
        /// </summary>
        public void Release()
        {
            akUiMessaging.DtmSpecificEventOccured-=new DtmEventOccuredEventHandler(OnSpecificEventOccuredFromDtm);
        }

        /// <summary>
        /// Forwards the channel's events unchanged; nothing happens when no handler is attached to
        /// DtmEventOccured.
        /// </summary>
        public void OnSpecificEventOccuredFromDtm(UiEventMessage[] eventMessages)
        {
            if (DtmEventOccured != null)
            {
                DtmEventOccured(eventMessages);
            }
        }
    }
}
