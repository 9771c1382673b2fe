using System.IO;
using System.Threading;
using Xunit;

namespace Enterprise.Tests.Tracker
{
    public class CustomTitleTests
    {
        private const string Retreiver = "Plugins.CustomTitle.CustomTitleRetreiver: ";

        private readonly string _config = HostedPlugin.NewFolder();

        private string CommonFile => Path.Combine(_config, "global", "Plugins.CustomTitle", "#8157");

        private string LocalFile => Path.Combine(_config, "local", "Plugins.CustomTitle", "#8157");

        private string OldFile => Path.Combine(_config, "#8131");

        private HostedPlugin Load()
        {
            return new HostedPlugin("Plugins.CustomTitle.dll", _config);
        }

        private static void Write(string path, params string[] lines)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllLines(path, lines);
        }

        private static string Document(string longName, string path)
        {
            return Retreiver + "ApplicationName= LongName=" + longName + " Type=File Path=" + path;
        }

        [Fact]
        public void OldRulesFileMovesToTheCommonFileOrIsDeletedWhenDefault()
        {
            Write(OldFile, "notepad.exe,^(.*) - Notepad$");
            Load().Dispose();
            // The common file did not exist yet, so the old file's rule moves there and gains a
            // trailing newline.
            Assert.False(File.Exists(OldFile));
            Assert.Equal("notepad.exe,^(.*) - Notepad$\n", File.ReadAllText(CommonFile));

            Write(OldFile, "word.exe,^(.*) - Word$");
            Load().Dispose();
            // The common file already has a rule, so the old file stays and nothing is merged.
            Assert.True(File.Exists(OldFile));
            Assert.Equal("notepad.exe,^(.*) - Notepad$\n", File.ReadAllText(CommonFile));

            File.WriteAllText(CommonFile, "");
            Load().Dispose();
            Assert.False(File.Exists(OldFile));
            // An empty common file counts as free, so the old rules move in.
            Assert.Equal("word.exe,^(.*) - Word$\n", File.ReadAllText(CommonFile));

            File.WriteAllText(OldFile, "");
            Load().Dispose();
            // An empty old file is deleted even though the common file is not empty.
            Assert.False(File.Exists(OldFile));
        }

        [Fact]
        public void DefaultRulesAreDeployedOnlyWhereNoCommonFileIs()
        {
            Load().Dispose();
            // With no common file, loading creates it empty.
            Assert.Equal("", File.ReadAllText(CommonFile));

            File.WriteAllText(CommonFile, "notepad.exe,^(.*) - Notepad$");
            Load().Dispose();
            // Existing content is left exactly as written, without a newline added.
            Assert.Equal("notepad.exe,^(.*) - Notepad$", File.ReadAllText(CommonFile));
        }

        [Fact]
        public void RegisterShowsTheRetreiver()
        {
            using (var plugin = Load())
                Assert.Equal("service CyveTor.Client.Tracker.EventTracking.Publishers.ApplicationTracking.IDocumentRetreiver: Plugins.CustomTitle.CustomTitleRetreiver", plugin.Run("register"));
        }

        [Fact]
        public void FirstMatchingRuleOfCommonThenLocalFileMakesTheDocument()
        {
            // The "#" line and the comma-led line would match any title, yet the result below is
            // "a.txt", so both are skipped.
            Write(CommonFile,
                "#8141notepad.exe,^(.*)$",
                "notepad.exe",
                ",notepad.exe,^(.*)$",
                "notepad.exe,^(.*) - Notepad$",
                "code.exe,^(.*) - (.*) - Visual Studio Code$,$2/$1,^(.*) - (.*) - Visual,$2\\$1");
            Write(LocalFile,
                "word.exe,^(.*) - Other$,$1",
                "word.exe,^(.*) - Word$, ,^(.*)\\.docx - Word$");
            using (var plugin = Load())
            {
                Assert.Equal(Document("a.txt", "a.txt"), plugin.Run("document NOTEPAD.EXE \"a.txt - Notepad\""));
                // Title "f.cs - proj - Visual Studio Code" gives path "proj/f.cs". The long-name
                // pattern matches only up to "Visual", so " Studio Code" stays after "proj\f.cs".
                Assert.Equal(Document("proj\\f.cs Studio Code", "proj/f.cs"), plugin.Run("document code.exe \"f.cs - proj - Visual Studio Code\""));
                // "- Other" does not match, so the next rule applies. Its blank third field leaves
                // the path "r.docx", and the fourth field gives the long name "r".
                Assert.Equal(Document("r", "r.docx"), plugin.Run("document word.exe \"r.docx - Word\""));
                Assert.Equal(Retreiver + "none", plugin.Run("document notepad.exe \"a.txt - Editor\""));
                Assert.Equal(Retreiver + "none", plugin.Run("document calc.exe \"a.txt - Notepad\""));
            }
        }

        [Fact]
        public void EditedCommonFileIsReadByTheNextDocument()
        {
            using (var plugin = Load())
            {
                Assert.Equal(Retreiver + "none", plugin.Run("document calc.exe \"1 + 2\""));

                File.WriteAllText(CommonFile, "calc.exe,^(.*) \\+");
                Assert.Equal(Document("1", "1"), DocumentOnceChanged(plugin, "=1"));

                var saved = CommonFile + ".tmp";
                File.WriteAllText(saved, "calc.exe,^1 (.*) 2");
                // File.Replace swaps in a new file rather than writing in place, and the change
                // must still be picked up.
                File.Replace(saved, CommonFile, null);
                Assert.Equal(Document("+", "+"), DocumentOnceChanged(plugin, "=+"));
            }
        }

        /// <summary>
        /// Up to 300 tries at 100 ms, about 30 s. Returns the last output even without a match, so
        /// the assertion shows it.
        /// </summary>
        private static string DocumentOnceChanged(HostedPlugin plugin, string ending)
        {
            var output = "";
            for (var attempt = 0; attempt < 300 && !output.EndsWith(ending); attempt++)
            {
                Thread.Sleep(100);
                output = plugin.Run("document calc.exe \"1 + 2\"");
            }
            return output;
        }
    }
}
