namespace Shared.Storage.Databases.Sql.Timelines
{
	public enum ChangeState
	{
		Synced,
		SyncPending
	}
}
