using System;
using System.Linq;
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

		static ChangeLog Log(string key, CommitedRange range = null, RandomSequence continuesFrom = null, int entityId = 0)
		{
			return new ChangeLog(key, entityId, range, continuesFrom);
		}

		[Fact]
		public void TimelineRecordsChangeAsTheJobDescribes()
		{
			var master = Timeline.CreateMaster("t1", "p1", "s1", "env-A", 1, null, ChangeLogSchemas.Document, Log("public"), TimelineUpdateProtocol.Incremental, Device, new[] { TimelineProperty.Create("Color", "blue", true) });
			var replica = Timeline.CreateReplica("t2", "p1", "env-B", 1, "Laptop", ChangeLogSchemas.ComputerUsage, Log("public"), Log("private"), Device, null);
			Assert.Equal("Documents", master.GetDisplayName());
			Assert.Equal("Laptop", replica.GetDisplayName());
			Assert.Equal("desk-1", master.GetDeviceDisplayName(null));
			Assert.Null(replica.SingleInstanceKey);

			var first = RandomSequence.CreateNew();
			var updated = master.UpdateChangeLog(Log("public", new CommitedRange(first, first.Next()), entityId: 4));
			Assert.NotSame(master, updated);
			Assert.Same(updated, updated.UpdateChangeLog(Log("public", new CommitedRange(new RandomSequence(first.Value), first.Next()), entityId: 4)));
			Assert.Equal(4, updated.EntityId);
			Assert.Equal(first, updated.GetFirstChangeId());
			Assert.Equal(first.Next(), updated.GetLastChangeId());

			updated = updated.SetUndoChangeLogs(new[] { Log("undo") });
			Assert.Throws<InvalidOperationException>(() => updated.UpdateChangeLog(Log("other")));
			var marked = updated.MarkUndoChangeLogAsUnused("undo");
			Assert.True(marked.UndoChangeLogUnusedUtcTimes.ContainsKey("undo"));
			Assert.False(updated.UndoChangeLogUnusedUtcTimes.ContainsKey("undo"));
			Assert.False(marked.ClearUnduChangeLogUnusedTime("undo").UndoChangeLogUnusedUtcTimes.ContainsKey("undo"));

			var withProperty = updated.SetProperty("COLOR", "red", false);
			Assert.Equal("red", withProperty.Properties["color"].Value);
			Assert.Single(withProperty.Properties);
			Assert.Empty(withProperty.DeleteProperty("Color").Properties);
			Assert.Equal("blue", updated.Properties["Color"].Value);
		}

		[Fact]
		public void PrivateLogGivesTheFirstChangeOnlyWhenItDoesNotContinueThePublicOne()
		{
			var publicFirst = new RandomSequence(10);
			var privateFirst = new RandomSequence(500);
			var replica = Timeline.CreateReplica("t", "p", "e", 1, null, ChangeLogSchemas.Document, Log("public", new CommitedRange(publicFirst, new RandomSequence(20)), entityId: 1), Log("private", new CommitedRange(privateFirst, new RandomSequence(600)), entityId: 2), Device, null);

			Assert.Equal(privateFirst, replica.GetFirstChangeId());
			Assert.Equal(new RandomSequence(600), replica.GetLastChangeId());
			Assert.Equal(2, replica.EntityId);

			var continuing = replica.SetPrivateChangeLog(Log("private", new CommitedRange(privateFirst, new RandomSequence(600)), new RandomSequence(20), 2));
			Assert.Equal(publicFirst, continuing.GetFirstChangeId());
			Assert.Equal(2, continuing.EntityId);

			var empty = replica.SetPrivateChangeLog(Log("private"));
			Assert.Equal(1, empty.EntityId);
			Assert.Equal(new RandomSequence(20), empty.GetLastChangeId());
		}

		[Fact]
		public void PropertyNamesDifferingInCaseKeepTheLastAndUnknownSchemasShowTheirName()
		{
			var timeline = Timeline.CreateMaster("t", "p", null, "e", 1, null, new ChangeLogSchema("Custom", "Custom"), Log("public"), null, Device, new[] { TimelineProperty.Create("a", "1", true), TimelineProperty.Create("A", "2", true) });

			Assert.Equal("2", timeline.Properties.Values.Single().Value);
			Assert.Equal("Custom", timeline.GetDisplayName());
			Assert.Same(timeline, timeline.DeleteProperty("missing"));
		}
	}
}
