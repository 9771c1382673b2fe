using System;
using System.Windows.Automation;
using Plugins.Common;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using Finkit.ManicTime.Shared.DocumentTracking;

namespace Plugins.WMP
{
    public class WindowsMediaPlayerLegacyRetreiver : IDocumentRetreiver
    {
        /// <summary>
        /// Pane, then Custom, then Edit: the older window layout. It differs from
        /// WindowsMediaPlayerRetreiver only in the middle node.
        /// </summary>
        private readonly AutomationPath MediaPath;

        public WindowsMediaPlayerLegacyRetreiver()
        {
                                // This is the only thing that changed about this plugin vs the main one (WindowsMediaPlayerRetreiver)
            MediaPath = new AutomationPath(
                new[]
                {
                    new AutomationNodeRule(ControlType.Pane, null),
                    new AutomationNodeRule(ControlType.Custom, null),
                    new AutomationNodeRule(ControlType.Edit, null)
                },
                false);
        }

        /// <summary>
        /// Same rule as the newer retriever: wmplayer.exe unless its known RunningDuration is under
        /// 10 seconds. Any other process returns false.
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

            // A null means the Custom-layout path found no text. A parseable TimeSpan means only a
            // play time is on screen. A bare number also parses and is rejected.
            if (fileName == null || TimeSpan.TryParse(fileName, out playTime))
            {
                return null;
            }

            // The file name text is used as both name and application document name, typed as a
            // file.
            DocumentInfo document = DocumentInfoEx.Create();

            document.SetName(fileName);
            document.SetApplicationDocumentName(fileName);
            document.SetDocumentType(DocumentTypes.File);

            return document;
        }
    }
}
