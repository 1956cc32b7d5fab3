// Stand-in for the maker's Tools and CommonTools assemblies (not available): the helpers HMIManager calls.
using System;
using System.IO;
using System.Reflection;
using System.Xml;

namespace Tools.Reflection
{
    public static class Load
    {
        /// <summary>Loads the assembly at the path and creates an instance of the type.</summary>
        public static object InstanciateByReflection(string assemblyPath, string fullTypeName)
        {
            return Assembly.LoadFrom(assemblyPath).CreateInstance(fullTypeName, false);
        }
    }
}

namespace Tools.Xml
{
    public static class Reading
    {
        public static XmlReader CreateXmlReader(string xml, bool ignoreWhitespace, bool ignoreComments, bool ignoreProcessingInstructions)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            settings.IgnoreWhitespace = ignoreWhitespace;
            settings.IgnoreComments = ignoreComments;
            settings.IgnoreProcessingInstructions = ignoreProcessingInstructions;
            return XmlReader.Create(new StringReader(xml), settings);
        }
    }
}

namespace CommonTools.Application
{
    public static class ApplicationInformation
    {
        public static bool Is64Bit()
        {
            return Environment.Is64BitOperatingSystem;
        }
    }
}
