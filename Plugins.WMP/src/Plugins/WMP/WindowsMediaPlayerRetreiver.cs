using System;
using System.Windows.Automation;
using Plugins.Common;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Finkit.ManicTime.Shared.DocumentTracking;

namespace Plugins.WMP
{
    public class WindowsMediaPlayerRetreiver : IDocumentRetreiver
    {
        /// <summary>
        /// Pane, then Group, then Edit: the newer player window layout. Shared by every call.
        /// </summary>
        private readonly AutomationPath MediaPath;

        public WindowsMediaPlayerRetreiver()
        {
            MediaPath = new AutomationPath(
                new[]
                {
                    new AutomationNodeRule(ControlType.Pane, null),
                    new AutomationNodeRule(ControlType.Group, null),
                    new AutomationNodeRule(ControlType.Edit, null)
                },
                false);
        }

        /// <summary>
        /// True for wmplayer.exe unless its known RunningDuration is under 10 seconds; an unknown
        /// duration counts as running long enough.
        /// </summary>
        private static bool IsWindowsMediaPlayer(ApplicationInfo application)
        {
            if (application.ProcessName.Equals("wmplayer.exe", StringComparison.OrdinalIgnoreCase))
            {
                return !(application.RunningDuration < TimeSpan.FromSeconds(10));
            }

            return false;
        }

        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            if (!IsWindowsMediaPlayer(application))
            {
                return null;
            }

            return GetDocumentFromProcess(application.WindowHandle);
        }

        public DocumentInfo GetDocumentFromProcess(IntPtr windowHandle)
        {
            TimeSpan playTime;
            string fileName = MediaPath.GetText(windowHandle);

            // Play-time text such as "01:23" parses as a TimeSpan and is skipped. A bare number
            // such as "5" also parses, so a file named only with digits is skipped too.
            if (fileName == null || TimeSpan.TryParse(fileName, out playTime))
            {
                return null;
            }

            // The same text serves as both name and application document name.
            DocumentInfo document = DocumentInfoEx.Create();

            document.SetName(fileName);
            document.SetApplicationDocumentName(fileName);
            document.SetDocumentType(DocumentTypes.File);

            return document;
        }
    }
}
