/*
 * Checks two help-file helpers without opening a viewer. PdfHelper's DDE commands are captured
 * from Trace output through a temporary listener. Utilities' MIME lookup reads a content type that
 * the test registers under HKEY_CLASSES_ROOT for a throwaway extension.
 */
using System.Diagnostics;
using System.IO;
using CommonDomain.HelpManager.Common;
using HMIManager.HelpManager;
using Microsoft.Win32;
using Xunit;

namespace HMIManager.Tests
{
    public class HelpFileTests
    {
        [Fact]
        public void PdfHelperSendsTheDdeCommandsWithBackslashesDoubled()
        {
            StringWriter output = new StringWriter();
            TextWriterTraceListener listener = new TextWriterTraceListener(output);
            Trace.Listeners.Add(listener);
            try
            {
                PdfHelper pdfHelper = new PdfHelper();
                Assert.True(pdfHelper.OpenNamedDest(@"C:\Help\Pump.pdf", "Wiring"));
                Assert.True(pdfHelper.OpenPageNo(@"C:\Help\Pump.pdf", "12"));
                // Flush moves buffered listener text into the StringWriter before it is read
                // below.
                Trace.Flush();
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }

            // Each open call writes two lines, DocOpen and then the navigation command, with every
            // backslash in the path doubled.
            Assert.Equal(new[]
            {
                @"DDE Acroview|Control: [DocOpen(""C:\\Help\\Pump.pdf"")]",
                @"DDE Acroview|Control: [DocGoToNameDest(""C:\\Help\\Pump.pdf"",""Wiring"")]",
                @"DDE Acroview|Control: [DocOpen(""C:\\Help\\Pump.pdf"")]",
                @"DDE Acroview|Control: [DocGoTo(""C:\\Help\\Pump.pdf"",""12"")]",
            }, output.ToString().TrimEnd().Split('\n'));
        }

        [Fact]
        public void MimeTypeComesFromTheRegisteredExtensionElseTheDefault()
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(".hmitest"))
                key.SetValue("Content Type", "application/x-hmitest");
            try
            {
                // The lookup ignores case: ".HMITEST" finds the key created as ".hmitest".
                Assert.Equal("application/x-hmitest", Utilities.GetMimeTypes(@"C:\Help\Pump.HMITEST"));
                Assert.Equal("application/octetstream", Utilities.GetMimeTypes("Pump.unknownext"));
                Assert.Equal("pdf", Utilities.GetFileExtension(@"C:\Help\Pump.PDF"));
            }
            finally
            {
                Registry.ClassesRoot.DeleteSubKeyTree(".hmitest");
            }
        }
    }
}
