using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Common
{
    public static class DocumentInfoEx
    {
        public static DocumentInfo Create()
        {
            return new DocumentInfo();
        }

        /// <summary>
        /// The document's readable name.
        /// </summary>
        public static void SetName(this DocumentInfo document, string name)
        {
            document.Path = name;
        }

        /// <summary>
        /// The string that identifies the document within its application.
        /// </summary>
        public static void SetApplicationDocumentName(this DocumentInfo document, string name)
        {
            document.LongName = name;
        }

        public static void SetDocumentType(this DocumentInfo document, string type)
        {
            document.Type = type;
        }
    }
}
