/*
 * Reports a process as ignored while its latest fresh browser report marks it private, and as
 * active otherwise, including when no report exists.
 */
using System;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;

namespace Plugins.Socket
{
    public class ChromeApplicationStatusProvider : IApplicationStatusProvider
    {
        public ApplicationStatus? GetApplicationStatus(ActiveProcess process, IntPtr windowHandle)
        {
            return DocumentSocketServer.IsPrivate(process.Name) ? ApplicationStatus.Ignore : ApplicationStatus.Active;
        }
    }
}
