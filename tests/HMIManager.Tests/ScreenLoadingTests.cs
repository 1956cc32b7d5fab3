/*
 * Covers how the manager turns an FDT function call or a panel id into a screen. The function id
 * picks a registered view, and its panel is created and configured with the DTM's functional
 * properties, user data and kernel. The panel's presenter is given a help manager. Other tests
 * check the lookups that give null, the panel state commands, DTM events passed to every loaded
 * panel, and the release paths that unload screens and return dialog results. Each test builds its
 * manager on a fresh DTM.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using DtmStandIn;
using KernelInterfaces.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace HMIManager.Tests
{
    public class ScreenLoadingTests
    {
        private readonly DeviceDtm dtm = Device.CreateDtm();
        private readonly Manager.HMIManager manager;

        public ScreenLoadingTests()
        {
            manager = new Manager.HMIManager(dtm);
        }

        [Fact]
        public void FunctionCallGivesAScreenHoldingTheRegisteredPanelSetUp()
        {
            // These keys reach the panel without their "#2" suffix and in insertion order, as the
            // expected calls show.
            dtm.FunctionalProperties["Device"] = new Dictionary<string, object> { { "UNREGISTER_CLIENT#2", "b" }, { "REGISTER_CLIENT#2", "a" }, { "Unit", "bar" } };
            dtm.UserData["Dialog"] = new object[] { "Pump", 3 };
            dtm.ExtraData["Pump/Serial"] = "SN-4711";
            IPanelLoader loader = manager;

            IScreen screen = loader.RetreiveUseOfScreen(Device.FunctionCall(1));
            // Function 2 loads a dialog view, which receives the user data stored under its panel
            // id "Dialog".
            DialogPanel dialog = (DialogPanel)((Control)loader.RetreiveUseOfScreen(Device.FunctionCall(2))).Controls[0];

            DevicePanel panel = Assert.IsType<DevicePanel>(((Control)screen).Controls[0]);
            Assert.Same(dtm, panel.Kernel);
            // Setup order is SetConfiguration first, then each functional property, and the kernel
            // last.
            Assert.Equal(new[] { "SetConfiguration <Config/>", "UNREGISTER_CLIENT=b", "REGISTER_CLIENT=a", "Unit=bar", "KERNEL=" + dtm }, panel.Calls);
            Assert.Equal(new[] { "Initialize Pump/D1/Pressure" }, panel.Presenter.Calls);
            Assert.IsType<HelpManager.HMIHelpManager>(panel.Presenter.HelpManager);
            // The presenter's extra-data request is answered from the DTM's ExtraData by
            // AttributeFullPath.
            Assert.Equal("SN-4711", ((GetFromExtraDataPMRsp)panel.Presenter.Ask(new GetFromExtraDataPMRqst("Device") { AttributeFullPath = "Pump/Serial" })).AttributeValue);
            Assert.Equal(new object[] { "Pump", 3 }, dialog.UserData);
        }

        [Fact]
        public void FunctionCallWithoutFunctionIdThrowsAndAnUnknownFunctionOrANonMultiProcPanelOfAMultiProcDtmGivesNull()
        {
            // This bare XML form is rejected with an exception, while the form built by
            // Device.FunctionCall parses.
            Exception error = Assert.Throws<Exception>(() => manager.RetreiveUseOfScreen("<FDTFunctionCall functionId=\"1\"/>"));
            Assert.StartsWith("Unable to extract the functionId", error.Message);
            // An unknown function id gives null rather than an exception.
            Assert.Null(manager.RetreiveUseOfScreen(Device.FunctionCall(9)));

            dtm.IsMultiProc = true;
            // On a multi-proc DTM, a view not marked as a multi-proc panel gives null.
            Assert.Null(new Manager.HMIManager(dtm).RetreiveUseOfScreen(Device.FunctionCall(1)));
        }

        [Fact]
        public void PanelIdReusesTheLoadedScreenDataAndUnknownIdGivesNull()
        {
            manager.RetreiveUseOfScreen(Device.FunctionCall(1));

            IScreen screen = manager.RetreiveUseOfScreenByPanelId("Dialog");

            Assert.IsType<DialogPanel>(((Control)screen).Controls[0]);
            // Repeated lookups return the same screen data object, and GetPanel reports the panel
            // held by the returned screen.
            Assert.Same(manager.GetViewByPanelId("Dialog"), manager.GetViewByPanelId("Dialog"));
            Assert.Same(((Control)screen).Controls[0], manager.GetPanel("Dialog"));
            Assert.Null(manager.GetPanel("Unknown"));
            Assert.Null(manager.RetreiveUseOfScreenByPanelId("Unknown"));
        }

        [Fact]
        public void PanelStateFollowsTheDtmAndAPanelIsEnabledOnlyWhileAllPanelsAre()
        {
            using (Form frame = new Form())
            {
                frame.Controls.Add((Control)manager.RetreiveUseOfScreen(Device.FunctionCall(1)));
                // The form is shown because a control's Visible reads false while any parent is
                // hidden.
                frame.Show();
                Control panel = (Control)manager.GetPanel("Device");

                manager.ChangePanelVisibility("Device", false);
                Assert.False(panel.Visible);
                manager.ChangePanelVisibility("Device", true);
                Assert.True(panel.Visible);

                // The panel is enabled only while both its own state and the all-panels state are
                // true. The first call leaves it disabled because the all-panels state is not yet
                // true, ChangeAllPanelsState(true) enables it, and its own false disables it
                // again.
                manager.ChangePanelEnableState("Device", true);
                Assert.False(panel.Enabled);
                manager.ChangeAllPanelsState(true);
                Assert.True(panel.Enabled);
                manager.ChangePanelEnableState("Device", false);
                Assert.False(panel.Enabled);

                manager.ChangeCanBeClosedStatus("Device", false);
                manager.ChangeDisplayWarningBeforeClosingStatus("Device", true);
                Assert.False(manager.GetCanBeClosedStatus("Device"));
                Assert.True(manager.GetDisplayWarningBeforeClosingStatus("Device"));
                // An unknown panel id gives false.
                Assert.False(manager.GetDisplayWarningBeforeClosingStatus("Unknown"));
            }
        }

        [Fact]
        public void CultureAndSuspensionEventsReachEveryLoadedPanel()
        {
            CultureInfo uiCulture = Thread.CurrentThread.CurrentUICulture;
            manager.RetreiveUseOfScreen(Device.FunctionCall(1));
            RecordingPanel panel = (RecordingPanel)manager.GetPanel("Device");
            RecordingPanel child = (RecordingPanel)manager.GetPanel("Child");
            int layouts = 0;
            panel.Layout += delegate { layouts++; };
            try
            {
                // The culture change reaches the referenced "Child" panel as well as the device
                // panel.
                dtm.RaiseEvent(new HMILocaleEventMessage { RequestType = "changeUICultureEvent", Value = "fr-FR" });
                Assert.Equal("fr-FR", panel.Culture.Name);
                Assert.Equal("fr-FR", child.Culture.Name);

                // While suspended, PerformLayout raises no Layout event; resuming performs exactly
                // one layout.
                dtm.RaiseEvent(new HMILocaleEventMessage { RequestType = "suspendUIEvent" });
                layouts = 0;
                panel.PerformLayout();
                Assert.Equal(0, layouts);
                dtm.RaiseEvent(new HMILocaleEventMessage { RequestType = "resumeUIEvent" });
                Assert.Equal(1, layouts);
            }
            finally
            {
                // Restored because the culture event changes the thread's UI culture.
                Thread.CurrentThread.CurrentUICulture = uiCulture;
            }
        }

        [Fact]
        public void RemovingAUIOwnerReleasesAndDisposesItsScreensOnly()
        {
            Control frame = new Control();
            frame.Controls.Add((Control)manager.RetreiveUseOfScreen(Device.FunctionCall(1)));
            manager.RetreiveUseOfScreen(Device.FunctionCall(2));
            RecordingPanel panel = (RecordingPanel)manager.GetPanel("Device");

            // The event's Message names the UI owner. Its screen is detached, its layout destroyed
            // and its panel disposed, and a later GetPanel returns a new instance. The Dialog
            // panel stays undisposed.
            dtm.RaiseEvent(new HMILocaleEventMessage { RequestType = "RemoveScreenCollectionFromUIOwner", Message = "Pump" });

            Assert.Empty(frame.Controls);
            Assert.Contains("DestroyLayout", panel.Calls);
            Assert.True(panel.IsDisposed);
            Assert.NotSame(panel, manager.GetPanel("Device"));
            Assert.False(((Control)manager.GetPanel("Dialog")).IsDisposed);
        }

        [Fact]
        public void ReleaseHandsDialogResultsToTheDtmAndUnregistersEveryView()
        {
            DtmView multiProcDialog = Device.View(4, "MultiProcDialog", typeof(DialogPanel), "Setup");
            // Marking the view both as a dialog box and as a multi-proc panel changes how its
            // result is returned on release.
            multiProcDialog.IsDialogBox = multiProcDialog.IsMultiProcPanel = true;
            dtm.Views.Add(multiProcDialog);
            manager.RetreiveUseOfScreen(Device.FunctionCall(1));
            DialogPanel dialog = (DialogPanel)((Control)manager.RetreiveUseOfScreen(Device.FunctionCall(2))).Controls[0];
            DialogPanel multiProc = (DialogPanel)((Control)manager.RetreiveUseOfScreen(Device.FunctionCall(4))).Controls[0];
            dialog.Result = new object[] { "OK" };
            multiProc.Result = new object[] { "Cancel" };

            // Release stores the plain dialog's result in DialogResults under its panel id. It
            // sends the multi-proc dialog's result to its presenter as "SetInfo DialogResult"
            // before that presenter's Release. It unregisters every panel, disposes the dialog and
            // drops the screen data.
            manager.Release();
            dtm.RaiseEvent(new HMILocaleEventMessage { RequestType = "changeUICultureEvent", Value = "de-DE" });

            Assert.Equal(new object[] { "OK" }, dtm.DialogResults["Dialog"]);
            Assert.Equal(new[] { "SetInfo DialogResult Cancel", "Release" }, multiProc.Presenter.Calls.GetRange(1, 2));
            Assert.Equal("Release", dialog.Presenter.Calls[1]);
            Assert.Empty(dtm.RegisteredPanels);
            Assert.True(dialog.IsDisposed);
            Assert.Null(manager.GetViewByPanelId("Device"));
            // After Release the manager no longer handles culture events, so the thread culture is
            // left unchanged.
            Assert.NotEqual("de-DE", Thread.CurrentThread.CurrentUICulture.Name);
        }
    }
}
