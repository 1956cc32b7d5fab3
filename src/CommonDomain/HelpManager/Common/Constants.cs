using System;

namespace CommonDomain.HelpManager.Common
{
    /// <summary>
    /// Shared string and number keys for the help components. The navigation type values 0 to 3 are
    /// compared, cast to int, with the number parsed from help data. A CHM file honours topic ID
    /// (0) and topic (1). A PDF honours named destination (2) and page number (3). A help tag is a
    /// ';'-separated list whose 'HHID' segment is followed by the '::' splitter, so that prefix is
    /// six characters long. The DDE command formats take the file path with each backslash doubled,
    /// so C:\Help\a.pdf becomes [DocOpen("C:\\Help\\a.pdf")]. The service and topic pair
    /// 'Acroview'/'Control' is the same pair PdfHelper falls back to when the registry gives
    /// neither.
    /// </summary>
    public class Constants
    {
        /// <summary>
        /// <c>_GUIMANAGER_PORT_ID</c> the port identifier with  the HelpModel component
        /// </summary>
        public const string _GUIMANAGER_PORT_ID = "GUIManagerPort";
        /// <summary>
        /// <c>_PARAMETER_MANAGER_PORT_ID</c> the port identifier with the ControlModel component
        /// </summary>
        public const string _PARAMETER_MANAGER_PORT_ID = "ParametersManager";
        /// <summary>
        /// <c>_HELP_MANAGER_PORT_ID</c> the port identifier with the HelpManager component
        /// </summary>
        public const string _HELP_MANAGER_PORT_ID = "HelpManagerPort";
        /// <summary>
        /// <c>_EXCEPTION_OWNER</c> the identification of the HelpManager for Exceptions
        /// </summary>
        public const string _EXCEPTION_OWNER = "owner";
        /// <summary>
        /// <c>_EXCEPTION_PARAMETERPORT</c> the identification of the HelpManager for ParameterPort in exceptions
        /// </summary>
        public const string _EXCEPTION_PARAMETERPORT = "IParameterPort";
        /// <summary>
        /// _HELPFILE_ATTRIBUTE_ID is the help file attribute ID
        /// </summary>
        public const string _HELPFILE_ATTRIBUTE_ID = "HelpFile";
        /// <summary>
        /// <c>_HELPCONTEXT_ATTRIBUTE_ID</c> the help context attribute path
        /// </summary>
        public const string _HELPCONTEXT_ATTRIBUTE_ID = "HelpContext";
        /// <summary>
        /// <c>_NAVIGATION_TYPE_ATTRIBUTE_ID</c> the navigation type attribute path
        /// </summary>
        public const string _NAVIGATION_TYPE_ATTRIBUTE_ID = "NavigationType";
        /// <summary>
        /// <c>_HELP_IDENTIFIER</c> the key used in the extra data to store associated context
        /// </summary>
        public const string _HELP_IDENTIFIER = "Help::HelpIdentifier";
        /// <summary>
        /// _HELP_FULLINFORMATION_ID is the HelpContent Attribute ID
        /// </summary>
        public const string _HELP_FULLINFORMATION_ID = "HelpContext::HelpTopic::";

        /// <summary>
        /// _HELPMODEL_ID is ID of the Help Model
        /// </summary>
        public const string _HELPMODEL_ID = "Help";

        #region Windows Keys

        /// <summary>
        /// WM_KEYDOWN is the Win32 message code for a key press. HelpFilter reacts only to this
        /// message, and only when its WParam is the F1 virtual key, so every other message and key
        /// passes through.
        /// </summary>
        public enum WindowsMessages
        {
            // Key down
            WM_KEYDOWN = 0x0100
        }


        #endregion

        #region NavigationType const

        /// <summary>
        /// <c>_NAVIGATION_TYPE_TOPICID</c> 0 designated a navigation based on a topic ID
        /// </summary>
        public const uint _NAVIGATION_TYPE_TOPICID = 0u;
        /// <summary>
        /// <c>_NAVIGATION_TYPE_TOPIC</c> 1 designates a navigation based on a topic
        /// </summary>
        public const uint _NAVIGATION_TYPE_TOPIC = 1u;
        /// <summary>
        /// <c>_NAVIGATION_TYPE_NAMEDDEST</c> 2 designates a navigation based on a named destination
        /// </summary>
        public const uint _NAVIGATION_TYPE_NAMEDDEST = 2u;
        /// <summary>
        /// <c>_NAVIGATION_TYPE_PAGENO</c> 3 designates a base navigation based on a page number
        /// </summary>
        public const uint _NAVIGATION_TYPE_PAGENO = 3u;


