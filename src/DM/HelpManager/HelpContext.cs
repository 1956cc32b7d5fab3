/*
 * A resolved help target: file, navigation mode, context value and MIME type.
 */
namespace HMIManager.HelpManager
{
    public struct HelpContext
    {
        public string FilePath;
        public int NavigationType;
        public string Context;
        public string MimeType;
    }
}
