/*
 * Message filter that turns an F1 key press into a help request. For each F1 key-down it finds the
 * control that owns the window handle and derives a device id from it, based on the control's
 * kind. It passes that id to the handler given in the constructor through DisplayHelpEvents, then
 * marks the message handled. If no id is found, the message goes on to normal processing.
 */
using System;
using System.Windows.Forms;

using Syncfusion.Windows.Forms.Grid.Grouping;

using GUILibraryInterfaces.Architecture;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.DialogBox;
using GUILibraryInterfaces.FunctionalPanel;
using CommonDomain.HelpManager.Common;

namespace HMIManager.HelpManager
{
    public class HelpFilter : IMessageFilter
    {
        /// <summary>
        /// Compared with WParam, which holds the virtual-key code for a key-down message.
        /// </summary>
        private readonly IntPtr _F1_KEY = new IntPtr((int)Keys.F1);
       
        public event ActionEventHandler DisplayHelpEvents;

        public HelpFilter(ActionEventHandler displayHandler)
        {
            DisplayHelpEvents = displayHandler;
        }

        [System.Security.Permissions.EnvironmentPermission(System.Security.Permissions.SecurityAction.LinkDemand, Unrestricted = true)]
        public bool PreFilterMessage(ref Message m)
        {
            int windowsMessages = m.Msg;

            switch (windowsMessages)
            {
                case (int)Constants.WindowsMessages.WM_KEYDOWN:
                    if (m.WParam == _F1_KEY)
                    {
                        IntPtr windowsHandle = m.HWnd;

                        // FromHandle matches only a control's own handle; FromChildHandle also
                        // finds the control that contains a child window handle.
                        Control window = Control.FromHandle(windowsHandle);

                        if (window == null)
                        {
                            window = Control.FromChildHandle(windowsHandle);
                            if (window == null)
                                return false;
                        }

                        string DeviceID = "";

                        // The branch order matters: grid-table controls, tab controls, controls on
                        // a command bar, referenced panel containers and children of a grid are
                        // each resolved before the generic tag search below.
                        if (window is GridTableControl)
                        {
                            DeviceID = GetDeviceIDFromGridCtrl(window);
                        }
                        else if (window is TabControl)
                        {
                            DeviceID = GetDeviceIDFromTabCtrl(window);
                        }
                        else if (window.Parent is CommandBar)
                        {
                            DeviceID = GetDeviceIDFromPanel(window.Parent);
                        }
                        else if (window is ReferencedPanelContainer)
                        {
                            if (window.Controls.Count > 0)
                            {
                                if(window.Controls[0] is PanelContainer)
                                {
                                    // Takes the tag of the first child only when that child is a
                                    // panel container; otherwise DeviceID stays empty and the key
                                    // passes on.
                                    DeviceID = window.Controls[0].Tag.ToString();
                                }
                            }
                        }
                        else if (window.Parent != null && window.Parent is GridTableControl)
                        {
                            DeviceID = GetDeviceIDFromGridCtrl(window);
                        }
                        else
                        {
                            // An unnamed control starts the search from its parent; GetParent then
                            // returns the control itself or its nearest ancestor with a non-empty
                            // tag.
                            if (string.IsNullOrEmpty(window.Name))
                            {
                                window = window.Parent;
                            }

                            window = GetParent(window);
                            if (window == null)
                                return false;

                            if (window.Tag == null || string.IsNullOrEmpty(window.Tag.ToString()))
                                return false;

                            DeviceID = window.Tag.ToString();

                        }

                        if (!string.IsNullOrEmpty(DeviceID))
                        {
                            // Returning true stops further dispatch of this F1 press, so the
                            // focused control does not also handle it.
                            OnDisplayHelpRequest(DeviceID);
                            return true;
                        } 
                    }
                    break;
            }

            return false;
        }

        /// <summary>
        /// Walks up Parent links recursively and returns null when the top is reached with no
        /// tagged control.
        /// </summary>
        private Control GetParent(Control ctrl)
        {
            if (ctrl == null)
                return null;

            if (ctrl.Tag != null && !string.IsNullOrEmpty(ctrl.Tag.ToString()))
                return ctrl;
            
            return GetParent(ctrl.Parent);
        }

        /// <summary>
        /// Climbs to the nearest functional panel or panel container and returns its tag. Returns
        /// an empty string when there is no such ancestor or its tag is null.
        /// </summary>
        private string GetDeviceIDFromPanel(Control ctrl)
        {
            if (ctrl == null)
                return "";

            if (ctrl is FunctionalPanel || ctrl is PanelContainer)
            {
                return ctrl.Tag != null ? ctrl.Tag.ToString() : "";
            }
            else
            {
                return GetDeviceIDFromPanel(ctrl.Parent);
            }
        }

        private string GetDeviceIDFromTabCtrl(Control ctrl)
        {
            // Get the current tab
            TabControl tabControl = (TabControl)ctrl;
            if (tabControl.SelectedTab.Tag == null)
                return "";

            return tabControl.SelectedTab.Tag.ToString();
        }

        /// <summary>
        /// A grid is resolved like any control inside a panel, by the enclosing panel's tag.
        /// </summary>
        private string GetDeviceIDFromGridCtrl(Control ctrl)
        {
            return GetDeviceIDFromPanel(ctrl);
        }

        /// <summary>
        /// Returns the first ';'-separated entry starting with "HHID", minus five characters, so
        /// "HHID::Main" gives ":Main"; returns null when no entry matches.
        /// </summary>
        private string SetDisplayHelpParams(string TagValue)
        {
            string[] helpContexts = TagValue.Split(';');
            foreach (string context in helpContexts)
            {
                // We have found the 'HHID::'
                if (context.Contains("HHID") && context.StartsWith("HHID", StringComparison.Ordinal))
                {
                    // return the actual path of the PDF/CHM contained after '::'
                    return context.Remove(0, 5);
                }
            }
            return null;
        }

        /// <summary>
        /// Calls the handler with the id; does nothing when no handler is attached.
        /// </summary>
        public void OnDisplayHelpRequest(string DeviceID)
        {
            if (DisplayHelpEvents != null)
            {
                DisplayHelpEvents(DeviceID);
            }
        }
    }
}