        #endregion

        #region Mime constants

        /// <summary>
        /// _MIME_TYPE is the default mime type for a CCD help file
        /// </summary>
        public const string _MIME_TYPE = "application/octetstream";


        /// <summary>
        /// _MIME_TYPE_REGISTRYKEY is the key to retreive mime type in registry
        /// </summary>
        public const string _MIME_TYPE_REGISTRYKEY = "Content Type";

        /// <summary>
        /// _ACROBAT_EXE is the pdf adobe application in the CCD environnement
        /// </summary>
        public const string _ACROBAT_EXE = "AcroRd32.exe";

        /// <summary>
        /// _HHID is the help id tag
        /// </summary>
        public const string _HHID = "HHID";

        /// <summary>
        /// _FILE_TYPE_PDF is the pdf mime type
        /// </summary>
        public const string _FILE_TYPE_PDF = "application/pdf";
        /// <summary>
        /// _FILE_TYPE_CHM is the chm mime type
        /// </summary>
        public const string _FILE_TYPE_CHM = "application/chm";


        #endregion

        #region Mime walker constants

        /// <summary>
        /// _MENU_ELEMENT_DEVICE is xml tag for device
        /// </summary>
        public const string _MENU_ELEMENT_DEVICE = "Device";
        /// <summary>
        /// _MENU_ELEMENT_ID is xml tag for device content id 
        /// </summary>
        public const string _MENU_ELEMENT_ID = "ID";
        /// <summary>
        /// _MENU_ELEMENT_DISPLAYNAME is xml tag for the display name (eg : Abstract, Technical Description...)
        /// </summary>
        public const string _MENU_ELEMENT_DISPLAYNAME = "DisplayName";
        /// <summary>
        /// _MENU_ELEMENT_MIMETYPE is xml tag for the content mime type
        /// </summary>
        public const string _MENU_ELEMENT_MIMETYPE = "MimeType";
        /// <summary>
        /// _MENU_ELEMENT_PATH is xml tag for the path of the file
        /// </summary>
        public const string _MENU_ELEMENT_PATH = "Path";
        /// <summary>
        /// _MENU_ELEMENT_LANGUAGECODE is xml tag for the language code (FR,EN...) of the content (for a given device)
        /// </summary>
        public const string _MENU_ELEMENT_LANGUAGECODE = "LanguageCode";
        /// <summary>
        /// _MENU_ELEMENT_LOCALIZEDINFO is xml tag for the localized information for a give languge
        /// </summary>
        public const string _MENU_ELEMENT_LOCALIZEDINFO = "LocalizedInfo";

        /// <summary>
        /// _HHID_SPLITTER is the HHID splitter
        /// </summary>
        public const string _HHID_SPLITTER = "::";
        /// <summary>
        /// _HHID_DELIMITER is delimiter between Help Context and HTML Help Viewer tag
        /// </summary>
        public const char _HHID_DELIMITER = ';';

        /// <summary>
        /// _DDE_SERVICE_ID is main service id for DDE 
        /// </summary>
        public const string DDE_SERVICE_ID = "Acroview";
        /// <summary>
        /// _DDE_TOPIC_ID is topic id for DDE
        /// </summary>
        public const string DDE_TOPIC_ID = "Control";
        /// <summary>
        /// _CMD_DOC_OPEN is open document command
        /// </summary>
        public const string CMD_DOC_OPEN = "[DocOpen(\"{0}\")]";
        /// <summary>
        /// _CMD_GOTO_NAMEDDEST is go to named destination document command
        /// </summary>
        public const string CMD_GOTO_NAMEDDEST = "[DocGoToNameDest(\"{0}\",\"{1}\")]";
        /// <summary>
        /// _CMD_GOTO_PAGENO is go to page number document command
        /// </summary>
        public const string CMD_GOTO_PAGENO = "[DocGoTo(\"{0}\",\"{1}\")]";

        public const string EXTRA_DATA_PM_MODEL = "ExtraDataPM";
        public const string GRID_COLUMN_ATTRIBUTE_MAPPING_CONFIG = "GridColumnAttributeMapping";
        public const string MAPPED_HELP_CONTEXT_COLUMN = "MappedHelpContext";
        public const string MAPPED_CODE_COLUMN = "MappedCode";

        #endregion
    }
}
