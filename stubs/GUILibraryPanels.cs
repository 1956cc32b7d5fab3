// Stand-in for the panel base classes of the maker's GUILibraryInterfaces assembly (not available). A DTM's
// panels derive from them; what a panel decides is a virtual member that the base leaves empty.
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.LinkerWidgetToPM;
using GUILibraryInterfaces.UIPresenter;

namespace GUILibraryInterfaces.BaseClassContainer
{
    public interface IPanelContainerOwner
    {
        void RequestUnload();
    }

    public interface IPanelContainer
    {
        IPanelContainerOwner PanelContainerOwner { get; set; }
        bool Visible { get; set; }
        bool CanBeClosed { get; set; }
        bool DisplayWarningBeforeClosing { get; set; }
        void SetPresenterProperty(string propertyName, string propertyValue);
        void OnPresenterPropertyChanged(string propertyName, string propertyValue);
        void BuildLayout(string context);
        void DestroyLayout();
        bool BeforeClosing();
    }

    /// <summary>The base class of a DTM's panels.</summary>
    public class PanelContainer : UserControl, IPanelContainer, IUICulture
    {
        public PanelContainer()
        {
            CanBeClosed = true;
        }

        public IPanelContainerOwner PanelContainerOwner { get; set; }
        public bool CanBeClosed { get; set; }
        public bool DisplayWarningBeforeClosing { get; set; }

        /// <summary>Asks the owner (the screen) to drop this panel.</summary>
        public void Unload()
        {
            if (PanelContainerOwner != null)
                PanelContainerOwner.RequestUnload();
        }

        public virtual void SetPresenterProperty(string propertyName, string propertyValue)
        {
        }

        public virtual void OnPresenterPropertyChanged(string propertyName, string propertyValue)
        {
        }

        public virtual void BuildLayout(string context)
        {
        }

        public virtual void DestroyLayout()
        {
        }

        public virtual bool BeforeClosing()
        {
            return true;
        }

        public virtual IHMIPresenter CreateHMIPresenter(string panelId)
        {
            return null;
        }

        public virtual void SetKernel(IKernel kernel)
        {
        }

        public virtual void SetConfiguration(string configuration)
        {
        }

        public virtual void ApplyProperty(string propertyName, object propertyValue)
        {
        }

        public virtual void NotifySynchronousActionFinished(IActionsControl widget, string eventName, string syncServiceId, object[] syncResult)
        {
        }

        public virtual void NotifyAsynchronousActionFinished(IActionsControl widget, string eventName, string asyncServiceId, object[] asyncResult, string syncServiceId, object[] syncResult)
        {
        }

        #region IUICulture Members
        public void SuspendUI()
        {
            SuspendLayout();
        }

        /// <summary>Re-applies the panel's localized resources for the culture.</summary>
        public virtual void ChangeUICulture(CultureInfo culture)
        {
            if (GetType().Assembly.GetManifestResourceInfo(GetType().FullName + ".resources") == null)
                return; // no localized resources
            ComponentResourceManager resources = new ComponentResourceManager(GetType());
            resources.ApplyResources(this, "$this", culture);
            ApplyResources(resources, Controls, culture);
        }

        public void ResumeUI()
        {
            ResumeLayout(true);
        }
        #endregion

        private static void ApplyResources(ComponentResourceManager resources, Control.ControlCollection controls, CultureInfo culture)
        {
            foreach (Control control in controls)
            {
                if (control is PanelContainer)
                    continue; // an embedded panel has resources of its own
                resources.ApplyResources(control, control.Name, culture);
                ApplyResources(resources, control.Controls, culture);
            }
        }
    }

    /// <summary>Names the panel that a <see cref="ReferencedPanelContainer"/> embeds.</summary>
    public class ReferencedPanelIdentifier
    {
        public string identifierPanel;
    }

    /// <summary>A place in a panel that embeds another panel of the DTM.</summary>
    public class ReferencedPanelContainer : PanelContainer
    {
        public ReferencedPanelIdentifier PSReferencedPanelId { get; set; }

        public bool HasChild()
        {
            return Controls.Count > 0;
        }

        /// <summary>Removes the embedded panel from this container.</summary>
        public override void DestroyLayout()
        {
            Controls.Clear();
        }
    }
}

namespace GUILibraryInterfaces.FunctionalPanel
{
    using GUILibraryInterfaces.BaseClassContainer;

    /// <summary>A panel that reaches other panels through the GUI tool HMIManager hands it.</summary>
    public class FunctionalPanel : PanelContainer
    {
        public interface IGUITool
        {
            void Unload();
            IPanelContainer GetPanel(string thePanelId);
            void GetReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer);
            void ReleaseReferencedPanel(string uiOwner, ReferencedPanelContainer referencedPanelContainer);
            void ChangePanelVisibility(string panelId, bool visible);
        }

        private IGUITool guiTool;

        public IGUITool GUITool { get { return guiTool; } }

        public void SetGUITool(IGUITool tool)
        {
            guiTool = tool;
        }
    }
}

namespace GUILibraryInterfaces.DialogBox
{
    using GUILibraryInterfaces.BaseClassContainer;

    /// <summary>A dialog box panel: the DTM hands it user data and reads back its result.</summary>
    public class PSDialogBoxGeneric : PanelContainer
    {
        public object Result { get; set; }
        public object[] UserData { get; private set; }

        public void SetUserData(object[] userData)
        {
            UserData = userData;
        }
    }

    public class CommandBar : Control
    {
    }
}
