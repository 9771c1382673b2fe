// Stands in for the desktop client's tracker: the application and document classes its retrievers exchange.
using System;

namespace CyveTor.Client.Tracker
{
    public static class StringExtensions
    {
        public static string Uncomment(this string value)
        {
            return value.Trim();
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }
    }
}

namespace CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking
{
    public class ApplicationInfo
    {
        public string ProcessName { get; set; }

        public string Title { get; set; }

        public TimeSpan? RunningDuration { get; set; }

        public IntPtr WindowHandle { get; set; }
    }

    /// <summary>
    /// Path holds the document's readable name, LongName the string that identifies it, Type one of DocumentTypes.
    /// </summary>
    public class DocumentInfo
    {
        public string ApplicationName { get; set; }

        public string LongName { get; set; }

        public string Type { get; set; }

        public string Path { get; set; }
    }

    public interface IDocumentRetreiver
    {
        DocumentInfo GetDocument(ApplicationInfo application);
    }

    public class ActiveProcess
    {
        public string Name { get; set; }
    }

    public enum ApplicationStatus
    {
        Active,
        Ignore
    }

    public interface IApplicationStatusProvider
    {
        ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle);
    }
}
