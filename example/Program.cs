// The host's part around HMIManager: a frame that shows a pump's screen, and the pump's DTM (the DeviceDtm
// stand-in) declaring the screen's view, its help and the service its Start button runs.
using System;
using System.Windows.Forms;
using DtmStandIn;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.LinkerWidgetToPM;
using KernelInterfaces.Architecture;
using UIMessagesLibrary.UISpecificMessages;

namespace Example
{
    /// <summary>
    /// Wires a pump screen into a WinForms frame. Main fills a DTM with one view, a StartPump
    /// service, help contexts and help data, builds an HMIManager over it and asks it for the
    /// screen of function 1. That screen is opened online inside the frame. PumpPanel holds a
    /// StartButton whose click reports a synchronous StartPump action to the handler given to it,
    /// and the panel's label shows the result that comes back. The help filter is set before the
    /// screen is fetched and removed only after the frame closes.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            int starts = 0;
            DeviceDtm dtm = new DeviceDtm { ShowHelp = true };
            dtm.Views.Add(new DtmView
            {
                FunctionId = 1, PanelId = "PumpPanel", OwnerUIModule = "Pump", DomainId = "Plant",
                BinaryPath = AppDomain.CurrentDomain.BaseDirectory, AssemblyPath = "Example.exe",
                PanelFullNameType = typeof(PumpPanel).FullName, IsEnabled = true, Visible = true
            });
            // Each call increments the captured starts counter and returns it as the only element,
            // so the third call returns {3}.
            dtm.Services["StartPump"] = () => new object[] { ++starts };
            dtm.HelpContexts["PumpPanel"] = "HHID::Pump";
            // A first argument of "chm" selects the CHM help data; any other argument, or none,
            // selects the PDF.
            dtm.HelpData["Pump"] = args.Length > 0 && args[0] == "chm"
                ? new GetHelpDataRsp { FilePath = "Pump.chm", HelpNavigator = 1, HelpContext = "pump.htm", MimeType = "application/chm" }
                : new GetHelpDataRsp { FilePath = "Pump.pdf", HelpNavigator = 2, HelpContext = "Overview", MimeType = "application/pdf" };

            HMIManager.Manager.HMIManager manager = new HMIManager.Manager.HMIManager(dtm);
            manager.SetHelpFilter();
            IScreen screen = manager.RetreiveUseOfScreen("<FDTFunctionCall xmlns:fdt=\"x-schema:DTMFunctionsSchema.xml\" fdt:functionId=\"1\"/>");

            Form frame = new Form { Text = "Pump" };
            frame.Controls.Add((Control)screen);
            screen.Open("Online");
            // If screen.Close returns false, the close is cancelled and the frame stays open.
            frame.FormClosing += (sender, e) => e.Cancel = !screen.Close();
            Application.Run(frame);

            // This runs only once Application.Run has returned after the frame closed.
            manager.RemoveHelpFilter();
            manager.Release();
        }
    }

    /// <summary>The pump's panel: its Start button runs the DTM's StartPump service, the label shows the result.</summary>
    public class PumpPanel : FunctionalPanel
    {
        private readonly Label status = new Label { Dock = DockStyle.Top, Text = "Pump stopped" };

        public PumpPanel()
        {
            Controls.Add(new StartButton { Name = "start", Text = "Start", Dock = DockStyle.Top });
            Controls.Add(status);
        }

        public override void NotifySynchronousActionFinished(IActionsControl widget, string eventName, string syncServiceId, object[] syncResult)
        {
            // With the StartPump service above, syncResult[0] is the start count, so two clicks
            // show "Pump started 2 time(s)".
            status.Text = "Pump started " + syncResult[0] + " time(s)";
        }
    }

    public class StartButton : Button, IActionsControl
    {
        private IUIHandler subscriber;

        public void SetActionSubscriber(IUIHandler handler)
        {
            subscriber = handler;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            // SetActionSubscriber must have been called before the first click, since subscriber
            // starts as null.
            subscriber.OnWidgetAction(this, "Start", new ActionProperty { ActionType = ActionType.Sync, SynchronousServiceId = "StartPump" });
        }
    }
}
