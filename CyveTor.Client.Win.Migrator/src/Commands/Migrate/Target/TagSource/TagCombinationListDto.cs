/*
 * A mutable document for one stored list of tag combinations. TagCombinationListDatabase fills its
 * id and Timestamp through its conventions when the list is saved.
 */
using System.Linq.Expressions;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationListDto
    {
        private int tagCombinationListId;

        private string timestamp;

        private string cacheTimestamp;

        private TagCombinationDto[] tagCombinations;

        /// <summary>
        /// Holds the default 0 until the database's id convention assigns a value on save.
        /// </summary>
        public int TagCombinationListId
        {
            get
            {
                return this.tagCombinationListId;
            }

            set
            {
                this.tagCombinationListId = value;
            }
        }

        /// <summary>
        /// Kept as text; the update convention writes it in "yyyy-MM-dd HH:mm:ss.fff" form.
        /// </summary>
        public string Timestamp
        {
            get
            {
                return this.timestamp;
            }

            set
            {
                this.timestamp = value;
            }
        }

        /// <summary>
        /// No convention in TagCombinationListDatabase reads or writes this value.
        /// </summary>
        public string CacheTimestamp
        {
            get
            {
                return this.cacheTimestamp;
            }

            set
            {
                this.cacheTimestamp = value;
            }
        }

        /// <summary>
        /// Stored and returned as the same array reference.
        /// </summary>
        public TagCombinationDto[] TagCombinations
        {
            get
            {
                return this.tagCombinations;
            }

            set
            {
                this.tagCombinations = value;
            }
        }
    }
}
