using System;

namespace Shared.Storage.Timesheets
{
	/// <summary>
	/// A saved timesheet view.
	/// </summary>
	public class Timesheet
	{
		/// <summary>
		/// Filled from the document id on create, through the IdConvention in TimesheetDatabase.
		/// </summary>
		public int TimesheetId { get; set; }
		public string Name { get; set; }
		public string NameTranslationKey { get; set; }
		public string ViewKey { get; set; }
		public int Type { get; set; }
		public string TimelineKey { get; set; }
		public string TagPath { get; set; }
		public string TagNames { get; set; }
		public string FilteredTagNames { get; set; }
		public string GroupByTags { get; set; }
		public string Filter { get; set; }
		public int PredefinedRange { get; set; }
		public int TimesheetCalculateTime { get; set; }
		public int ShowMode { get; set; }
		public bool ShowDayWeekAndMonthSpan { get; set; }
		public bool UseTimeFormat { get; set; }
		public string ComputedValues { get; set; }
		public string BrowserState { get; set; }
		public string TimelineColorFilters { get; set; }
		public bool IsShared { get; set; }
		public DateTime CreatedUtcTime { get; set; }
		/// <summary>
		/// Timestamp and UpdatedUtcTime are filled from document metadata by BindMetadata in
		/// TimesheetDatabase.
		/// </summary>
		public string Timestamp { get; set; }
		public DateTime UpdatedUtcTime { get; set; }
	}
}
