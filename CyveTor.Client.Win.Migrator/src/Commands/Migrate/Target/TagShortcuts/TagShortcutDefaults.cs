using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagShortcuts
{
    /// <summary>
    /// The tag shortcuts a new database starts with: none.
    /// </summary>
    public class TagShortcutDefaults
    {
        private readonly string[] _tagShortcuts = new string[0];

        public static TagShortcutDefaults Create()
        {
            return new TagShortcutDefaults();
        }

        public string Serialize()
        {
            return JsonConvert.SerializeObject(_tagShortcuts);
        }
    }
}
