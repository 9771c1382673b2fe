using System.Collections.Generic;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.PinnedTags
{
    public class SourcePinnedTagsDocument
    {
        /// <summary>
        /// Null unless set, so check it before enumerating.
        /// </summary>
        public IEnumerable<SourcePinnedTag> PinnedTags { get; set; }
    }
}
