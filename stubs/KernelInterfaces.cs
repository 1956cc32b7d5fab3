// Stand-in for the maker's KernelInterfaces assembly (not available): the frame's screen contracts and the
// UI messaging contracts between HMIManager and its DTM. Only the members HMIManager and its callers use.
using System;

namespace KernelInterfaces.Architecture
{
    /// <summary>A screen as the frame holds it: opened with a context, closed when its panel allows it.</summary>
    public interface IScreen
    {
        void Open(string context);

        /// <summary>Whether the frame warns the user before it closes the screen.</summary>
        bool DisplayWarningBeforeClosing { get; }

        /// <summary>Closes the screen; false when the screen refuses to be closed.</summary>
        bool Close();
    }

    public interface IPanelLoader
    {
        IScreen RetreiveUseOfScreen(string functionCallBufferXml);
        IScreen RetreiveUseOfScreenByPanelId(string panelId);
    }
}

namespace KernelInterfaces.Techno
{
    public abstract class UiRequestMessage
    {
        protected UiRequestMessage(string panelId)
        {
            PanelId = panelId;
        }

        public string PanelId { get; private set; }
    }

    public abstract class UiResponseMessage
    {
    }

    public abstract class UiEventMessage
    {
        public string PanelId { get; set; }
    }

    public delegate void DtmEventOccuredEventHandler(UiEventMessage[] eventMessages);

    public interface IAKUIMessaging
    {
        bool IsMultiProc { get; }
        event DtmEventOccuredEventHandler DtmSpecificEventOccured;
        IAsyncResult BeginSendMessages(UiRequestMessage[] requests, Delegate callback, object state);
        UiResponseMessage[] EndSendMessages(IAsyncResult asyncResult);
    }

    public interface INoComUIMessaging
    {
        IAsyncResult BeginSendNoComMessages(UiRequestMessage[] requests);
        UiResponseMessage[] EndSendNoComMessages(IAsyncResult asyncResult);
    }
}
