// Stand-in for the maker's ArchitectureLayer assembly (not available): the kernel contract handed to panels and
// the base class of the screens the frame shows. Only the members HMIManager and the frame use.
using System.Windows.Forms;
using KernelInterfaces.Architecture;

namespace ArchitectureLayer.Architecture
{
    public interface IKernel
    {
    }
}

namespace ArchitectureLayer.HMI
{
    public interface IDomainScreen : IScreen
    {
    }

    /// <summary>A screen of the frame: the frame opens and closes it through <see cref="IScreen"/>.</summary>
    public class UserScreen : UserControl, IDomainScreen
    {
        public void Unload()
        {
            Removing();
        }

        public virtual void SetPresenterProperty(string type, string propertyName, string propertyValue)
        {
        }

        /// <summary>The screen leaves the frame.</summary>
        public virtual void Removing()
        {
            if (Parent != null)
                Parent.Controls.Remove(this);
        }

        protected virtual void BuildLayout(string context)
        {
        }

        protected virtual void DestroyLayout()
        {
        }

        protected virtual bool CanBeClosed { get; set; }

        protected virtual bool DisplayWarningBeforeClosing { get; set; }

        protected virtual bool BeforeClosing()
        {
            return true;
        }

        #region IScreen Members
        void IScreen.Open(string context)
        {
            BuildLayout(context);
        }

        bool IScreen.DisplayWarningBeforeClosing
        {
            get { return DisplayWarningBeforeClosing; }
        }

        bool IScreen.Close()
        {
            if (!CanBeClosed || !BeforeClosing())
                return false;

            DestroyLayout();
            Removing();
            return true;
        }
        #endregion
    }
}
