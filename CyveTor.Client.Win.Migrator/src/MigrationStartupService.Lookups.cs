/*
 * Small predicate and index helpers for lookups over source groups, folders, group lists and id
 * maps during migration. Each filter class keeps its comparison value in a public field, which
 * must be set before its method is handed to LINQ, as GroupFinder does for group-name queries.
 * MigrationIdIndex wraps several dictionaries, assigned from outside, with add and membership
 * checks keyed by each item's id.
 */
using System.Collections.Generic;
using System.Linq;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;

internal partial class MigrationStartupService : IStartupService
{
    internal sealed partial class GroupFinder
    {
        /// <summary>
        /// Must be assigned before either lookup runs; both scan its values.
        /// </summary>
        internal Dictionary<int, SourceGroup> GroupsById;

        /// <summary>
        /// True when no group carries the name, so the name is reported as missing. The name
        /// comparison is ordinal and case-sensitive.
        /// </summary>
        internal bool IsGroupMissing(string name)
        {
            GroupNameFilter filter = new GroupNameFilter();
            filter.Name = name;
            return !GroupsById.Values.Any(filter.Matches);
        }

        internal SourceGroup FirstGroupNamed(string name)
        {
            GroupNameLookupFilter filter = new GroupNameLookupFilter();
            filter.LookupName = name;
            // First throws InvalidOperationException when no group key equals the name, so check
            // IsGroupMissing first when the name may be absent.
            return GroupsById.Values.First(filter.MatchesLookup);
        }
    }

    internal sealed class GroupNameFilter
    {
        public string Name;

        internal bool Matches(SourceGroup group)
        {
            return group.GroupKey == Name;
        }
    }

    internal sealed class GroupNameLookupFilter
    {
        public string LookupName;

        internal bool MatchesLookup(SourceGroup group)
        {
            // string.Equals is ordinal and case-sensitive here, giving the same result as the ==
            // comparison in GroupNameFilter.
            return string.Equals(group.GroupKey, LookupName);
        }
    }

    internal sealed class IdMapFilter
    {
        public Dictionary<int, int> IdMap;

        internal bool IsUnmapped(int id)
        {
            return !IdMap.ContainsKey(id);
        }
    }

    internal sealed class FolderIdFilter
    {
        public int[] FolderIds;
        public System.Func<SourceFolder, bool> FolderPredicate;

        internal bool MatchesFolder(SourceFolder folder)
        {
            // A linear scan of FolderIds for each folder; this method does not consult
            // FolderPredicate.
            return FolderIds.Contains(folder.FolderId);
        }
    }

    internal sealed class MigrationIdIndex
    {
        public Dictionary<int, int> LinkedIds;
        public Dictionary<int, SourceGroupList> GroupListsById;
        public Dictionary<int, int> SourceIds;
        public Dictionary<int, SourceGroup> GroupsById;
        public Dictionary<int, int> ProcessedIds;
        public Dictionary<int, SourceFolder> FoldersById;

        internal bool LacksLinkedId(int id)
        {
            return !LinkedIds.ContainsKey(id);
        }

        internal void AddGroupList(SourceGroupList groupList)
        {
            // Dictionary.Add throws ArgumentException when the id is already indexed; AddGroup and
            // AddFolder behave the same way.
            GroupListsById.Add(groupList.GroupListId, groupList);
        }

        internal bool LacksGroupList(int id)
        {
            return !GroupListsById.ContainsKey(id);
        }

        internal bool LacksSourceId(int id)
        {
            return !SourceIds.ContainsKey(id);
        }

        internal void AddGroup(SourceGroup group)
        {
            GroupsById.Add(group.GroupId, group);
        }

        internal bool LacksGroup(int id)
        {
            return !GroupsById.ContainsKey(id);
        }

        internal bool LacksProcessedId(int id)
        {
            return !ProcessedIds.ContainsKey(id);
        }

        internal void AddFolder(SourceFolder folder)
        {
            FoldersById.Add(folder.FolderId, folder);
        }

        internal bool LacksFolder(int id)
        {
            return !FoldersById.ContainsKey(id);
        }
    }

    internal sealed class PairValueFilter
    {
        public int TargetValue;

        internal bool MatchesValue(KeyValuePair<int, int> pair)
        {
            // Matches on the value, not the key, so it supports reverse lookups; several pairs can
            // match.
            return pair.Value == TargetValue;
        }
    }
}
