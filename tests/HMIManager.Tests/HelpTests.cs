/*
 * Drives the help path of a loaded device screen. An F1 key message passes through a filter that
 * the manager installs, and the filter reports the HHID tag of the nearest tagged container. The
 * help manager then looks up the DTM's help data and sends PDF topics to the DDE helper and CHM
 * topics to the help viewer. Results are seen from outside: in Trace output, in a file the viewer
 * command creates, or through the filter's callback.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using DtmStandIn;
using GUILibraryInterfaces.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.DialogBox;
using HMIManager.HelpManager;
using Syncfusion.Windows.Forms.Grid.Grouping;
using UIMessagesLibrary.UISpecificMessages;
using Xunit;

namespace HMIManager.Tests
{
    public class HelpTests
    {
        private readonly DeviceDtm dtm = Device.CreateDtm();
        private readonly Manager.HMIManager manager;
        private readonly DevicePanel panel;
        private readonly IHelpManager helpManager;

        /// <summary>
        /// Every test starts from one device panel whose DTM allows help. The DTM serves two PDF
        /// entries: navigator 2 opens a named destination and navigator 3 opens a page number, as
        /// the asserted DocGoToNameDest and DocGoTo lines show.
        /// </summary>
        public HelpTests()
        {
            dtm.ShowHelp = true;
            // The text after "HHID::" is the key into HelpData, so F1 over the "Device" panel
            // resolves to the "Pump" entry.
            dtm.HelpContexts["Device"] = "HHID::Pump";
            dtm.HelpData["Pump"] = new GetHelpDataRsp { FilePath = "Pump.pdf", HelpNavigator = 2, HelpContext = "Wiring", MimeType = "application/pdf" };
            // The upper-case MIME type still reaches the PDF helper, so the type is matched
            // without regard to case.
            dtm.HelpData["Start"] = new GetHelpDataRsp { FilePath = "Pump.pdf", HelpNavigator = 3, HelpContext = "12", MimeType = "application/PDF" };
            manager = new Manager.HMIManager(dtm);
            manager.RetreiveUseOfScreen(Device.FunctionCall(1));
            panel = (DevicePanel)manager.GetPanel("Device");
            helpManager = panel.Presenter.HelpManager;
        }

        [Fact]
        public void F1OverAPanelOpensTheHelpOfItsDeviceInThePdfViewer()
        {
            // The expected path is the help file resolved against the manager's bin folder, with
            // backslashes doubled as in the DDE command text.
            string pdf = Path.Combine(manager.GetFullAbsoluteBinPath().ToString(), "Pump.pdf").Replace(@"\", @"\\");
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            manager.SetHelpFilter();
            // Mono's message loop hands the key message, addressed to the focused control, to the application's filters
            Message f1 = Message.Create(panel.Button.Handle, 0x0100, new IntPtr(112), IntPtr.Zero);
            // True means the filter handled the key, so the message is not dispatched further.
            Assert.True(Application.FilterMessage(ref f1));
            manager.RemoveHelpFilter();
            // Once the filter is removed, nothing claims the same message.
            Assert.False(Application.FilterMessage(ref f1));
            // The string holds a plain tag and an HHID tag separated by a semicolon; the "Start"
            // entry it resolves to opens page 12.
            Assert.True(helpManager.ShowHelp2(panel, "Tab;HHID::Start"));
            Trace.Listeners.Remove(listener);

            Assert.Contains("[DocGoToNameDest(\"" + pdf + "\",\"Wiring\")]", output.ToString());
            Assert.Contains("[DocGoTo(\"" + pdf + "\",\"12\")]", output.ToString());
        }

        [Fact]
        public void ChmTopicReachesTheHelpViewer()
        {
            // Mono runs the viewer with "file::/topic": touch creates that path
            string chm = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".chm");
            Directory.CreateDirectory(chm + "::");
            dtm.HelpData["Manual"] = new GetHelpDataRsp { FilePath = chm, HelpNavigator = 1, HelpContext = "pump.htm", MimeType = "application/chm" };
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", "touch");
            try
            {
                helpManager.ShowHelp(panel, "HHID::Manual");
                // The viewer runs as a separate process, so the test polls for the file up to 50
                // times at 100 ms, about five seconds in all.
                for (int wait = 0; wait < 50 && !File.Exists(chm + "::/pump.htm"); wait++)
                    Thread.Sleep(100);

                Assert.True(File.Exists(chm + "::/pump.htm"));
            }
            finally
            {
                Directory.Delete(chm + "::", true);
            }
        }

        [Fact]
        public void HelpNeedsTheDtmsConsentAndAnHhidTag()
        {
            dtm.ExtraData["Pump/Serial"] = "SN-4711";

            // A tag without the HHID prefix and an HHID key with no help data both give false;
            // once ShowHelp is false, even the known key does.
            Assert.False(helpManager.ShowHelp2(panel, "Pump"));
            Assert.False(helpManager.ShowHelp2(panel, "HHID::Unknown"));
            dtm.ShowHelp = false;
            Assert.False(helpManager.ShowHelp2(panel, "HHID::Pump"));
            // Extra data is read by its attribute path whether or not help is allowed.
            Assert.Equal("SN-4711", helpManager.GetFromExtraDataPM("Pump/Serial"));
        }

        [Fact]
        public void HelpFilterFindsTheDeviceOfTheControlUnderF1()
        {
            // The tree places each kind of control the filter treats specially under a tagged
            // root: a grid, a tab control, a command bar, a referenced container and a tagged
            // control. The reported ids therefore show which tag each one resolves to.
            PanelContainer root = new PanelContainer { Tag = "HHID::Panel" };
            GridTableControl grid = new GridTableControl();
            Control gridCell = new Control();
            TabControl tabs = new TabControl();
            TabPage page = new TabPage { Tag = "HHID::Tab" };
            CommandBar commandBar = new CommandBar();
            Button command = new Button();
            ReferencedPanelContainer reference = new ReferencedPanelContainer();
            Control tagged = new Control { Name = "tagged", Tag = "HHID::Tagged" };
            Control unnamed = new Control();
            grid.Controls.Add(gridCell);
            tabs.TabPages.Add(page);
            commandBar.Controls.Add(command);
            reference.Controls.Add(new PanelContainer { Tag = "HHID::Child" });
            tagged.Controls.Add(unnamed);
            root.Controls.AddRange(new Control[] { grid, tabs, commandBar, reference, tagged });
            List<string> deviceIds = new List<string>();
            HelpFilter filter = new HelpFilter(deviceIds.Add);

            // In order, the grid and its cell give the root's tag, the tab control gives its
            // page's tag, and the command bar's button gives the root's. The referenced container
            // gives its embedded child's tag, and the untagged control gives its tagged parent's.
            foreach (Control control in new[] { grid, gridCell, tabs, command, reference, unnamed })
            {
                Message f1 = Message.Create(control.Handle, 0x0100, new IntPtr(112), IntPtr.Zero);
                Assert.True(filter.PreFilterMessage(ref f1));
            }
            // 113 is F2. The filter returns false for it and reports nothing.
            Message f2 = Message.Create(grid.Handle, 0x0100, new IntPtr(113), IntPtr.Zero);

            Assert.False(filter.PreFilterMessage(ref f2));
            Assert.Equal(new[] { "HHID::Panel", "HHID::Panel", "HHID::Tab", "HHID::Panel", "HHID::Child", "HHID::Tagged" }, deviceIds);
        }
    }
}
