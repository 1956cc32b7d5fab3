// Stand-in for the maker's GUILibraryInterfaces assembly (not available): the contracts between the DTM's panels,
// widgets and presenters and HMIManager. Only the members HMIManager and its callers use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using GUILibraryInterfaces.Common;
using GUILibraryInterfaces.LinkerWidgetToPM;
using KernelInterfaces.Techno;

namespace GUILibraryInterfaces.Common
{
    public enum ActionType
    {
        Sync,
        Async
    }

    /// <summary>The DTM services a widget action runs.</summary>
    public class ActionProperty
    {
        public ActionType ActionType { get; set; }
        public string SynchronousServiceId { get; set; }
        public string AsynchronousServiceId { get; set; }
    }

    /// <summary>The DTM attribute a widget property is linked to.</summary>
    public class PropertyModel
    {
        public string AttributeName { get; set; }
    }

    public interface IUICulture
    {
        void SuspendUI();
        void ChangeUICulture(CultureInfo culture);
        void ResumeUI();
    }
}

namespace GUILibraryInterfaces.LinkerWidgetToPM
{
    public interface IUIHandler
    {
        void OnWidgetPropertyChanged(IWidgetControl widget, string propertyName);
        void LinkedDataHasChanged(string attributePath, object propertyvalue);
        void OnWidgetAction(IActionsControl widget, string eventName, ActionProperty action);
        object GetFullAbsoluteBinPath();
    }

    public interface IPropertyValue
    {
        void SetPropertyValue(string propertyName, object propertyValue);
        object GetPropertyValue(string propertyName);
    }

    /// <summary>A widget whose properties are linked to DTM attributes.</summary>
    public interface IWidgetControl : IPropertyValue
    {
        Dictionary<string, PropertyModel> GetAttributesPropertiesList();
        void SetPropertiesSubscriber(IUIHandler handler);
    }

    /// <summary>A widget whose actions run DTM services.</summary>
    public interface IActionsControl
    {
        void SetActionSubscriber(IUIHandler handler);
    }

    public class WidgetProperty
    {
        public WidgetProperty(IWidgetControl widget, string propertyName)
        {
            Widget = widget;
            PropertyName = propertyName;
        }

        public IWidgetControl Widget { get; private set; }
        public string PropertyName { get; private set; }
    }
}

namespace GUILibraryInterfaces.Architecture
{
    public interface IHelpManager
    {
        void ShowHelp(string deviceID);
        bool ShowHelp2(Control control, string deviceID);
        void ShowHelp(Control control, string deviceID);
        object GetFromExtraDataPM(string attributeFullPath);
        bool ShowContextHelp();
    }

    public delegate void ActionEventHandler(string deviceId);
}

namespace GUILibraryInterfaces.UIPresenter
{
    public delegate IAsyncResult ISendUIRequestHandler(object sender, UiRequestMessage[] requests, Delegate callback);

    public delegate UiResponseMessage[] IWaitUIResponseHandler(object sender, IAsyncResult asyncResult);

    /// <summary>The presenter of a DTM's panel, created by the panel.</summary>
    public interface IHMIPresenter
    {
        event ISendUIRequestHandler sendUIRequestHandler;
        event IWaitUIResponseHandler waitUIResponseHandler;
        GUILibraryInterfaces.Architecture.IHelpManager HelpManager { get; set; }
        void Initialize(Dictionary<WidgetProperty, string> psProperties);
        void SetInfo(string infoName, object[] info);
        void SetPSProperty(string attributePath, object value);
        void SetMessagesFromExternal(UiEventMessage[] eventMessages);
        void Release();
    }
}
