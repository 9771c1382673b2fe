namespace Shared.Storage.DocumentDb
{
	public class DocumentQuery
	{
		public static readonly DocumentQuery All = new DocumentQuery(null);

		/// <summary>
		/// Null selects every document.
		/// </summary>
		public string Key { get; }

		DocumentQuery(string key)
		{
			Key = key;
		}

		/// <summary>
		/// Returns a new query and leaves this one unchanged, so All keeps selecting every
		/// document.
		/// </summary>
		public DocumentQuery Where(string key)
		{
			return new DocumentQuery(key);
		}
	}
}
