using System;
using System.Linq;
using Finkit.ManicTime.Shared.DeviceInformation;
using Shared.Storage;
using Shared.Storage.Timelines;
using Shared.Storage.Timelines.ChangeLogs;
using Shared.Storage.Timelines.ChangeLogs.Schema;

namespace TimelineStorage
{
	/// <summary>
	/// Creates timeline records and changes them step by step, printing what each step gives.
	/// </summary>
	static class Records
	{
		public static void Run()
		{
			var environment = new DeviceInfoReader().GetEnvironment();
			var publicLog = new ChangeLog("public-1", 0, null, null);

			var master = Timeline.CreateMaster("timeline-1", "publish-1", "single-1", "environment-A", 1, null, ChangeLogSchemas.Document, publicLog, TimelineUpdateProtocol.Incremental, environment, new[] { TimelineProperty.Create("Color", "blue", true) });
			// The replica shares the publish key and the public log with the master but has its
			// own private log.
			var replica = Timeline.CreateReplica("timeline-2", "publish-1", "environment-B", 1, "Work laptop", ChangeLogSchemas.ComputerUsage, publicLog, new ChangeLog("private-2", 0, null, null), environment, null);
			Console.WriteLine("master {0}: {1}, device {2}", master.TimelineKey, master.GetDisplayName(), master.GetDeviceDisplayName(null));
			Console.WriteLine("replica {0}: {1}, private log {2}", replica.TimelineKey, replica.GetDisplayName(), replica.PrivateChangeLogKey);

			var firstChange = RandomSequence.CreateNew();
			// The committed range runs from the first change to the change two steps later.
			var committed = new ChangeLog("public-1", 3, new CommitedRange(firstChange, firstChange.Next().Next()), null);
			var updated = master.UpdateChangeLog(committed);
			Console.WriteLine("public log updated: entity id {0}, first change {1}, last change {2}", updated.EntityId, updated.GetFirstChangeId(), updated.GetLastChangeId());
			// Prints whether an equal update returns the very same instance.
			Console.WriteLine("same update again returns the same record: {0}", ReferenceEquals(updated, updated.UpdateChangeLog(new ChangeLog("public-1", 3, new CommitedRange(firstChange, firstChange.Next().Next()), null))));

			updated = updated.SetUndoChangeLogs(new[] { new ChangeLog("undo-1", 0, null, null) });
			try
			{
				// A key that is not among the timeline's logs is expected to throw
				// InvalidOperationException; other exceptions are not caught.
				updated.UpdateChangeLog(new ChangeLog("undo-unknown", 0, null, null));
			}
			catch (InvalidOperationException ex)
			{
				Console.WriteLine("unknown log refused: {0}", ex.Message);
			}

			updated = updated.MarkUndoChangeLogAsUnused("undo-1");
			Console.WriteLine("undo-1 marked unused at {0:u}", updated.UndoChangeLogUnusedUtcTimes["undo-1"]);
			updated = updated.ClearUnduChangeLogUnusedTime("undo-1");
			Console.WriteLine("undo-1 mark cleared: {0}", !updated.UndoChangeLogUnusedUtcTimes.ContainsKey("undo-1"));

			// "color" here differs in case from the "Color" property set on the master.
			updated = updated.SetProperty("color", "red", true).SetProperty("Owner", "team", false);
			Console.WriteLine("properties: {0}", string.Join(", ", updated.Properties.Values.Select(p => p.Name + "=" + p.Value)));
			// Deletes using a differently cased name; the printout shows whether the match ignores
			// case.
			updated = updated.DeleteProperty("COLOR");
			Console.WriteLine("after deleting COLOR: {0}", string.Join(", ", updated.Properties.Values.Select(p => p.Name + "=" + p.Value)));
			Console.WriteLine("change logs: {0}", string.Join(", ", updated.GetChangeLogs().Select(c => c.ChangeLogKey)));
		}
	}
}
