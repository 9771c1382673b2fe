using System;

namespace Finkit.ManicTime.Shared.DocumentTracking
{
	public static class DocumentTypes
	{
		public const string File = "File";
		public const string WebSite = "WebSite";
	}

	public static class DocumentUtil
	{
		/// <summary>
		/// Key of the document folder that holds documents of the given type.
		/// </summary>
		public static string GetKey(string documentType)
		{
			return "Documents/" + documentType;
		}
	}

	public enum DocumentCacheOption
	{
		Inherited
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false)]
	public sealed class DocumentRetreiverAttribute : Attribute
	{
		public int CallOrder { get; set; }
		public DocumentCacheOption DocumentCacheOption { get; set; }
	}
}
