/*
 * Carries one JSON browser report: process, page title, URL and private flag.
 */
namespace Plugins.Socket
{
    public class BrowserMessage
    {
        public string ProcessName { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public bool? IsPrivate { get; set; }
    }
}
