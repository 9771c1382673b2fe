// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    /// <summary>
    /// A stored tag shortcut that assigns tags and notes to a single key character.
    /// </summary>
    public class SourceTagShortcut
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string[] TagGroups { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Notes { get; set; }

        /// <summary>
        /// A single character; a default char means no key was stored.
        /// </summary>
        public char Key { get; set; }
    }
}
