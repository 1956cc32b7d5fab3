/*
 * Holds what the HMI manager keeps for one screen: its panel and presenter, the users that
 * reference it, the panels it references, and lists of functional properties grouped under string
 * keys. Values flow both ways through the process-signal table, which maps each widget property to
 * an attribute path. A widget change goes out to the presenter by path, and a data change on a
 * path is written into every widget property bound to that path. Widget actions and the bin path
 * are passed on to the manager given at construction. Release unloads the panel and drops the
 * manager, while Dispose only disposes the panel.
 */
using System;
using System.Collections.Generic;
using GUILibraryInterfaces.BaseClassContainer;
using GUILibraryInterfaces.FunctionalPanel;
using GUILibraryInterfaces.UIPresenter;
using GUILibraryInterfaces.Architecture;
using GUILibraryInterfaces.LinkerWidgetToPM;
using GUILibraryInterfaces.Common;
using KernelInterfaces.Architecture;

namespace HMIManager
{
    public class ScreenData : IUIHandler
    {
        public const string VIRTUAL_REFERENCED_ROOT_PANEL = "VIRTUAL_REFERENCED_ROOT_PANEL";
        public const string VIRTUAL_CHILD_REFERENCED_PANEL = "VIRTUAL_CHILD_REFERENCED_PANEL";

        #region Fields
        private bool isMultiProcSupporterd;
        private string ownerUIModule;
        private string id;
        private string assembly;

        private PanelContainer panel;
        private string panelType;
        private IHMIPresenter hmiPresenter;
        private string presenterType;

        /// <summary>
        /// Entries are "owner|panelId" strings built by AddUser. Duplicates are kept, so each
        /// AddUser needs its own RemoveUser.
        /// </summary>
        private List<string> usersList;
        /// <summary>
        /// Maps a referenced panel container to its screen. It is exposed as-is through
        /// ReferencedPanelsList and filled by callers.
        /// </summary>
        private Dictionary<ReferencedPanelContainer, ScreenData> referencedPanelsList;
        /// <summary>
        /// The screen this one was cloned from. It is set only by the constructor and is exposed
        /// read-only through OriginalPanel.
        /// </summary>
        private ScreenData originalPanel;
        private HMIManager.Manager.IHMIManager hmiManager;

        private bool isInstanceUsed;
        private bool isDialogBox;
        private bool isLinked;
        private string configurationData;

        private Dictionary<string, List<FunctionalProperty>> functionnalPropertiesList;

        /// <summary>
        /// Maps each bound widget property to the attribute path it follows.
        /// CreateWidgetPropertyLink fills it and LinkedDataHasChanged reads it. One path may appear
        /// under many widget properties.
        /// </summary>
        private Dictionary<WidgetProperty, string> PSPropertiesList;

        private bool isEnabled;
        private bool visible;
        #endregion

        /// <summary>
        /// The presenter is not a parameter. It must be assigned through Presenter before widget
        /// changes arrive. Every screen starts unlinked, with no users and with empty property
        /// tables.
        /// </summary>
        public ScreenData(string ownerModule,
                          string panelId,
                          bool multiProcSupported,
                          string assemblyName,
                          string fullNameType,
                          bool dialogBox,
                          bool isEnabled,
                          bool visible,
                          string configuration,
                          PanelContainer panelInstance,
                          ScreenData originalPanelUseToClone,
                          HMIManager.Manager.IHMIManager uiManager)
        {
            isMultiProcSupporterd = multiProcSupported;
            ownerUIModule = ownerModule;
            id = panelId;
            assembly = assemblyName;
            panelType = fullNameType;
            configurationData = configuration;

            usersList = new List<string>();
            referencedPanelsList = new Dictionary<ReferencedPanelContainer, ScreenData>();

            this.panel = panelInstance;

            isDialogBox = dialogBox;
            originalPanel = originalPanelUseToClone;
            hmiManager = uiManager;
            functionnalPropertiesList = new Dictionary<string, List<FunctionalProperty>>();
            PSPropertiesList = new Dictionary<WidgetProperty, string>();
            this.isEnabled = isEnabled;
            this.visible = visible;
            this.isLinked = false;
        }

        /// <summary>
        /// Unloads and detaches the panel but leaves it undisposed. It then clears the functional
        /// properties and drops the manager, after which OnWidgetAction and GetFullAbsoluteBinPath
        /// have no manager to call. The process-signal table and the users list are left as they
        /// are.
        /// </summary>
        public void Release()
        {
            if (panel != null)
            {
                if (panel.Parent != null)
                {
                    panel.Parent = null; // set parent to null if there is a parent, solve the problem : object released not disposed
                }

                panel.Unload();
                // Release FP GUITool
                if (panel is FunctionalPanel)
                {
                    // A functional panel also holds a GUI tool. Setting that tool to null leaves
                    // the unloaded panel with no reference to it.
                    FunctionalPanel fp = (FunctionalPanel)panel;
                    if (fp.GUITool != null)
                    {
                        fp.SetGUITool(null);
                    }
                }
            }
            functionnalPropertiesList.Clear();
            hmiManager = null;
        }

        /// <summary>
        /// Disposes the panel only. It neither unloads the panel nor clears any table, so a full
        /// teardown needs Release as well.
        /// </summary>
        public void Dispose()
        {
            if (panel != null)
            {
                panel.Dispose();
            }
        }

