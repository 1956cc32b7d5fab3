/*
 * Exercises a loaded screen as its hosting frame sees it. Open, property and close calls on the
 * IScreen are passed to the panel inside it, and the panel's closing flags decide whether Close
 * succeeds. The panel's widgets, buttons and referenced-panel tool reach back through the manager
 * to the DTM. Each test gets a fresh manager and device screen parented to a plain Control frame.
 */
using System.Windows.Forms;
using ArchitectureLayer.HMI;
using DtmStandIn;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.LinkerWidgetToPM;
using KernelInterfaces.Architecture;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace HMIManager.Tests
{
    public class ScreenBehaviourTests
    {
        private readonly DeviceDtm dtm = Device.CreateDtm();
        private readonly Manager.HMIManager manager;
        private readonly IScreen screen;
        private readonly DevicePanel panel;
        private readonly Control frame = new Control();

        public ScreenBehaviourTests()
        {
            manager = new Manager.HMIManager(dtm);
            screen = manager.RetreiveUseOfScreen(Device.FunctionCall(1));
            panel = (DevicePanel)manager.GetPanel("Device");
            frame.Controls.Add((Control)screen);
            // Clearing after loading drops the configuration calls logged during setup, so only
            // the test's own calls remain.
            panel.Calls.Clear();
        }

        [Fact]
        public void FrameDrivesTheScreenThroughItsPanel()
        {
            // The layout name reaches BuildLayout, and the two presenter properties arrive as
            // "Read" and "Changed" calls according to their first argument.
            screen.Open("Online");
            ((UserScreen)screen).SetPresenterProperty("PROPERTY_READ", "Unit", "bar");
            ((UserScreen)screen).SetPresenterProperty("PROPERTY_CHANGED", "Unit", "psi");
            ((IPropertyValue)screen).SetPropertyValue("Value", 5);
            panel.DisplayWarningBeforeClosing = true;
            panel.CanBeClosed = false;

            Assert.True(screen.DisplayWarningBeforeClosing);
            // Close fails while either CanBeClosed or AllowClosing is false, and the screen stays
            // in its frame. Only with both true does Close destroy the layout and detach the
            // screen.
            Assert.False(screen.Close());
            panel.CanBeClosed = true;
            panel.AllowClosing = false;
            Assert.False(screen.Close());
            Assert.Same(frame, ((Control)screen).Parent);
            panel.AllowClosing = true;
            Assert.True(screen.Close());

            Assert.Equal(new[] { "BuildLayout Online", "Read Unit=bar", "Changed Unit=psi", "DestroyLayout" }, panel.Calls);
            Assert.Equal(5, panel.GetPropertyValue("Value"));
            Assert.Empty(frame.Controls);
        }

        [Fact]
        public void PanelUnloadRemovesTheScreenFromTheFrame()
        {
            // Unloading from the panel side also detaches the screen from its parent.
            panel.Unload();

            Assert.Empty(frame.Controls);
        }

        [Fact]
        public void WidgetValuesFlowBetweenTheWidgetAndTheDtm()
        {
            // A widget change reaches the presenter as SetPSProperty on a path that still holds
            // its {moduleId}/{domainId} placeholders. The DTM's notification for
            // "Pump/D1/Pressure" sets the panel's "Value". Of the two async events, only the one
            // for "Device" reaches this presenter.
            panel.ChangeValue(7);
            dtm.RaiseEvent(new NotificationLinkedPropertyChanged { PanelId = "Device", PropertyName = "Pump/D1/Pressure", PropertyValue = 9 });
            dtm.RaiseEvent(new OnAsyncActionEvent { PanelId = "Device" }, new OnAsyncActionEvent { PanelId = "Dialog" });

            Assert.Equal(9, panel.GetPropertyValue("Value"));
            // GetRange(1, 2) skips the Initialize call that the presenter logged at load.
            Assert.Equal(new[] { "SetPSProperty {moduleId}/{domainId}/Pressure=7", "SetMessagesFromExternal Device" }, panel.Presenter.Calls.GetRange(1, 2));
        }

        [Fact]
        public void WidgetActionsRunDtmServicesAndNotifyThePanel()
        {
            dtm.Services["Compute"] = () => new object[] { 42 };
            dtm.Services["Read"] = () => new object[] { 43 };

            // Of the four runs, the Sync run with a service logs "Start Compute 42". The Async run
            // with only a synchronous id logs nothing, and the Async run with both ids logs the
            // asynchronous result and then the synchronous one. The Sync run without a service id
            // logs nothing.
            panel.Button.Run("Start", new ActionProperty { ActionType = ActionType.Sync, SynchronousServiceId = "Compute" });
            panel.Button.Run("Measure", new ActionProperty { ActionType = ActionType.Async, SynchronousServiceId = "Compute" });
            panel.Button.Run("Measure", new ActionProperty { ActionType = ActionType.Async, SynchronousServiceId = "Compute", AsynchronousServiceId = "Read" });
            panel.Button.Run("Idle", new ActionProperty { ActionType = ActionType.Sync });

            Assert.Equal(new[] { "Sync Start Compute 42", "Async Measure Read 43 Compute 42" }, panel.Calls);
        }

        [Fact]
        public void ReferencedPanelsAreEmbeddedSharedAndReleased()
        {
            FunctionalPanel.IGUITool guiTool = panel.GUITool;
            ReferencedPanelContainer second = new ReferencedPanelContainer { PSReferencedPanelId = panel.Reference.PSReferencedPanelId };
            ReferencedPanelContainer gauge = new ReferencedPanelContainer { PSReferencedPanelId = new ReferencedPanelIdentifier { identifierPanel = "Gauge" } };
            ReferencedPanelContainer gaugeAgain = new ReferencedPanelContainer { PSReferencedPanelId = gauge.PSReferencedPanelId };
            // Registering a "Gauge" view lets a referenced panel with that id be created on
            // demand.
            dtm.Views.Add(Device.View(0, "Gauge", typeof(RecordingPanel), "Pump"));

            // A container that shares panel.Reference's id gets its own new RecordingPanel. A
            // released "Gauge" container is emptied, yet a later request with the same id gets
            // back the same panel instance.
            guiTool.GetReferencedPanel("Owner", second);
            guiTool.GetReferencedPanel("Owner", gauge);
            Control gaugePanel = gauge.Controls[0];
            guiTool.ReleaseReferencedPanel("Owner", gauge);
            guiTool.GetReferencedPanel("Owner", gaugeAgain);

            Assert.Same(guiTool.GetPanel("Child"), panel.Reference.Controls[0]);
            Assert.IsType<RecordingPanel>(second.Controls[0]);
            Assert.NotSame(panel.Reference.Controls[0], second.Controls[0]);
            // Referenced panels are recorded under a virtual root keyed by the owner, "|" and the
            // root constant. The entry reached through second at both levels is numbered
            // "Child#ReferencedPanel#1".
            ScreenData owner = manager.GetViewByPanelId("Owner|" + ScreenData.VIRTUAL_REFERENCED_ROOT_PANEL);
            Assert.Equal("Child#ReferencedPanel#1", owner.ReferencedPanelsList[second].ReferencedPanelsList[second].Id);
            Assert.False(gauge.HasChild());
            Assert.Same(gaugePanel, gaugeAgain.Controls[0]);

            // Releasing second empties it, and requesting it again fills it with a panel once
            // more.
            guiTool.ReleaseReferencedPanel("Owner", second);
            Assert.False(second.HasChild());
            guiTool.GetReferencedPanel("Owner", second);
            Assert.IsType<RecordingPanel>(second.Controls[0]);
        }
    }
}
