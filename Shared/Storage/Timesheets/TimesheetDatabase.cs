using System.Threading;
using System.Threading.Tasks;
using Shared.Storage.DocumentDb;

namespace Shared.Storage.Timesheets
{
	public class TimesheetDatabase
	{
		readonly DocumentDatabase _db;

		public TimesheetDatabase(DocumentDatabase documentDatabase)
		{
			_db = documentDatabase;
			// Configured in the constructor. ViewKey gets a non-unique index, so many timesheets
			// may share one view.
			_db.Configure(DocumentConfiguration.Create<Timesheet>()
				.HasName("Timesheets")
				.IdConvention(t => t.TimesheetId, (t, id) => t.TimesheetId = id)
				.CreateIndex(t => t.ViewKey, isUnique: false)
				.BindMetadata((t, metadata) =>
				{
					t.Timestamp = metadata.Timestamp;
					t.UpdatedUtcTime = metadata.UpdatedUtcTime;
					return t;
				}));
		}

		/// <summary>
		/// Always creates a new document; the new id comes back through the IdConvention setter.
		/// </summary>
		public Task<Timesheet> SaveAsync(Timesheet timesheet, CancellationToken cancellationToken)
		{
			return _db.CreateAsync(timesheet, cancellationToken);
		}
	}
}
