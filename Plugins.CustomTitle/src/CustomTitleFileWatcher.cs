/*
 * Watches a single file path and raises Changed when that file is created, modified, deleted or
 * renamed, or when its containing directory is renamed away or replaced while holding the file.
 * Two FileSystemWatcher instances sit on the grandparent directory with subdirectories included.
 * One is filtered to the file name for content events; the other is unfiltered and only reports
 * renames. Start always calls Stop first, so it can be called repeatedly, and Dispose simply
 * stops.
 */
using System;
using System.IO;

namespace Plugins.CustomTitle
{
    public class CustomTitleFileWatcher : IDisposable
    {
        readonly object locker = new object();
        /// <summary>
        /// Starts as an empty delegate, and subscribers are combined onto it, so removing all of
        /// them still leaves a callable delegate.
        /// </summary>
        EventHandler m_changed = delegate { };
        FileSystemWatcher m_FileSystemWatcher;
        FileSystemWatcher m_DirectoryWatcher;

        readonly string m_path;
        readonly string m_fileName;
        readonly string m_directory;
        readonly string m_parentDirectory;

        public event EventHandler Changed
        {
            add
            {
                // Lock-free subscribe: combine onto a snapshot and publish it only if the field
                // still holds that snapshot. Otherwise retry, so concurrent add and remove calls
                // never overwrite each other.
                EventHandler initialHandler, currentHandler = m_changed, newHandler;

                do
                {
                    initialHandler = currentHandler;
                    newHandler = (EventHandler)Delegate.Combine(initialHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_changed, newHandler, initialHandler);
                } while (currentHandler != initialHandler);
            }
            remove
            {
                EventHandler initialHandler, currentHandler = m_changed, newHandler;
                do
                {
                    initialHandler = currentHandler;
                    newHandler = (EventHandler)Delegate.Remove(initialHandler, value);
                    currentHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_changed, newHandler, initialHandler);
                } while (currentHandler != initialHandler);
            }
        }

        public CustomTitleFileWatcher(string path)
        {
            m_path = path;
            m_fileName = Path.GetFileName(path);
            m_directory = Path.GetDirectoryName(path);
            // For C:\a\b\t.txt this gives directory C:\a\b and parent C:\a. Watching from the
            // parent lets renames of b itself be seen.
            m_parentDirectory = Path.GetDirectoryName(m_directory);
        }

        public void Start()
        {
            lock (locker)
            {
                // Any exception, such as one from a missing parent directory, is swallowed, so
                // Start can return with no watcher raising events.
                try
                {
                    Stop();

                    // The name filter plus IncludeSubdirectories also matches same-named files in
                    // sibling folders; the handler filters those out by full path.
                    m_FileSystemWatcher = new FileSystemWatcher(m_parentDirectory, m_fileName)
                    {
                        IncludeSubdirectories = true
                    };

                    m_FileSystemWatcher.Created += M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Changed += M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Deleted += M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Renamed += M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.EnableRaisingEvents = true;

                    // No filter here, because a directory rename would not match the file-name
                    // filter.
                    m_DirectoryWatcher = new FileSystemWatcher(m_parentDirectory)
                    {
                        IncludeSubdirectories = true
                    };

                    m_DirectoryWatcher.Renamed += M_FileSystemWatcher_Event;
                    m_DirectoryWatcher.EnableRaisingEvents = true;
                }
                catch (Exception)
                {}
            }
        }

        public void Stop()
        {
            lock (locker)
            {
                if (m_FileSystemWatcher != null)
                {
                    // Events are switched off before unhooking and disposing, so no new callbacks
                    // arrive mid-teardown.
                    m_FileSystemWatcher.EnableRaisingEvents = false;
                    m_FileSystemWatcher.Created -= M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Changed -= M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Deleted -= M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Renamed -= M_FileSystemWatcher_Event;
                    m_FileSystemWatcher.Dispose();

                    m_FileSystemWatcher = null;
                }

                if (m_DirectoryWatcher != null)
                {
                    m_DirectoryWatcher.EnableRaisingEvents = false;
                    m_DirectoryWatcher.Renamed -= M_FileSystemWatcher_Event;
                    m_DirectoryWatcher.Dispose();

                    m_DirectoryWatcher = null;
                }
            }
        }

        public void Dispose()
        {
            Stop();
        }

        void M_FileSystemWatcher_Event(object sender, FileSystemEventArgs e)
        {
            lock (locker)
            {
                // Drops events that were already queued when Stop cleared the watcher.
                if (m_FileSystemWatcher == null)
                {
                    return;
                }

                // Only the exact watched path, compared ignoring case, counts.
                if (string.Compare(e.FullPath, m_path, StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    OnChanged();
                }
            }
        }

        /// <summary>
        /// Bound to both watchers' Renamed events through overload resolution. It runs without the
        /// lock and without the stopped check.
        /// </summary>
        void M_FileSystemWatcher_Event(object sender, RenamedEventArgs e)
        {
            // The containing directory was renamed elsewhere and still holds the file at its new
            // location.
            if (string.Compare(e.OldFullPath, m_directory, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                File.Exists(Path.Combine(e.FullPath, m_fileName)))
            {
                OnChanged();
                return;
            }

            // Some other directory was renamed onto the watched directory's path and contains the
            // file.
            if (string.Compare(e.FullPath, m_directory, StringComparison.CurrentCultureIgnoreCase) == 0 &&
                File.Exists(Path.Combine(e.FullPath, m_fileName)))
            {
                OnChanged();
                return;
            }

            // The file was renamed away, or another file (an editor's temporary copy) was renamed
            // onto it.
            if (string.Compare(e.OldFullPath, m_path, StringComparison.CurrentCultureIgnoreCase) == 0 ||
                string.Compare(e.FullPath, m_path, StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                OnChanged();
            }
        }

        void OnChanged()
        {
            // For content events this runs while holding the lock, so subscribers should not call
            // Start or Stop from another thread and wait on it.
            m_changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
