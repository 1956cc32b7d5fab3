/*
 * Test fixtures that act as a device for HMIManager. Device builds a DeviceDtm declaring three
 * views, Device, Child and Dialog, with function ids 1, 0 and 2. Each view points at a panel type
 * in this test assembly. RecordingPanel and TestPresenter log every call as a string in their
 * Calls lists, so tests can check both the order and the arguments. DevicePanel is a panel and a
 * widget at once, holding an ActionButton and a ReferencedPanelContainer that embeds "Child". Its
 * ChangeValue and the button's Run push changes into whichever IUIHandler subscribed to them.
 */
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using DtmStandIn;
using GUILibraryInterfaces.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.LinkerWidgetToPM;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace HMIManager.Tests
{
    /// <summary>The device the tests play: its DTM declares the views of the panels below.</summary>
    internal static class Device
    {
        public static DeviceDtm CreateDtm()
        {
            DeviceDtm dtm = new DeviceDtm();
            dtm.Views.Add(View(1, "Device", typeof(DevicePanel), "Pump"));
            dtm.Views.Add(View(0, "Child", typeof(RecordingPanel), "Pump"));
            dtm.Views.Add(View(2, "Dialog", typeof(DialogPanel), "Setup"));
            // The indexes follow the order of the Add calls: index 0 is Device (function 1) and
            // index 2 is Dialog. Reordering the Adds would move the configuration and the dialog
            // flag onto other views.
            dtm.Views[0].Configuration = "<Config/>";
            dtm.Views[2].IsDialogBox = true;
            return dtm;
        }

        /// <summary>
        /// BinaryPath is the directory of the type's assembly with a trailing separator, and
        /// AssemblyPath is only the file name. For example, a location of /bin/T.dll gives "/bin/"
        /// and "T.dll", which concatenate back to the full path. Every view is enabled, visible and
        /// in domain "D1".
        /// </summary>
        public static DtmView View(int functionId, string panelId, System.Type panelType, string owner)
        {
            return new DtmView
            {
                FunctionId = functionId, PanelId = panelId, OwnerUIModule = owner, DomainId = "D1",
                BinaryPath = Path.GetDirectoryName(panelType.Assembly.Location) + Path.DirectorySeparatorChar,
                AssemblyPath = Path.GetFileName(panelType.Assembly.Location), PanelFullNameType = panelType.FullName,
                IsEnabled = true, Visible = true
            };
        }

        /// <summary>
        /// Builds a function call whose only attribute is fdt:functionId. For example, 2 gives
        /// fdt:functionId="2", which is the id of the Dialog view.
        /// </summary>
        public static string FunctionCall(int functionId)
        {
            return "<FDTFunctionCall xmlns:fdt=\"x-schema:DTMFunctionsSchema.xml\" fdt:functionId=\"" + functionId + "\"/>";
        }
    }

    public class TestPresenter : IHMIPresenter
    {
        public readonly List<string> Calls = new List<string>();
        public event ISendUIRequestHandler sendUIRequestHandler;
        public event IWaitUIResponseHandler waitUIResponseHandler;
        public IHelpManager HelpManager { get; set; }
        /// <summary>
        /// Only the dictionary's values, the attribute paths, are recorded; the WidgetProperty keys
        /// are not.
        /// </summary>
        public void Initialize(Dictionary<WidgetProperty, string> psProperties) { Calls.Add("Initialize " + string.Join(",", psProperties.Values)); }
        public void SetInfo(string infoName, object[] info) { Calls.Add("SetInfo " + infoName + " " + string.Join(",", info)); }
        public void SetPSProperty(string attributePath, object value) { Calls.Add("SetPSProperty " + attributePath + "=" + value); }
        public void SetMessagesFromExternal(UiEventMessage[] eventMessages) { Calls.Add("SetMessagesFromExternal " + string.Join(",", System.Array.ConvertAll(eventMessages, m => m.PanelId))); }
        public void Release() { Calls.Add("Release"); }

        /// <summary>
        /// Sends one request through the handlers subscribed to both events and returns the first
        /// response. It throws NullReferenceException if either event has no subscriber.
        /// </summary>
        public UiResponseMessage Ask(UiRequestMessage request)
        {
            return waitUIResponseHandler(this, sendUIRequestHandler(this, new[] { request }, null))[0];
        }
    }

    /// <summary>A DTM panel that records what HMIManager and the frame ask of it.</summary>
    public class RecordingPanel : FunctionalPanel
    {
        public readonly List<string> Calls = new List<string>();
        public readonly TestPresenter Presenter = new TestPresenter();
        public IKernel Kernel;
        public CultureInfo Culture;
        /// <summary>
        /// BeforeClosing returns this value, so setting it to false makes the panel refuse to
        /// close.
        /// </summary>
        public bool AllowClosing = true;

        public override IHMIPresenter CreateHMIPresenter(string panelId) { return Presenter; }
        public override void SetKernel(IKernel kernel) { Kernel = kernel; }
        public override void SetConfiguration(string configuration) { Calls.Add("SetConfiguration " + configuration); }
        public override void ApplyProperty(string propertyName, object propertyValue) { Calls.Add(propertyName + "=" + propertyValue); }
        /// <summary>
        /// Records the culture before calling the base. The base returns early when the panel type
        /// has no embedded .resources, so that case still sets Culture.
        /// </summary>
        public override void ChangeUICulture(CultureInfo culture) { Culture = culture; base.ChangeUICulture(culture); }
        public override void SetPresenterProperty(string propertyName, string propertyValue) { Calls.Add("Read " + propertyName + "=" + propertyValue); }
        public override void OnPresenterPropertyChanged(string propertyName, string propertyValue) { Calls.Add("Changed " + propertyName + "=" + propertyValue); }
        public override void BuildLayout(string context) { Calls.Add("BuildLayout " + context); }
        public override void DestroyLayout() { Calls.Add("DestroyLayout"); }
        public override bool BeforeClosing() { return AllowClosing; }

        public override void NotifySynchronousActionFinished(IActionsControl widget, string eventName, string syncServiceId, object[] syncResult)
        {
            Calls.Add("Sync " + eventName + " " + syncServiceId + " " + string.Join(",", syncResult));
        }

        public override void NotifyAsynchronousActionFinished(IActionsControl widget, string eventName, string asyncServiceId, object[] asyncResult, string syncServiceId, object[] syncResult)
        {
            Calls.Add("Async " + eventName + " " + asyncServiceId + " " + string.Join(",", asyncResult) + " " + syncServiceId + " " + string.Join(",", syncResult));
        }
    }

    /// <summary>The device's main panel: a widget itself (Value linked to the pressure), with an action button and an embedded "Child" panel.</summary>
    public class DevicePanel : RecordingPanel, IWidgetControl
    {
        public readonly ActionButton Button = new ActionButton { Name = "button" };
        /// <summary>
        /// The identifier "Child" matches the PanelId of the Child view declared in CreateDtm.
        /// </summary>
        public readonly ReferencedPanelContainer Reference = new ReferencedPanelContainer { PSReferencedPanelId = new ReferencedPanelIdentifier { identifierPanel = "Child" } };
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();
        private IUIHandler subscriber;

        public DevicePanel()
        {
            Controls.Add(Button);
            Controls.Add(Reference);
        }

        public Dictionary<string, PropertyModel> GetAttributesPropertiesList()
        {
            // Links the Value property to this attribute path, with the {moduleId} and {domainId}
            // placeholders left as written.
            return new Dictionary<string, PropertyModel> { { "Value", new PropertyModel { AttributeName = "{moduleId}/{domainId}/Pressure" } } };
        }

        public void SetPropertiesSubscriber(IUIHandler handler) { subscriber = handler; }
        public void SetPropertyValue(string propertyName, object propertyValue) { values[propertyName] = propertyValue; }
        /// <summary>
        /// Throws KeyNotFoundException for a property that was never set or changed.
        /// </summary>
        public object GetPropertyValue(string propertyName) { return values[propertyName]; }

        /// <summary>
        /// Stores the value first, so the subscriber reads the new value when it is notified.
        /// SetPropertiesSubscriber must have been called beforehand, or the call throws
        /// NullReferenceException.
        /// </summary>
        public void ChangeValue(object value)
        {
            values["Value"] = value;
            subscriber.OnWidgetPropertyChanged(this, "Value");
        }
    }

    public class ActionButton : Button, IActionsControl
    {
        private IUIHandler subscriber;

        public void SetActionSubscriber(IUIHandler handler) { subscriber = handler; }

        /// <summary>
        /// Forwards the action to the subscribed handler. It throws NullReferenceException if
        /// SetActionSubscriber was never called.
        /// </summary>
        public void Run(string eventName, ActionProperty action)
        {
            subscriber.OnWidgetAction(this, eventName, action);
        }
    }

    /// <summary>
    /// Derives from PSDialogBoxGeneric rather than RecordingPanel, so it keeps no Calls of its own;
    /// only its presenter records.
    /// </summary>
    public class DialogPanel : PSDialogBoxGeneric
    {
        public readonly TestPresenter Presenter = new TestPresenter();

        public override IHMIPresenter CreateHMIPresenter(string panelId) { return Presenter; }
    }
}
