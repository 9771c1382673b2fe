namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// Group list record; GroupIds refers to SourceGroup.GroupId values, and Color is null when
    /// none is stored.
    /// </summary>
    public class SourceGroupList
    {
        public int GroupListId { get; }
        public bool DeleteWhenNotUsed { get; }
        public int? Color { get; }
        public int[] GroupIds { get; }

        public SourceGroupList(int groupListId, bool deleteWhenNotUsed, int? color, int[] groupIds)
        {
            GroupListId = groupListId;
            DeleteWhenNotUsed = deleteWhenNotUsed;
            Color = color;
            GroupIds = groupIds;
        }
    }
}
