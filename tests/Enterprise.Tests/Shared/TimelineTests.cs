using System.Linq;
using System.Text.RegularExpressions;
using Finkit.ManicTime.Shared.SystemInformation;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;
using Xunit;

namespace Enterprise.Tests.Shared
{
	public class TimelineTests
	{
		static readonly SystemEnvironment Device = new SystemEnvironment("desk-1", "Linux");

		/// <summary>
		/// With the defaults, this is an empty change log with no committed range.
		/// </summary>
		static ChangeLog Log(string key, CommitedRange range = null, RandomSequence continuesFrom = null, int entityId = 0)
		{
			return new ChangeLog(key, entityId, range, continuesFrom);
		}

		[Fact]
		public void RecordsExampleWalksThroughTheChangesOfAMasterAndAReplica()
		{
			var output = TimelineStorageExample.Run("records");

			Assert.Matches(@"master timeline-1: Documents, device \S", output);
			Assert.Contains("replica timeline-2: Work laptop, private log private-2", output);
			var ids = Regex.Match(output, @"public log updated: entity id 3, first change (\d+), last change (\d+)");
			// The last change is the first plus 2, so the update produced three changes.
			Assert.Equal(long.Parse(ids.Groups[1].Value) + 2, long.Parse(ids.Groups[2].Value));
			Assert.Contains("same update again returns the same record: True", output);
			Assert.Contains("unknown log refused: Change log state not found: undo-unknown", output);
			Assert.Contains("undo-1 marked unused at ", output);
			Assert.Contains("undo-1 mark cleared: True", output);
			Assert.Contains("properties: color=red, Owner=team", output);
			Assert.Contains("after deleting COLOR: Owner=team", output);
			Assert.Contains("change logs: public-1, undo-1", output);
		}

		[Fact]
		public void PrivateLogGivesTheFirstChangeOnlyWhenItDoesNotContinueThePublicOne()
		{
			var publicFirst = new RandomSequence(10);
			var privateFirst = new RandomSequence(500);
			// The public log covers 10 to 20 with entity 1, and the private log covers 500 to 600
			// with entity 2.
			var replica = Timeline.CreateReplica("t", "p", "e", 1, null, ChangeLogSchemas.Document, Log("public", new CommitedRange(publicFirst, new RandomSequence(20)), entityId: 1), Log("private", new CommitedRange(privateFirst, new RandomSequence(600)), entityId: 2), Device, null);

			// When the private log does not continue the public one, the first change is the
			// private first, 500. The last change and the entity id come from the private log too.
			Assert.Equal(privateFirst, replica.GetFirstChangeId());
			Assert.Equal(new RandomSequence(600), replica.GetLastChangeId());
			Assert.Equal(2, replica.EntityId);

			// Once the private log continues from 20, the first change becomes the public first,
			// 10.
			var continuing = replica.SetPrivateChangeLog(Log("private", new CommitedRange(privateFirst, new RandomSequence(600)), new RandomSequence(20), 2));
			Assert.Equal(publicFirst, continuing.GetFirstChangeId());
			Assert.Equal(2, continuing.EntityId);

			// With an empty private log, the entity id and last change fall back to the public
			// log's 1 and 20.
			var empty = replica.SetPrivateChangeLog(Log("private"));
			Assert.Equal(1, empty.EntityId);
			Assert.Equal(new RandomSequence(20), empty.GetLastChangeId());
		}

		[Fact]
		public void PropertyNamesDifferingInCaseKeepTheLastAndUnknownSchemasShowTheirName()
		{
			var timeline = Timeline.CreateMaster("t", "p", null, "e", 1, null, new ChangeLogSchema("Custom", "Custom"), Log("public"), null, Device, new[] { TimelineProperty.Create("a", "1", true), TimelineProperty.Create("A", "2", true) });

			// a and A collide, and the later value, 2, is kept.
			Assert.Equal("2", timeline.Properties.Values.Single().Value);
			// A schema the code does not know shows its own name.
			Assert.Equal("Custom", timeline.GetDisplayName());
			// Deleting a missing property returns the same instance.
			Assert.Same(timeline, timeline.DeleteProperty("missing"));
		}
	}
}