        #region Referenced screen management
        public int UsersListCount { get { return usersList.Count; } }
        /// <summary>
        /// Joins owner and panel id with "|". For example, AddUser("Main", "P1") stores "Main|P1",
        /// and adding it twice gives UsersListCount 2.
        /// </summary>
        public void AddUser(string uiOwner, string panelId)
        {
            this.usersList.Add(uiOwner + "|" + panelId);
        }

        /// <summary>
        /// Removes only the first matching entry and returns false when there is none. A key added
        /// twice therefore needs two calls to clear.
        /// </summary>
        public bool RemoveUser(string uiOwner, string panelId)
        {
            return this.usersList.Remove(uiOwner + "|" + panelId);
        }

        public string OwnerUIModule { get { return ownerUIModule; } }
        public bool MultiProcSupported { get { return isMultiProcSupporterd; } }
        public bool InstanceIsUsed { get { return isInstanceUsed; } set { isInstanceUsed = value; } }

        public Dictionary<ReferencedPanelContainer, ScreenData> ReferencedPanelsList { get { return referencedPanelsList; } }
        #endregion

        #region Get/Set Functionnal Properties
        /// <summary>
        /// Get all functionnal properties
        /// </summary>
        public Dictionary<string, List<FunctionalProperty>> GetFunctionnalProperties()
        {
            // Returns the live table, not a copy, so callers fill it directly; Release empties it.
            return this.functionnalPropertiesList;
        }
        #endregion

        #region Get/Set Process Signal Properties
        /// <summary>
        /// Get all PS properties
        /// </summary>
        public Dictionary<WidgetProperty, string> GetPSProperties()
        {
            // Returns the live table that CreateWidgetPropertyLink and LinkedDataHasChanged use.
            // Entries added here take part in the next data change.
            return this.PSPropertiesList;
        }
        #endregion
        #region FullNameType Properties
        public string Id { get { return id; } }
        public string Assembly { get { return assembly; } }

        /// <summary>
        /// Full type name provided in away of Assembly!Namespace.ClassName
        /// </summary>
        public string FullTypeName { get { return panelType; } }
        /// <summary>
        /// Full type name provided in away of Assembly!Namespace.ClassName
        /// </summary>
        public string PresenterFullTypeName { get { return this.presenterType; } }
        public IHMIPresenter Presenter { get { return hmiPresenter; } set { this.hmiPresenter = value; } }
        #endregion


        public String Configuration { get { return configurationData; } }
        public PanelContainer Panel { get { return panel; } set { panel = value; } }
        public ScreenData OriginalPanel { get { return originalPanel; } }

        public bool IsDialogBox { get { return this.isDialogBox; } }
        public bool IsEnabled { get { return this.isEnabled; } set { this.isEnabled = value; } }
        public bool Visible { get { return this.visible; } set { this.visible = value; } }
        public bool IsLinked { get { return isLinked; } set { this.isLinked = value; } }

        /// <summary>
        /// Dictionary.Add throws ArgumentException if this widget property is already linked.
        /// Relinking means removing the old entry through GetPSProperties first.
        /// </summary>
        public void CreateWidgetPropertyLink(WidgetProperty widgetProperty, string attributePath)
        {
            this.PSPropertiesList.Add(widgetProperty, attributePath);
        }

        #region IUIHandler Members
        /// <summary>
        /// Reads the widget's current value and takes the attribute path from the widget's own
        /// attribute list, not from PSPropertiesList, then sends both to the presenter. Any
        /// failure, such as an unknown property name or an unset Presenter, surfaces as a plain
        /// Exception carrying the property name and the original message.
        /// </summary>
        public void OnWidgetPropertyChanged(IWidgetControl widget, string propertyName)
        {
            try
            {
                object propertyvalue = widget.GetPropertyValue(propertyName);
                string attributePath = widget.GetAttributesPropertiesList()[propertyName].AttributeName;
                hmiPresenter.SetPSProperty(attributePath, propertyvalue);
            }
            catch (System.Exception ex)
            {
                throw new Exception("Error while affectation of the property :  widgetProperty %1 => %2".Replace("%1", propertyName).Replace("%2", ex.Message));
            }
        }

        /// <summary>
        /// Scans every link and writes the value into each widget property whose path matches
        /// exactly; a path with no link changes nothing. For example, with two widgets bound to
        /// "Tank.Level", a change on that path updates both.
        /// </summary>
        public void LinkedDataHasChanged(string attributePath, object propertyvalue)
        {
            foreach (KeyValuePair<WidgetProperty, string> pair in this.PSPropertiesList)
            {
                if (pair.Value == attributePath)
                {
                    string propertyName = pair.Key.PropertyName;
                    pair.Key.Widget.SetPropertyValue(propertyName, propertyvalue);
                }
            }
        }

        /// <summary>
        /// Hands the action to the manager, so this works only before Release has cleared it.
        /// </summary>
        public void OnWidgetAction(IActionsControl widget, string eventName, ActionProperty action)
        {
            hmiManager.ExecuteAction(widget, eventName, action);
        }

        /// <summary>
        /// Gets the full absolute bin path.
        /// </summary>
        public object GetFullAbsoluteBinPath()
        {
            // Also asks the manager, so it too is valid only before Release.
            return hmiManager.GetFullAbsoluteBinPath();
        }
        #endregion
    }
}
