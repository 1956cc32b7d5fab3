using System;
using System.Windows.Forms;
using System.Diagnostics;
using NDde;
using NDde.Client;
using Microsoft.Win32;

using CommonTools.Application;
using CommonDomain.HelpManager.Common;

namespace HMIManager.HelpManager
{
    /// <summary>
    /// <c>PdfHelper</c> opens PDF help documents in the Acrobat viewer through DDE
    /// </summary>
    public sealed class PdfHelper
    {
        /// <summary>
        /// <c>ddeClient</c> member holds the reference to the real DDE client object
        /// </summary>
        private DdeClient ddeClient = null;

        /// <summary>
        /// <c>Constructor</c>
        /// </summary>
        public PdfHelper()
        {

            // Determine the application and topic
            string application = string.Empty;
            string topic = string.Empty;
            GetApplicationId(out application, out topic);
            // Either registry value is enough to use the registry pair. The code falls back to
            // Acroview/Control only when both are empty.
            if (!string.IsNullOrEmpty(application) || !string.IsNullOrEmpty(topic))
            {
                ddeClient = new DdeClient(application, topic);
            }
            else
            {
                ddeClient = new DdeClient("Acroview", "Control");
            }
        }

        /// <summary>
        /// <c>GetApplicationId</c> method computes the Application Name pointing to a Dde Server for PDF viewing
        /// and the corresponding Topic Name within that server
        /// </summary>
        private void GetApplicationId(out string application, out string topic)
        {
            application = string.Empty;
            topic = string.Empty;

            // Any registry error leaves both outputs empty, which sends the constructor to its
            // fixed fallback.
            try
            {
                // Read registry for AcroviewR9
                object application9 = Registry.GetValue(@"HKEY_CLASSES_ROOT\acrobat\shell\open\ddeexec\application", "", null);
                object topic9 = Registry.GetValue(@"HKEY_CLASSES_ROOT\acrobat\shell\open\ddeexec\topic", "", null);

                // HKEY_CLASSES_ROOT is read first, and the machine-wide classes key is consulted
                // only when both values are missing there.
                if (application9==null && topic9==null)
                {
                    application9 = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\acrobat\shell\open\ddeexec\application", "", null);
                    topic9 = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Classes\acrobat\shell\open\ddeexec\topic", "", null);
                }

                int version;
                // An unreadable or empty version parses to 0, which keeps the application name
                // from the registry.
                int.TryParse(GetAdobeInstalledVersion(),out version);
                if (application9 != null & topic9 != null)
                {
                    // From version 10 onward the service name embeds the version number. For
                    // example, version 11 gives 'AcroviewR11'.
                    application = (version >= 10) ? ("AcroviewR" + version) : application9.ToString();
                    topic = topic9.ToString();
                }
            }
            catch (Exception)
            {
            }
        }

        private string GetAdobeInstalledVersion()
        {
           string adobeVersion = string.Empty;
            try 
            {
               RegistryKey adobeKey = null;
               // On a 64-bit system the 32-bit registry view under Wow6432Node is read.
               string softwareKey = ApplicationInformation.Is64Bit() ? @"SOFTWARE\Wow6432Node" : @"SOFTWARE\";
               RegistryKey AcrobatKey = Registry.LocalMachine.OpenSubKey(softwareKey).OpenSubKey("Adobe");
               if(AcrobatKey !=null)
               {
                   adobeKey = AcrobatKey.OpenSubKey(@"Acrobat Reader");
               }

               if (adobeKey != null)
               {
                   // Every subkey is visited, and the last one to set a version wins.
                   string[] productName = adobeKey.GetSubKeyNames();
                   // If Adobe version is 9 or later
                   // No Longer Sub key is present corresponding to version. Default Key will be used.
                   foreach (string subKeyName in productName)
                   {
                       // For Adobe Acrobat Readder DC, no Subkey corresponding to version is present
                       if ("DC".Equals(subKeyName))
                       {
                           // Get the version info from the file registered under "HKEY_CLASSES_ROOT\acrobat\DefaultIcon"
                           object application9 = Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\acrobat\DefaultIcon\", "", null);
                           if (application9 != null)
                           {
                               // For the DC subkey, the version is the major file version of the
                               // file registered as the acrobat default icon.
                               adobeVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(application9.ToString()).FileMajorPart.ToString();
                           }
                       }
                       else
                       {
                           // A name like '11.0' gives '11'. A name without a dot makes Substring
                           // throw, and the catch then returns the version found so far.
                           adobeVersion = subKeyName.Substring(0, subKeyName.IndexOf('.'));
                       }
                   }
               }
            }
            catch(Exception)
            {
            }
            return adobeVersion;
        }

