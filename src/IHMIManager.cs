using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.LinkerWidgetToPM;

namespace HMIManager.Manager
{
    /// <summary>
    /// Manager contract used by the HMI layer. GetFullAbsoluteBinPath returns object, so callers
    /// need its ToString form to obtain the path text.
    /// </summary>
    public interface IHMIManager
    {
        /// <summary>
        /// <c>ExecuteAction</c> performs the required action associated with a Gui control within
        /// the GUI using a function call to the ControlModel
        /// </summary>
        /// <param name="widget">
        /// <c>widget</c> the gui control
        /// </param>
        /// <param name="eventName">
        /// <c>eventName</c> event name associated with a control
        /// </param>
        void ExecuteAction(IActionsControl widget, string eventName, ActionProperty action);

        /// <summary>
        /// <c>GetFullAbsoluteBinPath</c> returns bin path
        /// </summary>
        /// <returns></returns>
        object GetFullAbsoluteBinPath();

    }
}
