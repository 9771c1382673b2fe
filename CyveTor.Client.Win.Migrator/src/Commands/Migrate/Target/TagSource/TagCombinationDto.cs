/*
 * An immutable pair of a tag array and a notes string, both fixed at construction.
 */
namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Target.TagSource
{
    public class TagCombinationDto
    {
        private readonly string[] tags;

        private readonly string notes;

        public string[] Tags
        {
            get
            {
                return this.tags;
            }
        }

        public string Notes
        {
            get
            {
                return this.notes;
            }
        }

        public TagCombinationDto(string[] tags, string notes)
        {
            // The array is kept by reference, not copied, so the caller and the Tags getter share
            // the same elements and can still change them.
            this.tags = tags;
            this.notes = notes;
        }
    }
}