        /// <summary>
        /// <c>Connect</c> method connects the DDE Client object to the DDE Server by effectively launching the
        /// DDE Server
        /// </summary>
        public bool Connect()
        {
            // Allows at most two connection attempts and one viewer launch. A first DdeException
            // starts the Acrobat executable and waits until it accepts input, and a second one
            // gives up.
            bool launch = false;
            bool finished = false;
            bool aggressiveLaunching = false;

            // finished keeps the loop running after the launch, so the connection is retried
            // exactly once.
            while ((!launch) || finished)
            {
                try
                {
                    ddeClient.Connect();
                    launch = true;
                    finished = false;
                }

                catch (DdeException)
                {
                    if (!aggressiveLaunching)
                    {
                        try
                        {
                            Process processHelper = new Process();
                            processHelper.StartInfo.FileName = Constants._ACROBAT_EXE;
                            processHelper.Start();
                            processHelper.WaitForInputIdle();
                        }
                        catch (System.ComponentModel.Win32Exception e)
                        {
                            // A failed process start leaves Connect through this exception instead
                            // of returning false.
                            throw e;
                        }
                        launch = false;
                        finished = true;
                        aggressiveLaunching = true;
                    }
                    else // Trying a second time to launch was of no use Adobe does not seem available
                        break;
                }
            } // While
            // The result reflects the client state, so it is false when both attempts fail.
            return ddeClient.IsConnected;
        }

        /// <summary>
        /// <c>OpenDocument</c> method opens the document representing by the given file name
        /// </summary>
        public bool OpenDocument(string fileName)
        {
            try
            {
                if (!ddeClient.IsConnected)
                    Connect();

                if (ddeClient.IsConnected)
                {                    
                    // Backslashes are doubled inside the quoted DDE argument. The timeout is in
                    // milliseconds, so 50000 is 50 seconds.
                    ddeClient.Execute(string.Format(Constants.CMD_DOC_OPEN,fileName.Replace(@"\", @"\\")), 50000);
                }
            }
            catch (DdeException)
            {
                // Only DdeException maps to false. Other exceptions, including a failed viewer
                // launch, reach the caller.
                return false;
            }
            return true;
        }

        /// <summary>
        /// <c>OpenNamedDest</c> method opens the document and navigates to the position given by the destination
        /// </summary>
        public bool OpenNamedDest(string fileName, string namedDest)
        {

            try
            {
                if (!ddeClient.IsConnected)
                    Connect();

                if (ddeClient.IsConnected)
                {

                    // The document is opened first, and the go-to command then names the same
                    // escaped path.
                    ddeClient.Execute(string.Format(Constants.CMD_DOC_OPEN, fileName.Replace(@"\", @"\\")), 50000);
                    
                    string command = string.Format(Constants.CMD_GOTO_NAMEDDEST, fileName.Replace(@"\", @"\\"),namedDest);
                    ddeClient.Execute(command, 50000);
                }
            }
            catch (DdeException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// <c>OpenPageNo</c> method opens the document and navigates to the position given by the page number
        /// </summary>
        public bool OpenPageNo(string fileName, string pageNo)
        {
           
            try
            {
                if (!ddeClient.IsConnected)
                    Connect();

                if (ddeClient.IsConnected)
                {

                    ddeClient.Execute(string.Format(Constants.CMD_DOC_OPEN, fileName.Replace(@"\", @"\\")), 50000);

                    // pageNo is inserted as given, without escaping.
                    string command = string.Format(Constants.CMD_GOTO_PAGENO, fileName.Replace(@"\", @"\\"), pageNo);
                    ddeClient.Execute(command, 50000);
                }
            }
            catch (DdeException)
            {
                return false;
            }

            return true;
        }
    }
}
