// ReSharper disable InconsistentNaming
// ReSharper disable ClassNeverInstantiated.Global
using System;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.TagShortcuts
{
    /// <summary>
    /// Flat property bag for one tag shortcut read from the source. Nothing here validates or links
    /// the fields, so TagGroups, Notes and the other strings stay null unless a setter or
    /// deserializer fills them.
    /// </summary>
    public class SourceTagShortcut
    {
        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string[] TagGroups { get; set; }

        // ReSharper disable once UnusedAutoPropertyAccessor.Global
        public string Notes { get; set; }

        /// <summary>
        /// A single char, so a key that needs more than one UTF-16 unit cannot be held here. It is
        /// stored apart from KeyboardShortcutKeyCode and the three modifier flags below, which are
        /// not kept in step with it.
        /// </summary>
        public char Key { get; set; }
        public int TagShortcutId { get; set; }

        public string TagShortcutKey { get; set; }

        public int UserId { get; set; }

        public int TagShortcutOrder { get; set; }

        public string TagPath { get; set; }

        public int KeyboardShortcutKeyCode { get; set; }

        public bool KeyboardShortcutCtrl { get; set; }

        public bool KeyboardShortcutShift { get; set; }

        public bool KeyboardShortcutAlt { get; set; }

        public DateTime CreatedTimestamp { get; set; }

        /// <summary>
        /// Nullable, unlike CreatedTimestamp, so an unset deletion time is null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? DeletedTimestamp { get; set; }

        public bool IsSynchronized { get; set; }

        public int ServerType { get; set; }

        public int ServerTagShortcutId { get; set; }

        public string ServerTagShortcutKey { get; set; }

        public bool IsShared { get; set; }

        public int ServerUserId { get; set; }

        public string UserName { get; set; }

        public string UserKey { get; set; }

        public int Type { get; set; }

        public string Code { get; set; }
    }
}
