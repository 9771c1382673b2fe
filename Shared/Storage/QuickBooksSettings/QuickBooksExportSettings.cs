using Shared.Storage.DocumentDb;

namespace Shared.Storage.QuickBooksSettings
{
	/// <summary>
	/// Adds no members; all content comes from JsonValuesDocument.
	/// </summary>
	public class QuickBooksExportSettings : JsonValuesDocument
	{
	}
}
