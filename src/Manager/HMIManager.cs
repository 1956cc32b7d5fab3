/*
 * Resolves panel requests, given as a function-call XML buffer or as a panel id, into cached
 * ScreenData records. It builds each panel by reflection and wires its widgets, actions and
 * presenter to a request/response messaging channel. A new ScreenData comes from a registration
 * request, and its panel is created, given the help tag and presenter, then localized; panels
 * without multi-proc support also receive functional properties and dialog user data. Referenced
 * panels are docked into ReferencedPanelContainers under one virtual root ScreenData per owner
 * module: the first use takes the shared instance and later uses get copies. Incoming events are
 * routed either to global handlers (culture, suspend/resume, owner removal, async action
 * completion) or to the target panel's presenter. Release sends the dialog results, unregisters
 * and disposes every screen in two passes, then clears the cache and the messaging channel.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;
using System.Globalization;

using System.Windows.Forms;
using System.Xml;
using System.Drawing;
using System.Drawing.Design;
using Tools.Reflection;
using Tools.Xml;

using ArchitectureLayer.HMI;
using GUILibraryInterfaces.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.LinkerWidgetToPM;
using GUILibraryInterfaces.FunctionalPanel;
using UIMessagesLibrary.UISpecificMessages;
using HMIManager.UIMessenger;

namespace HMIManager.Manager
{
    /// <summary>
    /// One instance owns the screen cache, the messaging wrapper built from the channel given to
    /// the constructor, the help hooks and the table of pending async action launchers.
    /// </summary>
    public class HMIManager : IHMIManager, KernelInterfaces.Architecture.IPanelLoader
    {
        #region Fields

        /// <summary>
        /// Set by Release and not reset here. Once it is true, GetViewByPanelId stops sending
        /// registration requests and returns only cached entries, so it returns null for an unknown
        /// id.
        /// </summary>
        private bool isReleaseMode = false;
        /// <summary>
        /// Read once from the channel. When true, RetreiveUseOfScreen returns null for any screen
        /// whose ScreenData does not declare multi-proc support.
        /// </summary>
        private bool isMultiProcSupportedDtm;

        /// <summary>
        /// The functionId attribute of the FDTFunctionCall element must be in this namespace;
        /// otherwise GetAttribute yields null and ExtractFunctionId throws.
        /// </summary>
        public const string NS_FUNCTION_NAMESPACE = "x-schema:DTMFunctionsSchema.xml";
        private readonly HMIUIMessaging hmiuiMessaging = null; 
	
        /// <summary>
        /// Used only by GetViewToDisplay to detect a call from another thread through
        /// InvokeRequired; it is then replaced by a control created on the calling thread.
        /// </summary>
        private Control creationThreadControl;

        /// <summary>
        /// Cache of every ScreenData, including the virtual root and child entries for referenced
        /// panels. Add takes the owner module, while GetScreenData and GetScreenIdsList look
        /// entries up by panel id.
        /// </summary>
        private DictionnaryScreens screensCollection;
	
        /// <summary>
        /// Taken from the registration response in SetViewByFunctionId and prepended verbatim by
        /// GetAssemblyPath, so any trailing separator must already be in it. Until it is set it is
        /// null and GetAssemblyPath returns the assembly path unchanged.
        /// </summary>
        private string binDirectoryPath;
        /// <summary>
        /// Comes from the same response as binDirectoryPath and replaces "{domainId}" in widget
        /// attribute names.
        /// </summary>
        private string dtmDomainId;

        /// <summary>
        /// Replaced in the constructor by the constructing thread's UI culture. New panels are
        /// localized to it, and ChangeUICulture compares against it and updates it.
        /// </summary>
        private CultureInfo currentCulture = new CultureInfo("en-US");
        
        /// <summary>
        /// Starts false, so ApplyPanelEnabledState disables panels whatever they request until
        /// ChangeAllPanelsState(true) has run.
        /// </summary>
        private Boolean panelsEnabled = false;  //true if all the panes are enabled, false if one pane it's disabled        
	
        #endregion 

        #region ConstructorDestructor

        /// <summary>
        /// Creates the messaging wrapper and subscribes to its event before any screen exists, so
        /// events reaching OnSpecificEventOccuredFromDtm find the cache ready. The GUI tool and the
        /// help manager both receive a back-reference to this instance.
        /// </summary>
        public HMIManager(KernelInterfaces.Techno.IAKUIMessaging akUiMessaging)
        {
            screensCollection = new DictionnaryScreens();
            creationThreadControl = new Control();
            isMultiProcSupportedDtm = akUiMessaging.IsMultiProc;
            hmiuiMessaging = new HMIUIMessaging(akUiMessaging);
            // Release removes this handler, using a fresh delegate that compares equal because its
            // target and method are the same.
            hmiuiMessaging.DtmEventOccured += new KernelInterfaces.Techno.DtmEventOccuredEventHandler(OnSpecificEventOccuredFromDtm);
            actionLaunchers = new Dictionary<string, IActionsControl>();
            functionalPanelGUITool = new FunctionalPanelGUITool(this);
            // Overrides the en-US default, so panels are first localized to the UI culture of
            // whichever thread constructs the manager.
            currentCulture = System.Threading.Thread.CurrentThread.CurrentUICulture;
            helpManager = new HelpManager.HMIHelpManager();
            helpManager.SetHMIManager(this);
        }
        #endregion

        #region HelpManager
        /// <summary>
        /// Asks the help manager whether context help is on and, only in that case, installs an
        /// application-wide message filter whose callback receives topic ids. The outcome is kept
        /// in showHelp so RemoveHelpFilter removes only a filter that was added.
        /// </summary>
        public void SetHelpFilter()
        {
            showHelp = helpManager.ShowContextHelp();
            if (showHelp)
            {
                helpFilter = new HelpManager.HelpFilter(helpFilter_DisplayHelpEvents);
                Application.AddMessageFilter(helpFilter);
            }
        }
        /// <summary>
        /// Depends on showHelp from the latest SetHelpFilter call; if help was off nothing was
        /// installed and nothing is removed.
        /// </summary>
        public void RemoveHelpFilter()
        {
            if (showHelp)
            {
                Application.RemoveMessageFilter(helpFilter);
            }
        }
        /// <summary>
        /// Filter callback: forwards the topic id to the help manager, and checks showHelp again
        /// before doing so.
        /// </summary>
        private void helpFilter_DisplayHelpEvents(string topicid)
        {
            if (showHelp)
            {
                helpManager.ShowHelp(topicid);
            }
        }
        #endregion

        #region Retrieve View

        /// <summary>
        /// Extracts the function id, resolves or registers the ScreenData, then builds a screen
        /// only if the panel supports multi-proc or the channel does not. Example: channel
        /// IsMultiProc true, panel MultiProcSupported false, result null. It also returns null when
        /// registration fails, or when the ScreenData already holds a panel, because
        /// InstanciateNewScreen skips that case.
        /// </summary>
        public KernelInterfaces.Architecture.IScreen RetreiveUseOfScreen(string functionCallBufferXml)
        {
            KernelInterfaces.Architecture.IScreen result = null;

            string functionId = ExtractFunctionId(functionCallBufferXml);

            ScreenData screenData = SetViewByFunctionId(functionId);
            if (screenData != null && (screenData.MultiProcSupported || !isMultiProcSupportedDtm))
            {
                result = CreateScreen(screenData);
            }

            return result;

        }

        /// <summary>
        /// Reads forward to the first element named FDTFunctionCall and returns its namespaced
        /// functionId attribute. It throws if there is no such element, or if the element lacks the
        /// attribute in NS_FUNCTION_NAMESPACE.
        /// </summary>
        private string ExtractFunctionId(string functionCall)
        {
            XmlReader reader = Tools.Xml.Reading.CreateXmlReader(functionCall, true, true, true);

            string functionId = null;

            while (reader.Read())
            {
                // XmlReader.Name is the qualified name, so only an unprefixed FDTFunctionCall
                // element matches.
                if (reader.Name == "FDTFunctionCall")
                {
                    functionId = reader.GetAttribute("functionId", NS_FUNCTION_NAMESPACE);
                    break;
                }
            }
            if (functionId == null)
                throw new Exception("Unable to extract the functionId, from the functionCall buffer.");

            return functionId;
        }

        /// <summary>
        /// Unlike RetreiveUseOfScreen, this applies no multi-proc filter. The result is null when
        /// the panel id is unknown or its panel was already built.
        /// </summary>
        public KernelInterfaces.Architecture.IScreen RetreiveUseOfScreenByPanelId(string panelId)
        {
            ScreenData screenData = GetViewByPanelId(panelId);

            return CreateScreen(screenData);
        }

        private KernelInterfaces.Architecture.IScreen CreateScreen(ScreenData screenData)
        {
            return InstanciateNewScreen(screenData);
        }

        /// <summary>
        /// Wraps a freshly built panel in a GUIUserScreen only when the ScreenData has no panel
        /// yet. A second request for the same panel therefore yields null rather than a second
        /// screen.
        /// </summary>
        private IDomainScreen InstanciateNewScreen(ScreenData screenData)
        {
            IDomainScreen screen = null;

            if (screenData != null && screenData.Panel == null)
                screen = new GUIUserScreen(GetViewToDisplay(screenData));

            return screen;
        }


        /// <summary>
        /// When called from a thread other than the one owning creationThreadControl, that control
        /// is replaced by one created on the current thread, and the panel is then built on this
        /// thread.
        /// </summary>
        public IPanelContainer GetViewToDisplay(ScreenData screenData)
        {
            if (creationThreadControl.InvokeRequired)
            {
                creationThreadControl = new Control();
                creationThreadControl.CreateControl();
            }

            return GetGraphicalScreen(screenData);

        }

        /// <summary>
        /// Order matters: the panel must exist before culture and properties can reach
        /// screenData.Panel. Culture is applied next, and only panels without multi-proc support
        /// get the kernel, functional properties and dialog user data. Any panel already held by
        /// the ScreenData is replaced with a new instance.
        /// </summary>
        public IPanelContainer GetGraphicalScreen(ScreenData screenData)
        {
            PanelContainer rootPanel =  InitializeNewMultiProcPanel(screenData);

            ApplyCultureOnPanel(screenData);

            if (!screenData.MultiProcSupported)
            {
                MapFunctionalPropertiesToPanel(screenData);

                SetUserDataToDialogBox(screenData);
            }

            return rootPanel;
        }

		/// <summary>
		/// Returns the cached panel, or builds one through GetGraphicalScreen when the ScreenData
		/// exists but has no panel; returns null for an unknown id.
		/// </summary>
		public IPanelContainer GetPanel( string panelId )
		{
			ScreenData screenData = GetViewByPanelId(panelId);
			if(screenData == null)
				return null;

			IPanelContainer panel = screenData.Panel;
			if(panel == null)
			{
				//if module has not yet created the panel
				panel = GetGraphicalScreen(screenData);
			}

			return panel;
		}


        /// <summary>
        /// Instantiates the panel type by reflection and makes it the ScreenData's panel. It
        /// prefixes the help context to the panel Tag, gives functional panels the shared GUI tool,
        /// maps the widget tree, attaches the presenter to the messaging send/wait calls, and
        /// finally marks the screen linked.
        /// </summary>
        private PanelContainer InitializeNewMultiProcPanel(ScreenData screenData)
        {
            //If it's a preload DLL, we mustn't have link with the specific Panel internal Property
            //We only create a new instance of it.
            PanelContainer rootPanel = (PanelContainer)Tools.Reflection.Load.InstanciateByReflection(screenData.Assembly, screenData.FullTypeName);
            screenData.Panel = rootPanel;
            // GetHelpContextByPanelId returns "" when no response arrives, which leaves the Tag
            // unchanged. If Tag was null, the Tag becomes the help context alone.
            screenData.Panel.Tag = GetHelpContextByPanelId(screenData.Id) + screenData.Panel.Tag;
                 
            if( screenData.Panel is FunctionalPanel )
            {
                ((FunctionalPanel)screenData.Panel).SetGUITool( functionalPanelGUITool );
            }

            // Must run before IsLinked is set below, because MapPanelPropertiesToPanel does
            // nothing for a linked ScreenData.
            MapPanelPropertiesToPanel(screenData, screenData.Panel);

            // HMI Presenter operation
            screenData.Presenter = rootPanel.CreateHMIPresenter(screenData.Id);
            if(screenData.Presenter != null)
            {
                screenData.Presenter.sendUIRequestHandler += new GUILibraryInterfaces.UIPresenter.ISendUIRequestHandler(hmiuiMessaging.SendUIRequestAsync);
                screenData.Presenter.waitUIResponseHandler += new GUILibraryInterfaces.UIPresenter.IWaitUIResponseHandler(hmiuiMessaging.WaitUIResponseAsync);
                // Both messaging handlers are attached before Initialize, so the presenter can
                // reach the channel by the time it is given the screen's PS properties.
                screenData.Presenter.Initialize(screenData.GetPSProperties());
                screenData.Presenter.HelpManager = helpManager;
            }

            // After this, further MapPanelPropertiesToPanel calls on this ScreenData are skipped.
            screenData.IsLinked = true; // là pour des cas halfstack non prevus

            return rootPanel;
        }

        /// <summary>
        /// Relocalizes this panel, then recurses into the ScreenData of each referenced panel, all
        /// between one SuspendUI and ResumeUI pair on the parent. A ScreenData with no panel is
        /// skipped together with its referenced children.
        /// </summary>
        private void ApplyCultureOnPanel(ScreenData ScreenData)
        {
            if (ScreenData.Panel != null)
            {
                // Suspend processing of Layout logic.
                ScreenData.Panel.SuspendUI();

                // Force the localization.	
                // We have to launch the re-localisation localisation from the first control, because each control is a container
                // It is also possible to change the current propagate the culture initialisation. Then  we'll have to initialise the currrent culture before the first loading.
                ScreenData.Panel.ChangeUICulture(currentCulture);

                // We have to apply the culture from the parent panels to the children old culture could be replayed
                foreach (KeyValuePair<ReferencedPanelContainer, ScreenData> pair in ScreenData.ReferencedPanelsList)
                {
                    ApplyCultureOnPanel(pair.Value);
                }

                // Resume layout logic.
                ScreenData.Panel.ResumeUI();
            }
        }

        /// <summary>
        /// Concatenates without inserting a separator. Example: binDirectoryPath "X/" and assembly
        /// "P.dll" give "X/P.dll".
        /// </summary>
        private string GetAssemblyPath(string assembly)
        {
            StringBuilder path = new StringBuilder(binDirectoryPath); // Assembly cannot be dynamically loaded on a location mecha absolute
            path.Append(assembly);
            return path.ToString();
        }

        /// <summary>
        /// On a cache miss outside release mode, sends a registration request by panel id, using -1
        /// as the function id, and caches the new ScreenData under its owner module. On a hit it
        /// returns the cached entry. In release mode a miss falls to the else branch and returns
        /// null.
        /// </summary>
        public ScreenData GetViewByPanelId(string panelId)
        {
            ScreenData screenData = null;

            if (screensCollection.GetScreenData(panelId) == null && !isReleaseMode)
            {
                RegisterViewRsp registerViewRsp = GetRegisteredView(-1, panelId);

                if (registerViewRsp != null)
                {
                    ScreenData newScreenData = new ScreenData(registerViewRsp.OwnerUIModule, registerViewRsp.PanelId,
                                                              registerViewRsp.IsMultiProcPanel, GetAssemblyPath(registerViewRsp.AssemblyPath),
                                                              registerViewRsp.PanelFullNameType, registerViewRsp.IsDialogBox, registerViewRsp.IsEnabled, registerViewRsp.Visible, 
                                                              registerViewRsp.Configuration, null, null, this);
                    screensCollection.Add(newScreenData.OwnerUIModule, newScreenData);
                    screenData = newScreenData;
                }
            }

            else
            {
                screenData = screensCollection.GetScreenData(panelId);
            }

            return screenData;
        }


        /// <summary>
        /// A non-numeric id leaves TryParse's output at 0, so function id 0 is requested. The
        /// request carries an empty panel id, so the response's PanelId decides which cache entry
        /// is reused or created.
        /// </summary>
        public ScreenData SetViewByFunctionId(string strFunctionId)
        {
            ScreenData screenData;

            int functionId;
            int.TryParse(strFunctionId, out functionId);
            RegisterViewRsp registerViewRsp = GetRegisteredView(functionId, String.Empty);
            if (registerViewRsp == null)
                return null;

            if (screensCollection.GetScreenData(registerViewRsp.PanelId) == null)
            {
                // These are set before GetAssemblyPath runs below, so the new ScreenData's
                // assembly path uses this response's bin directory. Both values then stay in
                // effect for later lookups by panel id.
                binDirectoryPath = registerViewRsp.BinaryPath;
                dtmDomainId = registerViewRsp.DomainId;

                ScreenData newScreenData = new ScreenData(registerViewRsp.OwnerUIModule, registerViewRsp.PanelId,
																registerViewRsp.IsMultiProcPanel, GetAssemblyPath(registerViewRsp.AssemblyPath),
                    registerViewRsp.PanelFullNameType, registerViewRsp.IsDialogBox, registerViewRsp.IsEnabled, registerViewRsp.Visible,
                    registerViewRsp.Configuration, null, null, this);

                screensCollection.Add(newScreenData.OwnerUIModule, newScreenData);
                screenData = newScreenData;
            }
            else
            {
                screenData = screensCollection.GetScreenData(registerViewRsp.PanelId);
            }
            
            return screenData;
        }
        #endregion

        #region Release View

        /// <summary>
        /// Release mode is set first so that no lookup made during teardown registers a new view.
        /// The first pass sends each dialog result, releases presenters, unregisters views,
        /// detaches handlers and releases each ScreenData. The second pass disposes them only after
        /// all have been released. The cache and messaging are cleared only if at least one screen
        /// was cached.
        /// </summary>
        public void Release()
        {
            bool isThereScreenOpened = false;
            
            isReleaseMode = true;


            //Liberation des objets de chaque écran (1er passage)
            foreach (KeyValuePair<string, ScreenData> pair in screensCollection)
            {
                isThereScreenOpened = true;

                if (pair.Value.Presenter != null)
                {
                    // Dialog-box entries with a presenter must hold a PSDialogBoxGeneric panel,
                    // otherwise the cast throws. Multi-proc dialogs hand their result to the
                    // presenter, while the others send it through a blocking SetDialogResult
                    // message.
                    if (pair.Value.IsDialogBox && pair.Value.MultiProcSupported)
                    {
                        pair.Value.Presenter.SetInfo("DialogResult", (object[])((PSDialogBoxGeneric)pair.Value.Panel).Result);
                    }
                    else if (pair.Value.IsDialogBox)
                    {
                        SetDialogResult(pair.Value.Id, (object[])((PSDialogBoxGeneric)pair.Value.Panel).Result);
                    }
                    // Runs after the dialog result has been delivered, so the presenter is still
                    // alive while its result is read and sent.
                    pair.Value.Presenter.Release();
                }
                
                // Sends an unregister request with function id -1 for this entry's key and blocks
                // until it is answered; the returned response is ignored.
                ReleaseRegisteredView(-1, pair.Key);

                if (pair.Value.Presenter != null)
                {
                    // Fresh delegates detach the handlers attached in InitializeNewMultiProcPanel,
                    // because delegate equality compares target and method.
                    pair.Value.Presenter.sendUIRequestHandler -= new GUILibraryInterfaces.UIPresenter.ISendUIRequestHandler(hmiuiMessaging.SendUIRequestAsync);
                    pair.Value.Presenter.waitUIResponseHandler -= new GUILibraryInterfaces.UIPresenter.IWaitUIResponseHandler(hmiuiMessaging.WaitUIResponseAsync);
                }
                //Disposing the screen
                pair.Value.Release();
            }

            //Disposing pannel Object (2nd pass)
            foreach (KeyValuePair<string, ScreenData> pair in screensCollection)
            {
                pair.Value.Dispose();
            }

            if (isThereScreenOpened)
            {
                // Clear the HMI Manager cache
                screensCollection.Clear();

                // lib UI finalized
                hmiuiMessaging.DtmEventOccured -= new KernelInterfaces.Techno.DtmEventOccuredEventHandler(OnSpecificEventOccuredFromDtm);
                hmiuiMessaging.Release();
            }
        }
        #endregion

        #region UI Service Request/Response

        /// <summary>
        /// Sends the request and blocks in WaitUINoComResponseAsync, then reads the dictionary from
        /// the first response. It returns null when the wait yields no response array.
        /// </summary>
        private Dictionary<string, object> RetreiveFunctionnalProperties(string panelId)
        {
            Dictionary<string, object> dico = null;

            IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendUIRetreiveFunctionnalProperties(panelId);

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUINoComResponseAsync(this, waitUIResponseEvent);
            if (responses != null)
                dico = ((GetListFunctionnalPropertiesRsp)responses[0]).FunctionalPropertiesDico;

            return dico;
        }

        /// <summary>
        /// Blocks until the other side answers so that, in Release, the dialog result is delivered
        /// before the presenter is released; the response itself is discarded.
        /// </summary>
        private void SetDialogResult(string panelId, object[] dialogResult)
        {
            IAsyncResult waitUIResponseEvent = hmiuiMessaging.SetDialogResult(panelId, dialogResult);

            hmiuiMessaging.WaitUINoComResponseAsync(this, waitUIResponseEvent);
        }

        /// <summary>
        /// Same send-then-block pattern as RetreiveFunctionnalProperties; the result is null when
        /// no response array comes back.
        /// </summary>
        private object[] RetreiveUserData(string panelId)
        {
            object[] userData = null;
            IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendRetreiveUserData(panelId);

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUINoComResponseAsync(this, waitUIResponseEvent);
            if (responses != null)
                userData = ((GetUserDataRsp)responses[0]).UserData;

            return userData;
        }

        /// <summary>
        /// Returns null unless the first response is a GetHelpDataRsp. Otherwise it returns four
        /// entries in fixed order: file path, help navigator, help context and MIME type.
        /// </summary>
        public object[] RetreiveHelpData(string deviceID)
        {

            object[] result = null;
            IAsyncResult waitHelpResponseEvent = hmiuiMessaging.SendRetreiveHelpData(deviceID);

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUIResponseAsync(this, waitHelpResponseEvent);
            if (responses != null && responses.Length>0 && responses[0] is GetHelpDataRsp)
            {
                GetHelpDataRsp rspHelp = (GetHelpDataRsp)responses[0];
                result = new object[4] {rspHelp.FilePath, rspHelp.HelpNavigator, rspHelp.HelpContext,rspHelp.MimeType};
            }
            return result;
        }
        /// <summary>
        /// Casts the first response to GetFromExtraDataPMRsp whenever a response array is returned;
        /// the result is null only when there is none.
        /// </summary>
        public object GetFromExtraDataPM(string attributeFullPath)
        {

            object result = null;
            IAsyncResult waitHelpResponseEvent = hmiuiMessaging.SendGetFromExtraDataPM(attributeFullPath);

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUIResponseAsync(this, waitHelpResponseEvent);
            if (responses != null)
            {
                result = ((GetFromExtraDataPMRsp)responses[0]).AttributeValue; 
            }
            return result;
        }
        /// <summary>
        /// Yields false unless the first response is a GetShowHelpRsp carrying true.
        /// </summary>
        public bool GetShowHelp()
        {
            bool result = false;
            IAsyncResult waitHelpResponseEvent = hmiuiMessaging.SendRetreiveShowHelpData();

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUIResponseAsync(this, waitHelpResponseEvent);
            if (responses != null && responses.Length>0 && responses[0] is GetShowHelpRsp)
            {
                GetShowHelpRsp rsp = (GetShowHelpRsp)responses[0];

                result = rsp.ShowHelp;
            }
            return result;
        }
        /// <summary>
        /// Defaults to "", which InitializeNewMultiProcPanel prepends to the panel Tag.
        /// </summary>
        public string GetHelpContextByPanelId(string panelId)
        {
            string helpContextbyPanelId = "";
            IAsyncResult waitHelpResponseEvent = hmiuiMessaging.SendGetHelpContextByPanelId(panelId);
            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUIResponseAsync(this, waitHelpResponseEvent);
            if (responses != null){
                GetHelpContextByPanelIdRsp rspHelp= ((GetHelpContextByPanelIdRsp)responses[0]);
                helpContextbyPanelId = rspHelp.HelpContext;
            }
                        
            return helpContextbyPanelId;

        }
        /// <summary>
        /// Two lookup forms are used: function id -1 with a panel id (GetViewByPanelId), or a
        /// function id with an empty panel id (SetViewByFunctionId). A first response of any other
        /// type yields null.
        /// </summary>
        private RegisterViewRsp GetRegisteredView(int uiFunctionId, string panelId)
        {
            IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendUIViewRequestAsync(panelId, uiFunctionId);

            KernelInterfaces.Techno.UiResponseMessage[] responses = hmiuiMessaging.WaitUIResponseAsync(this, waitUIResponseEvent);

            // BUG - !! choix arbitraire pour contourner un bug 
            if (responses[0] is RegisterViewRsp)
                return (RegisterViewRsp)responses[0];
            else
                return null;
        }

        /// <summary>
        /// Blocks for the reply and casts its first element.
        /// </summary>
        private UnRegisterViewRsp ReleaseRegisteredView(int uiFunctionId, string panelId)
        {
            IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendUIReleaseViewRequestAsync(panelId, uiFunctionId); // UIFunctionCall

            return (UnRegisterViewRsp)hmiuiMessaging.WaitUIResponseAsync(this, waitUIResponseEvent)[0];
        }

        /// <summary>
        /// Sends nothing and returns null when the action has no synchronous service id, in which
        /// case ExecuteAction notifies no panel.
        /// </summary>
        private ExecuteSyncActionRsp ExecuteSyncAction(string eventName, ActionProperty action)
        {
            ExecuteSyncActionRsp result = null;
            if (!String.IsNullOrEmpty(action.SynchronousServiceId))
            {
                IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendUIExecuteSyncAction(eventName, action.SynchronousServiceId, null);
                result = (ExecuteSyncActionRsp)hmiuiMessaging.WaitUIResponseAsync(this, waitUIResponseEvent)[0];
            }

            return result;
        }

        /// <summary>
        /// Sends only when an asynchronous service id is set. Completion arrives later as a
        /// "UIDtmAsyncResponseEvent" event, and the immediate response is only returned.
        /// </summary>
        private OnExecuteAsyncActionRsp ExecuteAsyncAction(string eventName, ActionProperty action, Delegate Del)
        {
            OnExecuteAsyncActionRsp result = null;
            if (!String.IsNullOrEmpty(action.AsynchronousServiceId))
            {
                IAsyncResult waitUIResponseEvent = hmiuiMessaging.SendUIExecuteAsyncAction(eventName, action.SynchronousServiceId, action.AsynchronousServiceId, null);
                result = (OnExecuteAsyncActionRsp)hmiuiMessaging.WaitUIResponseAsync(this, waitUIResponseEvent)[0];
            }

            return result;
        }
        #endregion

        #region HMIManagerIntepreter Members

        /// <summary>
        /// Acts only for panel ids cached as dialog boxes. It fetches user data by round trip and
        /// passes it on only if the cached panel exists and is a PSDialogBoxGeneric; otherwise the
        /// fetched data is dropped.
        /// </summary>
        public void SetUserDataToDialogBox(ScreenData screenData)
        {
            string panelId = screenData.Id;

            if (IsDialogBox(panelId))
            {
                object[] userData = RetreiveUserData(panelId);
                if ((screensCollection.GetScreenIdsList()[panelId].Panel != null) && (typeof(PSDialogBoxGeneric).IsAssignableFrom(screensCollection.GetScreenIdsList()[panelId].Panel.GetType())))
                    ((PSDialogBoxGeneric)screensCollection.GetScreenIdsList()[panelId].Panel).SetUserData(userData);
            }
        }

        /// <summary>
        /// An id missing from the cache counts as not a dialog box.
        /// </summary>
        public bool IsDialogBox(string panelId)
        {
            bool isdialogbox = false;
            if (screensCollection.GetScreenIdsList().ContainsKey(panelId))
                isdialogbox = screensCollection.GetScreenIdsList()[panelId].IsDialogBox;
            return isdialogbox;
        }

        //Get the Functional Properties from DTM and set them to the Panel
        private void MapFunctionalPropertiesToPanel(ScreenData rootPanel)
        {
            Dictionary<string, object> functionalPropertiesList = RetreiveFunctionnalProperties(rootPanel.Id);

            // The dictionary must be non-null and contain "KERNEL"; otherwise this line throws.
            rootPanel.Panel.SetKernel((ArchitectureLayer.Architecture.IKernel)functionalPropertiesList["KERNEL"]);

            if (!String.IsNullOrEmpty(rootPanel.Configuration))
                rootPanel.Panel.SetConfiguration(rootPanel.Configuration);

            foreach (KeyValuePair<string, object> pair in functionalPropertiesList)
            {
                string funcPropName = pair.Key;
                // Suffixed keys are collapsed, for example "UNREGISTER_CLIENT#3" becomes
                // "UNREGISTER_CLIENT". The UNREGISTER test comes first because such keys also
                // contain "REGISTER_CLIENT#". Several suffixed keys can map to the same name, and
                // each is applied in turn.
                if (funcPropName.Contains("UNREGISTER_CLIENT#"))
                {
                    funcPropName = "UNREGISTER_CLIENT";
                }
                else if (funcPropName.Contains("REGISTER_CLIENT#"))
                {
                    funcPropName = "REGISTER_CLIENT";
                }

                rootPanel.Panel.ApplyProperty(funcPropName, pair.Value);
            }
        }

        /// <summary>
        /// Depth-first walk of the control tree. Widgets get attribute links, action controls get
        /// the ScreenData as their action subscriber, and one control can be both. A
        /// ReferencedPanelContainer stops the descent and has its target panel loaded into it
        /// instead.
        /// </summary>
        private void MapPanelPropertiesToPanel(ScreenData rootPanel, Control control)
        {
            if( !rootPanel.IsLinked ) // car on ne boucle pas sur celles deja lié dans ce cas
            {
                if (control is IWidgetControl)
                    SubscribePropertiesToAttributes(rootPanel, control as IWidgetControl);

                if (control is IActionsControl)
                    ((IActionsControl)control).SetActionSubscriber(rootPanel);
				
                //Charge le 1er et recensement les panels sous jacent, si y en a pas, le fait en recursif
                if (control is ReferencedPanelContainer)
                {
                    // The container's own children are not walked here; the panel placed inside is
                    // mapped through its own ScreenData.
                    ParseReferencedPanelContainer(rootPanel, control as ReferencedPanelContainer);
                }
                else //Recensement en cours de tous les ReferencedPanelContainers
                {
                    foreach (Control childControl in control.Controls )
                    {
                        MapPanelPropertiesToPanel(rootPanel, childControl);
                    }
                }
            }
        }

        /// <summary>
        /// Registers the ScreenData as the widget's property subscriber, then links each property
        /// with a non-empty attribute name after substituting placeholders. Example: "{moduleId}.T"
        /// with owner "M1" gives "M1.T". A null dtmDomainId makes Replace delete "{domainId}".
        /// </summary>
        private void SubscribePropertiesToAttributes(ScreenData rootPanel, IWidgetControl widget)
        {
            widget.SetPropertiesSubscriber(rootPanel);
            foreach (KeyValuePair<string, GUILibraryInterfaces.Common.PropertyModel> property in widget.GetAttributesPropertiesList())
            {
                // Association du widget avec l'attribut ou la variable du Process Manager
                string attributeName = property.Value.AttributeName;
                if( !String.IsNullOrEmpty(attributeName) ) // Car lors de la création de widget, on link forcement sur null , puis dans le subscribe on boucle sur les property del' Ipanel et on relink
                {
                    attributeName = attributeName.Replace("{moduleId}", rootPanel.OwnerUIModule).Replace("{domainId}", this.dtmDomainId);
                    rootPanel.CreateWidgetPropertyLink(new WidgetProperty(widget, property.Key), attributeName);
                }
            }
        }

        /// <summary>
        /// Sync actions block for the result and notify the nearest PanelContainer ancestor. Async
        /// actions record the launcher and return, and completion is handled in
        /// OnEventAsyncExecuteActionFinished. Other action types do nothing. widgetActions must be
        /// a Control.
        /// </summary>
        public void ExecuteAction(IActionsControl widgetActions, string eventName, ActionProperty action)
        {
            if (action.ActionType == GUILibraryInterfaces.Common.ActionType.Sync)
            {
                ExecuteSyncActionRsp result = ExecuteSyncAction(eventName, action);
                if (result != null)
                {
                    // The widget must sit inside some PanelContainer; otherwise parentPanel is
                    // null and the next call throws.
                    PanelContainer parentPanel = FindParentPanelContainer((Control)widgetActions);
                    parentPanel.NotifySynchronousActionFinished(widgetActions, eventName, result.SynchronousServiceId, (object[])result.SyncResult);
                }
            }
            else if (action.ActionType == GUILibraryInterfaces.Common.ActionType.Async)
            {
                // Keyed by event name, so one launcher is pending per event, and relaunching
                // before completion replaces the earlier widget.
                actionLaunchers[eventName] = widgetActions;
                ExecuteAsyncAction(eventName, action, null);
            }
        }

        /// <summary>
        /// Looks up and removes the launcher before notifying, so a second completion for the same
        /// trigger finds nothing and is ignored.
        /// </summary>
        public void OnEventAsyncExecuteActionFinished(OnAsyncActionEvent eventMessage)
        {
            IActionsControl widgetParams;
            if (!actionLaunchers.TryGetValue(eventMessage.EventTrigger, out widgetParams))
                return; // a launch of the same event that was already notified
            actionLaunchers.Remove(eventMessage.EventTrigger);

            PanelContainer parentPanel = FindParentPanelContainer((Control)widgetParams);
            parentPanel.NotifyAsynchronousActionFinished(widgetParams, eventMessage.EventTrigger, eventMessage.AsynchronousServiceId, (object[])eventMessage.AsyncResult, eventMessage.SynchronousServiceId, (object[])eventMessage.SyncResult);
        }
        
        /// <summary>
        /// Walks up the Parent chain starting from the control's parent, so the control itself is
        /// not tested; returns null at the top.
        /// </summary>
        private static PanelContainer FindParentPanelContainer(Control control)
        {
            PanelContainer parentPanel = null;
            if (control.Parent != null)
            {
                if (control.Parent is PanelContainer)
                    parentPanel = (PanelContainer)control.Parent;
                else
                    parentPanel = FindParentPanelContainer(control.Parent);
            }
            return parentPanel;
        }

        /// <summary>
        /// Null until SetViewByFunctionId has processed a response.
        /// </summary>
        public object GetFullAbsoluteBinPath()
        {
            return this.binDirectoryPath;
        }

        /// <summary>
        /// Ensures this owner has a virtual root ScreenData with id
        /// "&lt;owner&gt;|VIRTUAL_REFERENCED_ROOT_PANEL", for example
        /// "M1|VIRTUAL_REFERENCED_ROOT_PANEL". It then builds a child virtual entry for the
        /// container and, if the container is not yet registered under the root, registers it,
        /// records the user and loads the referenced panel. If the container is already registered,
        /// the new child is discarded.
        /// </summary>
        public void GetReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer)
        {
            ScreenData rootVirtualScreenData = null;
            // The first branch covers an owner with no cached screens; the second covers an owner
            // known through other screens but still lacking its virtual root.
            if (!screensCollection.ContainsKey(uiOwner))
            {
                rootVirtualScreenData = new ScreenData(uiOwner, uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL, false, "", "", false, false, false, "", null, null, this);
                screensCollection.Add(uiOwner, rootVirtualScreenData);
            }
            else
            {
                // It's the case of multilevel GetReferencedPanel called. We have the UIPANEL but maybe not the ScreenData in HMI manager ScreenData Collection ...
                if (!screensCollection.GetScreensByUIOwner(uiOwner).ContainsKey(uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL))
                {
                    rootVirtualScreenData = new ScreenData(uiOwner, uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL, false, "", "", false, false, false, "", null, null, this);
                    screensCollection.Add(uiOwner, rootVirtualScreenData);
                }
            }

            rootVirtualScreenData = screensCollection.GetScreensByUIOwner(uiOwner)[uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL];

            // Numbered from the root's current count, for example two registered containers give
            // "VIRTUAL_CHILD_REFERENCED_PANEL#3".
            string childVirtualPanelId = VIRTUAL_CHILD_REFERENCED_PANEL + "#" + (rootVirtualScreenData.ReferencedPanelsList.Count + 1).ToString();

            ScreenData childVirtualScreenData = new ScreenData(uiOwner, childVirtualPanelId, false, "", "", false, false, false, "", referencedPanelContainer, rootVirtualScreenData, this);

            //Add the referenced panel to the List
            if (!rootVirtualScreenData.ReferencedPanelsList.ContainsKey(referencedPanelContainer))
            {
                rootVirtualScreenData.ReferencedPanelsList.Add(referencedPanelContainer, childVirtualScreenData);
                rootVirtualScreenData.AddUser(childVirtualScreenData.OwnerUIModule, childVirtualScreenData.Id);

                ParseReferencedPanelContainer(childVirtualScreenData, referencedPanelContainer);
            }
        }

        /// <summary>
        /// Acts only if the owner is cached, the container has a child, the virtual root exists and
        /// the container is registered under it. It then clears the container's layout, detaches
        /// the loaded panels, and removes the registration and the user record from the root.
        /// </summary>
        public void ReleaseReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer)
        {
            if (screensCollection.ContainsKey(uiOwner))
                if (referencedPanelContainer.HasChild())
                    if (screensCollection.GetScreensByUIOwner(uiOwner).ContainsKey(uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL))
                    {
                        ScreenData rootVirtualScreenData = screensCollection.GetScreensByUIOwner(uiOwner)[uiOwner + "|" + VIRTUAL_REFERENCED_ROOT_PANEL];

                        if (rootVirtualScreenData.ReferencedPanelsList.ContainsKey(referencedPanelContainer))
                        {
                            ScreenData childVirtualScreenData = rootVirtualScreenData.ReferencedPanelsList[referencedPanelContainer];

                            // On libere tout les controles vers les fils
                            referencedPanelContainer.DestroyLayout();

                            // Release the layouts UI
                            DetachThePreloadedPanels(childVirtualScreenData);

                            // On prévient la racine que ce panel n'existe plus pour lui
                            if (rootVirtualScreenData.ReferencedPanelsList.ContainsKey(referencedPanelContainer))
                            {
                                rootVirtualScreenData.ReferencedPanelsList.Remove(referencedPanelContainer);
                                rootVirtualScreenData.RemoveUser(uiOwner, childVirtualScreenData.Id);
                            }
                        }
                    }
        }

        /// <summary>
        /// For each referenced child: a shared instance, which has no original panel, is detached
        /// and marked free when its user record is removed, so ParseReferencedPanelContainer can
        /// reuse it; a copy is detached recursively and its list cleared. Then panelData itself is
        /// deregistered from its original if it is a copy, or unparented and marked free if not.
        /// Finally its own list is cleared.
        /// </summary>
        private void DetachThePreloadedPanels(ScreenData panelData)
        {
            foreach (KeyValuePair<ReferencedPanelContainer, ScreenData> pair in panelData.ReferencedPanelsList)
            {
                ScreenData childPanelData = pair.Value;

                if (childPanelData.OriginalPanel == null)
                {
                    // We call remove user anyway (we removed child in the next code) otherwise, the DLL is still loaded in the AppDomain after the release giving
                    // rise to a weird memory increase every time the preview window is updated (interaction)...
                    if (childPanelData.RemoveUser(panelData.OwnerUIModule, panelData.Id))
                    {
                        // Suppresion en duplex du parent et de l'enfant
                        // si la visi n'était pas sauvegardé, on mémorise la visibilité
                        bool visi = childPanelData.Panel.Visible;
                        childPanelData.Panel.Parent = null;
                        childPanelData.Panel.Visible = visi;

                        // On indique que cette instance est dispo
                        childPanelData.InstanceIsUsed = false;
                    }
                }
                else
                {
                    // fin liason encore en phase de construction
                    // on détruit tous les sous fils
                    DetachThePreloadedPanels(childPanelData);
                    // on supprime la référence au parent sur cet enfant pour qu'il n'y ait plus de liens dans tous les sens
                    childPanelData.ReferencedPanelsList.Clear();
                }
            }

            //      si ce panel est un enfant et qu'on le libere , on enleve le lien du parent et lui meme
            ScreenData originalPanel = panelData.OriginalPanel;

            if (originalPanel != null)
            {
                originalPanel.RemoveUser(panelData.OwnerUIModule, panelData.Id);
            }
            else
            {
                if (panelData.Panel != null)
                    panelData.Panel.Parent = null;
                panelData.InstanceIsUsed = false;
            }

            panelData.ReferencedPanelsList.Clear();
        }

        /// <summary>
        /// Loads the panel named by the container. The first use takes the shared ScreenData and
        /// marks it in use, while a later use builds a copy of the same type. Either way the result
        /// is registered under rootPanel, docked to fill and added to the container. An unknown
        /// panel id leaves the container untouched.
        /// </summary>
        public void ParseReferencedPanelContainer(ScreenData rootPanel, ReferencedPanelContainer referencedPanelContainer)
        {
			string panelId = referencedPanelContainer.PSReferencedPanelId.identifierPanel;

            ScreenData childPanelData = LoadPanelData(panelId);
            
            if (childPanelData != null )
            { 
                //Si c'est le premier panel linkable
                ScreenData childPanel = null;
                if (!childPanelData.InstanceIsUsed)
                {
                    childPanel = childPanelData;
                    childPanelData.InstanceIsUsed = true;
                    childPanelData.AddUser(rootPanel.OwnerUIModule, rootPanel.Id);
                }
                else
                {//Alors c'est le 2eme panel donc on va créer une nouvelle instance

                    // Get the pannel type from childpanel id
                    System.Type childType = childPanelData.Panel.GetType();

                    // Read before AddUser below. Example: "P1" with a UsersListCount of 2 gives
                    // "P1#ReferencedPanel#2".
                    panelId = panelId + REFERENCED_PANEL_TAG + childPanelData.UsersListCount.ToString();

                    // Created from the shared instance's assembly by full type name; "as" yields
                    // null if the type is not a PanelContainer. This copy only goes through the
                    // widget mapping below, not InitializeNewMultiProcPanel.
                    PanelContainer panelContainerManual = childType.Assembly.CreateInstance(childType.FullName) as PanelContainer;

                    // Création
                    childPanel = new ScreenData(rootPanel.OwnerUIModule, panelId, false,
						childType.Assembly.GetName().ToString(),
						childType.FullName, childPanelData.IsDialogBox, childPanelData.IsEnabled,
						childPanelData.Visible, childPanelData.Configuration, panelContainerManual, childPanelData, this);


                	childPanelData.AddUser(rootPanel.OwnerUIModule, panelId);

                    // charge toutes les infos du panel instanciable ( dont le linkPanel legacy ..)
                    MapPanelPropertiesToPanel(childPanel, childPanel.Panel);
                }

                // Dictionary.Add throws if this container is already registered under rootPanel.
                rootPanel.ReferencedPanelsList.Add(referencedPanelContainer, childPanel);

                childPanel.Panel.Dock = DockStyle.Fill;
                childPanel.Panel.Margin = Padding.Empty;

                // The size is copied before adding, so the container takes the panel's own size
                // and the Fill dock then keeps the panel matched to it.
                if (referencedPanelContainer.Controls.Count == 0)
                {
                    referencedPanelContainer.Size = childPanel.Panel.Size;
                    referencedPanelContainer.Controls.Add(childPanel.Panel);
                }
                else
                {
                    throw new Exception("GUIManager: a referenced panel is already added - Call ReleaseReferencedPanel before the GetReferencedPanel");
                }
            }
        }

        /// <summary>
        /// Takes the cached ScreenData or registers one by panel id, then builds its panel if
        /// missing. Returns null for an unknown id, which LoadPanelData_Internal accepts.
        /// </summary>
        private ScreenData LoadPanelData(string panelId)
        {
            ScreenData childPanelData = screensCollection.GetScreenData(panelId);
            if (childPanelData == null)
            {
                childPanelData = GetViewByPanelId(panelId);
            }
            LoadPanelData_Internal(childPanelData);
            return childPanelData;
        }

        /// <summary>
        /// Same build sequence as GetGraphicalScreen, but guarded so a ScreenData whose panel
        /// already exists is reused instead of rebuilt.
        /// </summary>
        private void LoadPanelData_Internal(ScreenData screenData)
        {
            if (screenData != null && screenData.Panel == null)
            {
                InitializeNewMultiProcPanel(screenData);

                ApplyCultureOnPanel(screenData);

                if (!screenData.MultiProcSupported)
                {
                    MapFunctionalPropertiesToPanel(screenData);

                    SetUserDataToDialogBox(screenData);
                }
            }

        }
        #endregion

        #region Events management

        /// <summary>
        /// Messages with a null PanelId are global: only an HMILocaleEventMessage is handled, by
        /// its RequestType, and unknown request types are ignored. Other messages go to their
        /// cached screen and are dropped if the screen is unknown or has no presenter.
        /// </summary>
        public void OnSpecificEventOccuredFromDtm(KernelInterfaces.Techno.UiEventMessage[] eventMessages)
        {
            for (ushort i = 0; i < eventMessages.Length; i++)
            {
                KernelInterfaces.Techno.UiEventMessage eventMessage = eventMessages[i];

                if (eventMessage.PanelId == null)
                {
                    if (eventMessage.GetType() == typeof(HMILocaleEventMessage))
                    {
                        string GlobalEventTrigger = ((HMILocaleEventMessage)eventMessage).RequestType;

                        switch (GlobalEventTrigger)
                        {
                            case "suspendUIEvent":
                                SupendUI();
                                break;
                            case "resumeUIEvent":
                                ResumeUI();
                                break;
                                   
                            case "RemoveScreenCollectionFromUIOwner":
                                string uiOwner = ((HMILocaleEventMessage)eventMessage).Message;
                                screensCollection.RemoveUIOwner(uiOwner);
                                break;
                            case "changeUICultureEvent":
                                // Value must be a culture name; GetCultureInfo throws
                                // CultureNotFoundException for an unknown one.
                                CultureInfo newCulture = CultureInfo.GetCultureInfo(((HMILocaleEventMessage)eventMessage).Value);
                                ChangeUICulture(newCulture);
                                break;

                            case "UIDtmAsyncResponseEvent":
                                OnEventAsyncExecuteActionFinished((OnAsyncActionEvent)eventMessage);
                                break;

                        }
                    }
                    continue;
                }
                ScreenData screenData = screensCollection.GetScreenData(eventMessage.PanelId);

                if (screenData != null)
                {
                    if (screenData.Presenter != null)
                    {
                        // Linked-property notifications update the ScreenData's linked data; every
                        // other message is passed to the presenter on its own.
                        if (eventMessage.GetType() == typeof(NotificationLinkedPropertyChanged))
                        {
                            NotificationLinkedPropertyChanged npc = (NotificationLinkedPropertyChanged)eventMessage;
                            screenData.LinkedDataHasChanged(npc.PropertyName, npc.PropertyValue);
                        }
                        else
                        {
                            screenData.Presenter.SetMessagesFromExternal(new KernelInterfaces.Techno.UiEventMessage[] { eventMessage });
                        }
                    }
                }
            }
        }
        #endregion

        #region Multilingual

        /// <summary>
        /// CultureInfo defines no == operator, so != compares references. GetCultureInfo returns
        /// cached instances, so the same name sent twice skips the work. Only the calling thread's
        /// UI culture is set, and every built panel is relocalized between SuspendUI and ResumeUI
        /// before the new culture is stored.
        /// </summary>
        public void ChangeUICulture(CultureInfo newCulture)
        {
            if (currentCulture != newCulture)
            {

                Thread.CurrentThread.CurrentUICulture = newCulture;
                foreach (KeyValuePair<string, ScreenData> pair in screensCollection)
                {
                    IUICulture screenPanel = pair.Value.Panel;

                    if (screenPanel !=null)
                    {
                        screenPanel.SuspendUI();
                        screenPanel.ChangeUICulture(newCulture);
                        screenPanel.ResumeUI();
                    }
                }
                currentCulture = newCulture;
            }
        }

        /// <summary>
        /// Suspends every built panel in the cache; these calls are paired with ResumeUI through
        /// the "suspendUIEvent" and "resumeUIEvent" events.
        /// </summary>
        public void SupendUI()
        {
            foreach (KeyValuePair<string, ScreenData> pair in screensCollection)
            {
                IUICulture screenPanel = pair.Value.Panel;

                if (screenPanel != null)
                {
                    screenPanel.SuspendUI();
                }
            }
        }

        public void ResumeUI()
        {
            foreach (KeyValuePair<string, ScreenData> pair in screensCollection)
            {
                IUICulture screenPanel = pair.Value.Panel;
               
                if (screenPanel != null)
                {
                    screenPanel.ResumeUI();
                }
            }
        }

        #endregion

        #region Panel properties management

        /// <summary>
        /// Goes through GetPanel, so setting visibility on a panel that has not been built yet
        /// builds it first.
        /// </summary>
        public void ChangePanelVisibility(string panelId, bool visible)
        {
            IPanelContainer screenPanel = GetPanel(panelId);

            if (screenPanel != null)
            {
                screenPanel.Visible = visible;
            }
        }

        /// <summary>
        /// Always stores the requested state, but the panel ends up enabled only when enable and
        /// panelsEnabled are both true. Example: panelsEnabled false with enable true leaves
        /// IsEnabled true and the panel disabled.
        /// </summary>
        private void ApplyPanelEnabledState(ScreenData screenData, bool enable)
        {
            screenData.IsEnabled = enable;

            if (screenData.Panel != null)
            {
                // check if panels are enabled at global level
                if (panelsEnabled)
                {
                    screenData.Panel.Enabled = enable;
                }
                else
                {
                    screenData.Panel.Enabled = panelsEnabled;
                }
            }
        }

        /// <summary>
        /// Unknown ids are ignored, and no panel is built here.
        /// </summary>
        public void ChangePanelEnableState(string panelId, bool enable)
        {
            if (screensCollection.GetScreenIdsList().ContainsKey(panelId))
            {
                ScreenData screenData = screensCollection.GetScreenIdsList()[panelId];
                ApplyPanelEnabledState(screenData, enable);
            }
        }

        /// <summary>
        /// The flag is set first so each panel is evaluated with it. Every ScreenData's own state
        /// is overwritten with the same value, so true also re-enables panels that were disabled
        /// one by one.
        /// </summary>
        public void ChangeAllPanelsState(bool enable)
        {
            panelsEnabled = enable;

            foreach (ScreenData screenData in screensCollection.GetScreenIdsList().Values)
            {
                ApplyPanelEnabledState(screenData, enable);
            }
        }

        /// <summary>
        /// Like ChangePanelVisibility, this builds the panel if needed; unknown ids do nothing.
        /// </summary>
        public void ChangeCanBeClosedStatus(string panelId, bool canBeClosed)
        { 
            IPanelContainer screenPanel = GetPanel(panelId);

            if (screenPanel != null)
            {
                screenPanel.CanBeClosed = canBeClosed;
            }

        }

        /// <summary>
        /// Returns false for an unknown id; a known but unbuilt panel is built to answer.
        /// </summary>
        public bool GetCanBeClosedStatus(string panelId)
        {
            bool canBeClosed = false;

            IPanelContainer screenPanel = GetPanel(panelId);

            if (screenPanel != null)
            {
                canBeClosed = screenPanel.CanBeClosed;
            }

            return canBeClosed;
        }

        /// <summary>
        /// Builds the panel if needed; unknown ids do nothing.
        /// </summary>
        public void ChangeDisplayWarningBeforeClosingStatus(string panelId, bool displayWarningBeforeClosing)
        {
            IPanelContainer screenPanel = GetPanel(panelId);

            if (screenPanel != null)
            {
                screenPanel.DisplayWarningBeforeClosing = displayWarningBeforeClosing;
            }
        }

        /// <summary>
        /// Returns false for an unknown id.
        /// </summary>
        public bool GetDisplayWarningBeforeClosingStatus(string panelId)
        {
            bool displayWarningBeforeClosing = false;

            IPanelContainer screenPanel = GetPanel(panelId);

            if (screenPanel != null)
            {
                displayWarningBeforeClosing = screenPanel.DisplayWarningBeforeClosing;
            }

            return displayWarningBeforeClosing;
        }

        #endregion

        #region FunctionalPanelGUIHandler

        /// <summary>
        /// Placed between the panel id and the user count in the ids of referenced-panel copies.
        /// </summary>
        public const string REFERENCED_PANEL_TAG = "#ReferencedPanel#";
        /// <summary>
        /// Suffix of the per-owner virtual root id "&lt;owner&gt;|VIRTUAL_REFERENCED_ROOT_PANEL".
        /// </summary>
        public const string VIRTUAL_REFERENCED_ROOT_PANEL = "VIRTUAL_REFERENCED_ROOT_PANEL";
        /// <summary>
        /// Prefix of child virtual ids, followed by "#" and a 1-based number.
        /// </summary>
        public const string VIRTUAL_CHILD_REFERENCED_PANEL = "VIRTUAL_CHILD_REFERENCED_PANEL";
		
        private FunctionalPanelGUITool functionalPanelGUITool;
        /// <summary>
        /// Handed to each FunctionalPanel through SetGUITool; it forwards four panel operations to
        /// the manager. Unload drops the back-reference, so calls made through the tool after
        /// Unload throw.
        /// </summary>
        private class FunctionalPanelGUITool : FunctionalPanel.IGUITool
        {
			private HMIManager hmiManager;
			
			public FunctionalPanelGUITool( HMIManager hmiManager)
			{
				this.hmiManager = hmiManager;
			}
			
			public void Unload()
			{
				hmiManager = null;
			}

			public IPanelContainer GetPanel(string thePanelId)
			{
				return hmiManager.GetPanel(thePanelId);
			}

			public void GetReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer)
			{
				hmiManager.GetReferencedPanel( uiOwner, referencedPanelContainer );
			}

			public void ReleaseReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer)
			{
				hmiManager.ReleaseReferencedPanel(uiOwner, referencedPanelContainer);
			}
			
			public void ChangePanelVisibility(string panelId, bool visible)
			{
				hmiManager.ChangePanelVisibility(panelId, visible);
			}
        }
        #endregion

        /// <summary>
        /// Async action launchers waiting for completion, keyed by event name; filled in
        /// ExecuteAction and emptied in OnEventAsyncExecuteActionFinished.
        /// </summary>
        private Dictionary<string, IActionsControl> actionLaunchers;

        /// <summary>
        /// Outcome of the latest SetHelpFilter; it decides whether the filter is removed and
        /// whether topics are shown.
        /// </summary>
        private bool showHelp;

        /// <summary>
        /// Message filter installed only while help is on.
        /// </summary>
        private HelpManager.HelpFilter helpFilter;
        private HelpManager.HMIHelpManager helpManager;
        
    }
}
