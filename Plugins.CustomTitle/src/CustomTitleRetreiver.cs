/*
 * Turns a tracked application's window title into a document entry by matching it against rules
 * read from a common and a local rules file. GetDocument, running under a shared lock, loads both
 * files once into a cached rule array and tries the rules whose application name matches the
 * process name, in order. The first read of the common file path starts a file watcher on it. When
 * the watcher reports a change, the cache is cleared so the next lookup reads both files again.
 * Dispose stops the watcher.
 */
using Finkit.ManicTime.Shared.DocumentTracking;
using Finkit.ManicTime.Shared.Logging;
using CyveTor.Client.Tracker;
using CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking;
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Plugins.CustomTitle
{
    [DocumentRetreiver(CallOrder = 11, DocumentCacheOption = DocumentCacheOption.Inherited)]
    public class CustomTitleRetreiver : IDocumentRetreiver, IDisposable
    {
        /// <summary>
        /// One parsed line of a rules file; a null format means the first non-empty capture group
        /// of its pattern is used instead of a replacement.
        /// </summary>
        internal class TitleRule
        {
            public string ApplicationName { get; set; }
            public string TitlePattern { get; set; }
            public string TitleFormat { get; set; }
            public string DocumentPattern { get; set; }
            public string DocumentFormat { get; set; }
        }

        private static readonly string rulesFileName = StringTable.Get(8157);
        private static readonly string commentPrefix = StringTable.Get(8141);

        private readonly string commonRulesDir;
        private readonly string localRulesDir;

        /// <summary>
        /// Guards the cached rules and the watcher, so lookups, reloads after a change and disposal
        /// never run at the same time.
        /// </summary>
        private readonly object @lock = new object();

        public CustomTitleRetreiver(string commonRulesDir, string localRulesDir)
        {
            this.commonRulesDir = commonRulesDir;
            this.localRulesDir = localRulesDir;
        }

        /// <summary>
        /// Returns the first result whose title is non-empty, or null when no rule yields one or no
        /// rules exist.
        /// </summary>
        public DocumentInfo GetDocument(ApplicationInfo application)
        {
            lock (@lock)
            {
                if (Rules != null)
                {
                    // Common rules come before local ones, so a matching common rule wins over a
                    // local one.
                    foreach (var rule in Rules.Where(r => string.Equals(application.ProcessName, r.ApplicationName, StringComparison.InvariantCultureIgnoreCase)))
                    {
                        string path = "";
                        string title = "";

                        if (rule.TitleFormat != null)
                        {
                            string replaced;
                            // With a format, a pattern that does not match the title drops the
                            // whole rule instead of leaving the title empty.
                            if (!Replace(application.Title, rule.TitlePattern, rule.TitleFormat, out replaced)) continue;
                            title = replaced;
                        }
                        else
                        {
                            // Without a format, the first non-empty group is taken: pattern "^(.*)
                            // - Ed$" on "a.txt - Ed" gives "a.txt".
                            var match = Regex.Match(application.Title, rule.TitlePattern);

                            if (match.Success && match.Groups.Count >= 2)
                            {
                                for (int i = 1; i < match.Groups.Count; i++)
                                {
                                    title = match.Groups[i].Value.Uncomment();
                                    if (!title.IsNullOrEmpty()) break;
                                }
                            }
                        }

                        if (rule.DocumentPattern != null)
                        {
                            if (rule.DocumentFormat != null)
                            {
                                string replaced;
                                // As with the title, a document pattern that fails to match skips
                                // this rule.
                                if (!Replace(application.Title, rule.DocumentPattern, rule.DocumentFormat, out replaced)) continue;
                                path = replaced;
                            }
                            else
                            {
                                var match = Regex.Match(application.Title, rule.DocumentPattern);

                                if (match.Success && match.Groups.Count >= 2)
                                {
                                    for (int i = 1; i < match.Groups.Count; i++)
                                    {
                                        path = match.Groups[i].Value.Uncomment();
                                        if (!path.IsNullOrEmpty()) break;
                                    }
                                }
                            }
                        }
                        else
                            path = title;

                        // An empty title falls through to the next matching rule.
                        if (!title.IsNullOrEmpty())
                        {
                            return new DocumentInfo
                            {
                                Path = title,
                                LongName = path,
                                Type = DocumentTypes.File
                            };
                        }
                    }
                }

                return null;
            }
        }

        /// <summary>
        /// Counts matches inside the evaluator, because Regex.Replace returns the input unchanged
        /// when nothing matches. For "a.txt - Ed", pattern "(.*) - Ed" and format "[$1]", result is
        /// "[a.txt]", count is 1 and the method returns true; text outside the matches stays in the
        /// result.
        /// </summary>
        private bool Replace(string s, string pattern, string replacement, out string result)
        {
            int count = 0;
            result = Regex.Replace(s, pattern, m =>
            {
                count++;
                return m.Result(replacement);
            });
            return count > 0;
        }

        public void Dispose()
        {
            lock (@lock)
            {
                DisableRuleFileWatcher();
            }
        }

        private CustomTitleFileWatcher watcher;

        private void EnableRuleFileWatcher()
        {
            try
            {
                // Any earlier watcher is removed first so only one is ever subscribed.
                DisableRuleFileWatcher();
                watcher = new CustomTitleFileWatcher(commonPath);
                watcher.Start();
                watcher.Changed += FileChanged;
            }
            catch (Exception x) { Log.Exception(x); }
        }

        private void DisableRuleFileWatcher()
        {
            var w = watcher;
            if (w == null) return;

            w.Changed -= FileChanged;
            w.Dispose();
            watcher = null;
        }

        private void FileChanged(object sender, EventArgs e)
        {
            lock (@lock)
            {
                // Nulling the cache makes the next Rules access read both files again.
                rules = null;
            }
        }

        private string commonPath
        {
            get
            {
                // The first access also starts watching the common file; Rules reads this getter
                // inside the lock.
                if (commonPath_ == null)
                {
                    commonPath_ = GetCommonRulesFilePath();
                    EnableRuleFileWatcher();
                }
                return commonPath_;
            }
        }
        private string commonPath_;

        private string localPath
        {
            get { return localPath_ ?? (localPath_ = GetLocalRulesFilePath()); }
        }
        private string localPath_;

        public string GetCommonRulesFilePath()
        {
            return Path.Combine(commonRulesDir, rulesFileName);
        }

        public string GetLocalRulesFilePath()
        {
            return Path.Combine(localRulesDir, rulesFileName);
        }

        private TitleRule[] Rules
        {
            get
            {
                // Built lazily and cached until a change notification clears it.
                return rules ?? (rules = Read(commonPath).Union(Read(localPath)).ToArray());
            }
        }
        private TitleRule[] rules;

        /// <summary>
        /// A missing file gives an empty rule set, and a read or parse error is logged and also
        /// gives an empty set.
        /// </summary>
        private static TitleRule[] Read(string path)
        {
            try
            {
                var content = "";
                if (File.Exists(path))
                    content = File.ReadAllText(path, Encoding.UTF8);

                var lines = content.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                // Lines beginning with commentPrefix are skipped, and so are lines with no comma or a
                // comma in first place.
                return lines.Where(s => !s.StartsWith(commentPrefix) && s.IndexOfAny(new[] { ',' }) > 0).
                    Select(s =>
                    {
                        // Commas split fields, so a pattern cannot contain one; the document
                        // format is the fifth field.
                        var values = s.Split(',');
                        // The filter guarantees at least one comma, so values[1] always exists.
                        return new TitleRule
                        {
                            ApplicationName = values[0].Uncomment(),
                            TitlePattern = values[1].Uncomment(),
                            TitleFormat = GetNonEmptyValue(values, 2),
                            DocumentPattern = GetNonEmptyValue(values, 3),
                            DocumentFormat = GetNonEmptyValue(values, 4),
                        };
                    }).
                    ToArray();
            }
            catch (Exception x) { Log.Exception(x); }
            return new TitleRule[0];
        }

        /// <summary>
        /// Returns null for a missing, null or whitespace-only field. For "app,pat" index 2 is past
        /// the end, so TitleFormat is null. Leading spaces are trimmed; trailing ones are kept.
        /// </summary>
        internal static string GetNonEmptyValue(string[] values, int index)
        {
            if (values.Length <= index) return null;

            var v = values[index];
            if (v == null) return null;

            v = v.TrimStart();
            if (v.IsNullOrEmpty()) return null;

            return v;
        }
    }
}
