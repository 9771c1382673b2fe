namespace Shared.Storage.Databases
{
	/// <summary>
	/// A row of a content table: its id and its content bytes.
	/// </summary>
	public class DbRow
	{
		public int Id { get; }
		public byte[] Content { get; }

		DbRow(int id, byte[] content)
		{
			Id = id;
			Content = content;
		}

		public static DbRow Create(int id, byte[] content)
		{
			return new DbRow(id, content);
		}
	}
}
