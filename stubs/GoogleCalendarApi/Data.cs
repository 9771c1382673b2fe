// Stands in for the response classes of Google.Apis.Calendar.v3.Data that the calendar plugin reads.
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Google.Apis.Calendar.v3.Data
{
	public class CalendarList
	{
		[JsonProperty("items")]
		public virtual IList<CalendarListEntry> Items { get; set; }
	}

	public class CalendarListEntry
	{
		[JsonProperty("id")]
		public virtual string Id { get; set; }

		[JsonProperty("summary")]
		public virtual string Summary { get; set; }

		[JsonProperty("colorId")]
		public virtual string ColorId { get; set; }

		[JsonProperty("backgroundColor")]
		public virtual string BackgroundColor { get; set; }
	}

	public class Colors
	{
		[JsonProperty("calendar")]
		public virtual IDictionary<string, ColorDefinition> Calendar { get; set; }
	}

	public class ColorDefinition
	{
		[JsonProperty("background")]
		public virtual string Background { get; set; }
	}

	public class Events
	{
		[JsonProperty("items")]
		public virtual IList<Event> Items { get; set; }
	}

	public class Event
	{
		[JsonProperty("id")]
		public virtual string Id { get; set; }

		[JsonProperty("summary")]
		public virtual string Summary { get; set; }

		[JsonProperty("description")]
		public virtual string Description { get; set; }

		[JsonProperty("location")]
		public virtual string Location { get; set; }

		[JsonProperty("start")]
		public virtual EventDateTime Start { get; set; }

		[JsonProperty("end")]
		public virtual EventDateTime End { get; set; }
	}

	public class EventDateTime
	{
		[JsonProperty("date")]
		public virtual string Date { get; set; }

		/// <summary>
		/// Only the raw text is kept here; the library also offers it parsed as a DateTime
		/// property.
		/// </summary>
		[JsonProperty("dateTime")]
		public virtual string DateTimeRaw { get; set; }
	}
}
