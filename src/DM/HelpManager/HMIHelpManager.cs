/*
 * Opens help for a device. The id passed in is a tag string, and its HHID entry is extracted
 * first. That entry is resolved through the HMI manager into a file path, navigation type, context
 * and MIME type. The file is then shown in HTML Help for CHM files or in the PDF viewer through
 * PdfHelper. SetHMIManager must be called first, because every lookup goes through that manager.
 * The three public show methods share this flow and differ in the parent control given to HTML
 * Help, and in ShowHelp2 checking ShowContextHelp first and returning a bool.
 */
using System.Diagnostics;
using System.Windows.Forms;

using CommonDomain.HelpManager.Common;

using GUILibraryInterfaces.Architecture;
using IHelpManager = GUILibraryInterfaces.Architecture.IHelpManager;

namespace HMIManager.HelpManager
{
    public class HMIHelpManager : IHelpManager
    {
        /// <summary>
        /// Set by SetHMIManager; GetHelpContext, GetFromExtraDataPM and ShowContextHelp dereference
        /// it.
        /// </summary>
        Manager.HMIManager hmiManager;
        /// <summary>
        /// Created on the first PDF request and reused afterwards, so its DDE client is kept across
        /// calls.
        /// </summary>
        PdfHelper pdfHelper;

        /// <summary>
        /// <c>SetHMIManager</c> sets the HMI manager
        /// </summary>
        public void SetHMIManager(Manager.HMIManager manager)
        {
            this.hmiManager = manager;
        }


        /// <summary>
        /// <c>ShowHelp</c> launches the right application (acrobat, hh..) that opens the file along with
        /// the given context
        /// </summary>
        public void ShowHelp(string deviceID)
        {

            // Each step below returns silently when it yields nothing: no HHID entry in the tag,
            // or no help data or an empty context for that entry.
            if (string.IsNullOrEmpty(deviceID))
                return;

            string LTagValue = SetDisplayHelpParams(deviceID);
            if (string.IsNullOrEmpty(LTagValue))
                return;

            // Launch the appropriate viewer
            HelpContext helpContextValues = GetHelpContext(LTagValue);
            if (string.IsNullOrEmpty(helpContextValues.Context))
                return;

            // The MIME type is compared case-insensitively. Types other than CHM and PDF, and
            // navigation types other than the two handled for each format, show nothing.
            if (helpContextValues.MimeType.ToLower() == "application/chm")
            {
                switch (helpContextValues.NavigationType)
                {
                    // Topic-id navigation passes the context as the topic id; topic navigation
                    // passes it as a keyword for the help file.
                    case (int)Constants._NAVIGATION_TYPE_TOPICID:
                        Help.ShowHelp(null, helpContextValues.FilePath, HelpNavigator.TopicId, helpContextValues.Context);
                        break;
                    case (int)Constants._NAVIGATION_TYPE_TOPIC:
                        Help.ShowHelp(null, helpContextValues.FilePath, helpContextValues.Context);
                        break;
                }
            }
            else if (helpContextValues.MimeType.ToLower() == "application/pdf")
            {
                if (pdfHelper == null)
                    pdfHelper = new PdfHelper();

                // Failures while starting or talking to the viewer are only traced, so the caller
                // never sees them; the false result that PdfHelper returns on DDE errors is also
                // ignored.
                try
                {
                    switch (helpContextValues.NavigationType)
                    {
                        case (int)Constants._NAVIGATION_TYPE_PAGENO: pdfHelper.OpenPageNo(helpContextValues.FilePath, helpContextValues.Context); break;
                        case (int)Constants._NAVIGATION_TYPE_NAMEDDEST: pdfHelper.OpenNamedDest(helpContextValues.FilePath, helpContextValues.Context); break;
                    }
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("Help:: Error launching pdf help. Message=" + ex.Message);
                }
            }
        }


        /// <summary>
        /// Follows the same flow as the control overload of ShowHelp, but first asks the HMI
        /// manager whether context help is enabled. It returns false when help is disabled or
        /// cannot be resolved. True means every lookup succeeded, even if the MIME type or
        /// navigation type matched no viewer.
        /// </summary>
        public bool ShowHelp2(System.Windows.Forms.Control control, string deviceID)
        {
            if (string.IsNullOrEmpty(deviceID))
                return false;

            if (!ShowContextHelp())
                return false;

            string LTagValue = SetDisplayHelpParams(deviceID);
            if (string.IsNullOrEmpty(LTagValue))
                return false;

            // Launch the appropriate viewer
            HelpContext helpContextValues = GetHelpContext(LTagValue);
            if (string.IsNullOrEmpty(helpContextValues.Context))
                return false;

            if (helpContextValues.MimeType.ToLower() == "application/chm")
            {
                switch (helpContextValues.NavigationType)
                {
                    case (int)Constants._NAVIGATION_TYPE_TOPICID:
                        Help.ShowHelp(control, helpContextValues.FilePath, HelpNavigator.TopicId, helpContextValues.Context);
                        break;
                    case (int)Constants._NAVIGATION_TYPE_TOPIC:
                        Help.ShowHelp(control, helpContextValues.FilePath, helpContextValues.Context);
                        break;
                }
            }
            else if (helpContextValues.MimeType.ToLower() == "application/pdf")
            {
                if (pdfHelper == null)
                    pdfHelper = new PdfHelper();
                try
                {
                    switch (helpContextValues.NavigationType)
                    {
                        case (int)Constants._NAVIGATION_TYPE_PAGENO: pdfHelper.OpenPageNo(helpContextValues.FilePath, helpContextValues.Context); break;
                        case (int)Constants._NAVIGATION_TYPE_NAMEDDEST: pdfHelper.OpenNamedDest(helpContextValues.FilePath, helpContextValues.Context); break;
                    }
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("Help:: Error launching pdf help. Message=" + ex.Message);
                }
            }

            return true;
        }

