/*
 * Maps a file name's extension to a MIME type through the Windows registry, reduces a file name to
 * its bare lowercase extension, and validates an XML file against a schema file, turning any
 * schema violation into an exception.
 */
using Microsoft.Win32;
using System;
using System.Xml;
using System.Xml.Schema;

namespace CommonDomain.HelpManager.Common
{
    public static class Utilities
    {

        public static string GetMimeTypes(string Filename)
        {
            // The default type is kept when the extension has no registry key or the key has no
            // content-type value.
            string mimetype = Constants._MIME_TYPE;
            string ext = System.IO.Path.GetExtension(Filename).ToLower(System.Globalization.CultureInfo.CurrentCulture);
            RegistryKey rk = Registry.ClassesRoot.OpenSubKey(ext);
            if ((rk != null) && (rk.GetValue(Constants._MIME_TYPE_REGISTRYKEY)) != null)
            {
                mimetype = rk.GetValue(Constants._MIME_TYPE_REGISTRYKEY).ToString();
            }
            return mimetype;
        }

        public static string GetFileExtension(string FileName)
        {
            // Example: "Manual.PDF" gives ".PDF", then ".pdf", then "pdf"; a name without an
            // extension gives an empty string.
            return System.IO.Path.GetExtension(FileName).ToLower(System.Globalization.CultureInfo.CurrentCulture).Trim(new char[]{'.'});
        }

        private static void ValidateXML(string xmlPath, string schemaPath)
        {
            XmlDocument docs = new XmlDocument();
            docs.XmlResolver = null;

            // Load the schema
            System.IO.FileInfo schemaFile = new System.IO.FileInfo(schemaPath);
            System.IO.FileInfo xmlFile = new System.IO.FileInfo(xmlPath);

            // Load the document to validate
            docs.Load(xmlFile.FullName);

            // Validation event handler
            ValidationEventHandler eventHandler = new ValidationEventHandler(Utilities.ValidationHandler);
            XmlSchemaSet schemaSet = new XmlSchemaSet();
            schemaSet.Add(null, schemaFile.FullName);

            // Add to the customized map
            docs.Schemas.Add(schemaSet);

            // Validation
            docs.Validate(eventHandler);
        }

        public static void ValidationHandler(object sender, ValidationEventArgs vargs)
        {
            // Throws on the first validation event, warning or error alike, so the exception
            // leaves Validate instead of events being collected.
            throw (new XmlSchemaException(vargs.Message));
        }




    }
}
