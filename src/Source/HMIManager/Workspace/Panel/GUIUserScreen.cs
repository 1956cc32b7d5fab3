/*
 * Hosts one panel container control inside a WinForms user screen. It forwards to that control the
 * screen's layout building and teardown, close checks, presenter property calls and widget
 * property access. SetPanel swaps the hosted control, detaching the old one before attaching the
 * new one with this screen as its owner. Removing drops the panel reference, after which
 * BeforeClosing is the one forwarder that still answers without a panel.
 */
using System;
using ArchitectureLayer.HMI;
using System.Windows.Forms;
using GUILibraryInterfaces.BaseClassContainer;
using KernelInterfaces.Architecture;
using GUILibraryInterfaces.LinkerWidgetToPM;

using System.Collections.Generic;

namespace HMIManager
{
    class GUIUserScreen : UserScreen, IPanelContainerOwner, IPropertyValue
    {
        private IPanelContainer panel;

        /// <summary>
        /// The argument must be both a Control and an IPanelContainer; otherwise SetPanel meets a
        /// null panel and throws. The Name set here replaces the one InitializeComponent gives.
        /// </summary>
        public GUIUserScreen(IPanelContainer panelToLoad)
        {
            InitializeComponent();

            SetPanel(panelToLoad as Control);

            this.Name = "guiUserScreen";
        }

        private void OnControlPanelSizeChanged(object sender, EventArgs e)
        {
        }

        #region IPanelContainerOwner Members
        /// <summary>
        /// Lets the hosted panel ask its owner screen to unload it.
        /// </summary>
        public void RequestUnload()
        {
            this.Unload();
        }
        #endregion

        /// <summary>
        /// Only "PROPERTY_READ" and "PROPERTY_CHANGED" are acted on; any other type is ignored.
        /// </summary>
        public override void SetPresenterProperty(string type, string propertyName, string propertyValue)
        {
            switch (type)
            {
                case "PROPERTY_READ":
                    this.panel.SetPresenterProperty(propertyName, propertyValue);
                    break;
                case "PROPERTY_CHANGED":
                    this.panel.OnPresenterPropertyChanged(propertyName, propertyValue);
                    break;
            }
        }

        #region IPropertyValue Members
        /// <summary>
        /// The hosted panel must also implement IWidgetControl, or the cast throws
        /// InvalidCastException. The same holds for GetPropertyValue.
        /// </summary>
        public void SetPropertyValue(string propertyName, object propertyValue)
        {
            ((IWidgetControl)this.panel).SetPropertyValue(propertyName, propertyValue);
        }

        public Object GetPropertyValue(string propertyName)
        {
            return ((IWidgetControl)this.panel).GetPropertyValue(propertyName);
        }
        #endregion

        #region Override base class methods
        protected override void BuildLayout(string context)
        {
            this.panel.BuildLayout(context);
        }

        protected override void DestroyLayout()
        {
            this.panel.DestroyLayout();
        }

        protected override bool CanBeClosed
        {
            get { return this.panel.CanBeClosed; }
            set { this.panel.CanBeClosed = value; }
        }

        protected override bool DisplayWarningBeforeClosing
        {
            get { return this.panel.DisplayWarningBeforeClosing; }
            set { this.panel.DisplayWarningBeforeClosing = value; }
        }

        /// <summary>
        /// Allows leaving when no panel is hosted, as after Removing; otherwise the panel decides.
        /// </summary>
        protected override bool BeforeClosing()
        {
            bool leaveScreen = true;

            if (this.panel != null)
            {
                leaveScreen = this.panel.BeforeClosing();
            }

            return leaveScreen;
        }
        #endregion

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // GUIUserScreen
            // 
            this.AutoSize = true;
            this.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Name = "GUIUserScreen";
            this.ResumeLayout(false);
        }

        /// <summary>
        /// The old panel is cut loose first: its owner is cleared, its size handler removed and the
        /// control taken out, so it no longer points back to this screen.
        /// </summary>
        public void SetPanel(Control newPanel)
        {
            if (this.panel != null)
            {
                Control ctrlPanel = this.panel as Control;
                this.panel.PanelContainerOwner = null;
                ctrlPanel.SizeChanged -= this.OnControlPanelSizeChanged;
                this.Controls.Remove(ctrlPanel);
            }

            this.panel = newPanel as IPanelContainer;
            this.panel.PanelContainerOwner = this;

            Control controlPanel = (Control)this.panel;
            controlPanel.SizeChanged += this.OnControlPanelSizeChanged;
            // The screen takes the panel's size before the panel is docked. Dock Fill then makes
            // the panel follow the screen.
            this.Size = controlPanel.Size;

            this.Controls.Add(controlPanel);

            controlPanel.Dock = DockStyle.Fill;
            controlPanel.Margin = System.Windows.Forms.Padding.Empty;

            this.PerformLayout();
        }

        /// <summary>
        /// Clears the panel reference before the base removal runs. Afterwards BeforeClosing
        /// returns true, and the other forwarders have no panel to use.
        /// </summary>
        public override void Removing()
        {
            this.panel = null;
            base.Removing();
        }

        private delegate void SetPropertyDelegate(object obj, object value, object[] index);
    }
}