        /// <summary>
        /// The control becomes the parent of the HTML Help window; the overload without a control
        /// passes null.
        /// </summary>
        public void ShowHelp(System.Windows.Forms.Control control, string deviceID)
        {
            if (string.IsNullOrEmpty(deviceID))
                return;

            string LTagValue = SetDisplayHelpParams(deviceID);
            if (string.IsNullOrEmpty(LTagValue))
                return;

            // Launch the appropriate viewer
            HelpContext helpContextValues = GetHelpContext(LTagValue);
            if (string.IsNullOrEmpty(helpContextValues.Context))
                return;

            if (helpContextValues.MimeType.ToLower() == "application/chm")
            {
                switch (helpContextValues.NavigationType)
                {
                    case (int)Constants._NAVIGATION_TYPE_TOPICID:
                        Help.ShowHelp(control, helpContextValues.FilePath, HelpNavigator.TopicId, helpContextValues.Context);
                        break;
                    case (int)Constants._NAVIGATION_TYPE_TOPIC:
                        Help.ShowHelp(control, helpContextValues.FilePath, helpContextValues.Context);
                        break;
                }
            }
            else if (helpContextValues.MimeType.ToLower() == "application/pdf")
            {
                if (pdfHelper == null)
                    pdfHelper = new PdfHelper();

                try
                {
                    switch (helpContextValues.NavigationType)
                    {
                        case (int)Constants._NAVIGATION_TYPE_PAGENO: pdfHelper.OpenPageNo(helpContextValues.FilePath, helpContextValues.Context); break;
                        case (int)Constants._NAVIGATION_TYPE_NAMEDDEST: pdfHelper.OpenNamedDest(helpContextValues.FilePath, helpContextValues.Context); break;
                    }
                }
                catch (System.Exception ex)
                {
                    Trace.WriteLine("Help:: Error launching pdf help. Message=" + ex.Message);
                }
            }

        }

        /// <summary>
        /// Splits the tag on ';' and returns the first entry starting with "HHID", minus its first
        /// six characters. Example: "X;HHID::Main" gives "Main", with four letters and the
        /// two-character splitter removed. Returns null when no entry matches; an entry shorter
        /// than six characters makes Remove throw.
        /// </summary>
        private string SetDisplayHelpParams(string TagValue)
        {
            string[] helpContexts = TagValue.Split(';');
            foreach (string context in helpContexts)
            {
                // We have found the 'HHID::'
                if (context.Contains("HHID") && context.StartsWith("HHID", System.StringComparison.Ordinal))
                {
                    // return the actual path of the PDF/CHM contained after '::'
                    return context.Remove(0, 6);
                }
            }
            return null;
        }

        /// <summary>
        /// <c>GetHelpContext</c> returns the File/Context/NavType/MimeType for Help associated with the given identifier
        /// </summary>
        private HelpContext GetHelpContext(string deviceID)
        {
            HelpContext ctxToReturn = new HelpContext();
            // The help data is read by position: [0] is a file path relative to the bin folder,
            // [1] the navigation type, [2] the context and [3] the MIME type. With null data the
            // struct keeps its defaults, so Context is null and the callers stop.
            object[] helpData = hmiManager.RetreiveHelpData(deviceID);


            if (helpData != null)
            {
                // Example: a bin path "bin" and "Help\dev.chm" give "bin\Help\dev.chm"; a rooted
                // stored path replaces the bin path entirely.
                string chmFilePath = System.IO.Path.Combine(hmiManager.GetFullAbsoluteBinPath().ToString(), helpData[0].ToString());
                ctxToReturn.FilePath = chmFilePath;
                int helpNavigationType;
                // A navigation type that does not parse leaves 0, the topic-id value, so a CHM
                // file would then open by topic id.
                int.TryParse(helpData[1].ToString(), out helpNavigationType);
                ctxToReturn.NavigationType = helpNavigationType;
                ctxToReturn.Context = helpData[2].ToString();
                ctxToReturn.MimeType = helpData[3].ToString();

            }

            return ctxToReturn;
        }

        /// <summary>
        /// Delegates to the HMI manager, which looks the value up in its extra data by attribute
        /// path.
        /// </summary>
        public object GetFromExtraDataPM(string attributeFullPath)
        {
            return hmiManager.GetFromExtraDataPM(attributeFullPath);
        }


        /// <summary>
        /// Used here only by ShowHelp2, which skips showing help when this returns false.
        /// </summary>
        public bool ShowContextHelp()
        {
            return hmiManager.GetShowHelp();
        }

    }


}
