/*
 * Builds migration settings and change lists from the source database for the startup migration.
 * The two settings steps take the caller's settings by ref and replace them with an extended copy
 * only when the source holds a nonzero data timestamp or at least one target settings record.
 * ReadChangeLogs handles two change-log tables, document and computer usage. For each, it first
 * checks that every required folder or group exists, throws if any is missing, and then gathers
 * changes into one list. ReadFolderChanges writes changes for a timeline's folders, but only when
 * at least one folder id passes the unmapped filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.StartupServices;
using CyveTor.Client.Win.Migrator.Commands.Migrate;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Source;
using CyveTor.Client.Win.Migrator.Commands.Migrate.Target.Server;
using Shared.Storage;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

internal partial class MigrationStartupService : IStartupService
{
    private void LoadSourceSettings(ref DynamicSettings targetSettings, CancellationToken ct)
    {
        using (DisposableFactory.Create(StringTable.Get(7476), null))
        {
            int? totalDataTimestamp = sourceDatabaseReader.GetSequenceValue(StringTable.Get(7462), ct);
            // Null and zero both count as no timestamp, so targetSettings is left exactly as
            // passed in; a sequence value of 0 adds nothing.
            if (totalDataTimestamp == null || totalDataTimestamp == 0) return;
            // With returns a settings value that is assigned back through the ref parameter, which
            // is how the caller receives it.
            targetSettings = targetSettings.With(StringTable.Get(7444), totalDataTimestamp.Value);
        }
    }

    private void ApplyTargetSettings(MigrationInfo migrationInfo, ref DynamicSettings targetSettings, CancellationToken ct)
    {
        using (DisposableFactory.Create(StringTable.Get(7434), null))
        {
            Tuple<int?, SettingsServerDto[]> settingsChangeLog = TargetMigrationReader.Read(sourceDatabaseReader, stringProtector, migrationInfo, ct);
            int? dataTimestamp = settingsChangeLog.Item1;
            SettingsServerDto[] targetSettingsDtos = settingsChangeLog.Item2;
            // An empty result returns before validation, so settings stay unchanged and
            // SettingsValidator never runs.
            if (!targetSettingsDtos.Any()) return;

            // Validation runs before any setting is written, so if it throws, targetSettings keeps
            // its incoming value.
            SettingsValidator.Validate(migrationInfo, dataTimestamp);
            // First throws InvalidOperationException when no record matches the predicate, so a
            // non-empty list without such a record aborts this step.
            SettingsServerDto trackingRulesSettings = targetSettingsDtos.First(DelegateCache.Instance.IsPrimary);
            // Except is set-based: it removes every record equal to the primary one and also
            // collapses duplicates among the rest.
            SettingsServerDto[] otherTargetSettingsDtos = targetSettingsDtos.Except(new[] { trackingRulesSettings }).ToArray();

            // The primary record and the remaining ones go under separate keys, each assignment
            // replacing the ref parameter.
            targetSettings = targetSettings.With(StringTable.Get(7677), trackingRulesSettings);
            targetSettings = targetSettings.With(StringTable.Get(7652), otherTargetSettingsDtos);
        }
    }

    private Change[] ReadChangeLogs(string tableName, ChangeLogSchema schema,
        Dictionary<int, int> folderIdMap, Dictionary<int, int> groupIdMap, Dictionary<int, string> nameMap,
        Dictionary<string, int> keyIdMap, CancellationToken ct)
    {
        var idFilter = new SourceIdFilter();
        // idFilter.idMap refers to the same dictionary instance as folderIdMap, and that instance
        // is what the writer and matcher receive.
        idFilter.idMap = folderIdMap;
        using (DisposableFactory.Create(StringTable.Get(7639), null))
        {
            // Table names are compared by exact, case-sensitive string equality; any other name
            // falls through to the empty array at the end.
            if (tableName == ChangeLogSchemas.Document.TableName.ToString())
            {
                var folderLookup = new FolderLookup();
                string[] folderKeys = new[]
                {
                    DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.WebSites),
                    DocumentFolderKeys.GetKeyHashFromKey(DocumentFolderKeys.Files),
                };
                // ToDictionary throws ArgumentException if two returned folders share an id.
                folderLookup.foldersById = sourceDatabaseReader.GetFolders(folderKeys, ct)
                    .ToDictionary(DelegateCache.Instance.FolderId);
                // Every key whose folder was not returned is collected under its display name, so
                // a single exception can list all of them.
                string[] missingFolders = folderKeys
                    .Where(folderLookup.IsFolderMissing)
                    .Select(DocumentFolderKeys.GetDisplayKeyFromKeyHash)
                    .ToArray();
                if (missingFolders.Any())
                {
                    // The message is a prefix, the missing names joined by the separator, then a
                    // suffix; two missing keys give prefix, name, separator, name, suffix.
                    throw new InvalidOperationException(StringTable.Get(7604) + string.Join(StringTable.Get(7613), missingFolders) + StringTable.Get(7584));
                }

                var result = new List<Change>();
                RandomSequence idSequence = null;
                // idSequence and lastEntityId are passed by ref, so their state carries from one
                // folder's write to the next.
                int lastEntityId = 0;
                // Folders are written in key order, so changes for the first key come before those
                // for the second in the result.
                foreach (SourceFolder folder in folderKeys.Select(folderLookup.FindFolder))
                {
                    FolderChangeWriter.Write(tableName, folder.FolderId, idFilter.idMap, folderLookup.foldersById, result, ref idSequence, ref lastEntityId);
                }
                return result.ToArray();
            }

            if (tableName == ChangeLogSchemas.ComputerUsage.TableName.ToString())
            {
                var groupFinder = new GroupFinder();
                string[] groupKeys = new[]
                {
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Active),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.Away),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.SessionLocked),
                    ComputerUsageKeys.GetKeyHashFromKey(ComputerUsageKeys.PowerOff),
                };
                groupFinder.GroupsById = sourceDatabaseReader.GetGroups(groupKeys, ct)
                    .ToDictionary(DelegateCache.Instance.GroupId);
                string[] missingGroups = groupKeys
                    .Where(groupFinder.IsGroupMissing)
                    .Select(ComputerUsageKeys.GetDisplayKeyFromKeyHash)
                    .ToArray();
                // Same all-or-nothing check as for documents, with its own message prefix but the
                // shared separator and suffix.
                if (missingGroups.Any())
                {
                    throw new InvalidOperationException(StringTable.Get(7596) + string.Join(StringTable.Get(7613), missingGroups) + StringTable.Get(7584));
                }

                var result = new List<Change>();
                RandomSequence idSequence = null;
                int lastEntityId = 0;
                // Ids are deduplicated and kept only when the folder id map holds them.
                int[] parentFolderIds = groupFinder.GroupsById.Values
                    .Where(DelegateCache.Instance.HasParentGroup)
                    .Select(DelegateCache.Instance.ParentGroupId)
                    .Distinct()
                    .Where(idFilter.HasId)
                    .ToArray();

                Dictionary<int, SourceFolder> folderById = new Dictionary<int, SourceFolder>();
                // Folders are fetched only when some parent id survives the filter; otherwise the
                // matcher receives an empty map.
                if (parentFolderIds.Any())
                {
                    folderById.AddRange(sourceDatabaseReader.GetFolders(parentFolderIds, ct).ToDictionary(DelegateCache.Instance.FolderId));
                }

                // Groups are matched in the order of the key array, sharing one id sequence and
                // last entity id.
                foreach (SourceGroup group in groupKeys.Select(groupFinder.FirstGroupNamed))
                {
                    ChangeMatcher.Match(tableName, schema, group.GroupId, idFilter.idMap, groupIdMap,
                        nameMap, groupFinder.GroupsById, folderById, result, keyIdMap, ref idSequence, ref lastEntityId);
                }
                return result.ToArray();
            }

            // Tables other than the two handled yield an empty array, not null.
            return new Change[0];
        }
    }

    /// <summary>
    /// idSequence and lastEntityId are value parameters, so updates made by the writer stay within
    /// this call.
    /// </summary>
    private Change[] ReadFolderChanges(string tableName, int sourceTimelineId, Dictionary<int, int> folderIdMap,
        RandomSequence idSequence, int lastEntityId, CancellationToken ct)
    {
        var idMapFilter = new IdMapFilter();
        idMapFilter.IdMap = folderIdMap;
        using (DisposableFactory.Create(StringTable.Get(7572), null))
        {
            var folderIdFilter = new FolderIdFilter();
            // The folders are materialized once because they are enumerated both to build the
            // filter and in the loop.
            SourceFolder[] folders = sourceDatabaseReader.GetFolders(sourceTimelineId, ct).ToArray();
            folderIdFilter.FolderIds = folders
                .Select(DelegateCache.Instance.FolderId)
                .Distinct()
                .Where(idMapFilter.IsUnmapped)
                .ToArray();
            // Only folders not yet in the change map are written; without any, no changes are
            // written.
            if (!folderIdFilter.FolderIds.Any())
            {
                return new Change[0];
            }

            var result = new List<Change>();
            // The loop runs over every folder, while the dictionary passed to each call holds only
            // folders accepted by MatchesFolder.
            foreach (SourceFolder folder in folders)
            {
                FolderChangeWriter.Write(tableName, folder.FolderId, idMapFilter.IdMap,
                    folders.Where(folderIdFilter.MatchesFolder).ToDictionary(DelegateCache.Instance.FolderId),
                    result, ref idSequence, ref lastEntityId);
            }
            return result.ToArray();
        }
    }
}
