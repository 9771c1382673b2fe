// Stands in for Google.Apis.Calendar.v3.CalendarService and its requests (calendar list, colours, events).
using System;
using System.Collections.Generic;
using Google.Apis.Discovery;
using Google.Apis.Requests;
using Google.Apis.Services;
using Google.Apis.Util;

namespace Google.Apis.Calendar.v3
{
	public class CalendarService : BaseClientService
	{
		/// <summary>
		/// Unlike the Google library, this constructor overwrites the initializer's
		/// HttpClientFactory, so a factory set by the caller is lost.
		/// </summary>
		public CalendarService(Initializer initializer)
			: base(LocalFiles(initializer))
		{
			CalendarList = new CalendarListResource(this);
			Colors = new ColorsResource(this);
			Events = new EventsResource(this);
		}

		public class Scope
		{
			public const string CalendarReadonly = "https://www.googleapis.com/auth/calendar.readonly";
		}

		public virtual CalendarListResource CalendarList { get; }
		public virtual ColorsResource Colors { get; }
		public virtual EventsResource Events { get; }

		public override string Name => "calendar";
		public override string BaseUri => BaseUriOverride ?? "https://www.googleapis.com/calendar/v3/";
		public override string BasePath => "calendar/v3/";
		public override string BatchUri => "https://www.googleapis.com/batch/calendar/v3";
		public override string BatchPath => "batch/calendar/v3";
		public override IList<string> Features => new string[0];

		private static Initializer LocalFiles(Initializer initializer)
		{
			initializer.HttpClientFactory = new LocalFileHttpClientFactory();
			return initializer;
		}
	}

	public class CalendarBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
	{
		private readonly string methodName;
		private readonly string restPath;

		public CalendarBaseServiceRequest(IClientService service, string methodName, string restPath)
			: base(service)
		{
			this.methodName = methodName;
			this.restPath = restPath;
			InitParameters();
		}

		public override string MethodName => methodName;
		public override string RestPath => restPath;
		public override string HttpMethod => "GET";
	}

	public abstract class CalendarResource
	{
		protected readonly IClientService service;

		protected CalendarResource(IClientService service)
		{
			this.service = service;
		}
	}

	public class CalendarListResource : CalendarResource
	{
		public CalendarListResource(IClientService service)
			: base(service)
		{
		}

		public virtual CalendarBaseServiceRequest<Data.CalendarList> List() => new CalendarBaseServiceRequest<Data.CalendarList>(service, "list", "users/me/calendarList");
	}

	public class ColorsResource : CalendarResource
	{
		public ColorsResource(IClientService service)
			: base(service)
		{
		}

		public virtual CalendarBaseServiceRequest<Data.Colors> Get() => new CalendarBaseServiceRequest<Data.Colors>(service, "get", "colors");
	}

	public class EventsResource : CalendarResource
	{
		public EventsResource(IClientService service)
			: base(service)
		{
		}

		public virtual ListRequest List(string calendarId) => new ListRequest(service, calendarId);

		public class ListRequest : CalendarBaseServiceRequest<Data.Events>
		{
			public ListRequest(IClientService service, string calendarId)
				: base(service, "list", "calendars/{calendarId}/events")
			{
				CalendarId = calendarId;
			}

			[RequestParameter("calendarId", RequestParameterType.Path)]
			public virtual string CalendarId { get; private set; }

			/// <summary>
			/// Only four query parameters are declared here; the library's ListRequest has more,
			/// such as maxResults and pageToken.
			/// </summary>
			[RequestParameter("singleEvents", RequestParameterType.Query)]
			public virtual bool? SingleEvents { get; set; }

			[RequestParameter("timeMin", RequestParameterType.Query)]
			public virtual string TimeMinRaw { get; private set; }

			[RequestParameter("timeMax", RequestParameterType.Query)]
			public virtual string TimeMaxRaw { get; private set; }

			public virtual DateTime? TimeMin
			{
				get => Utilities.GetDateTimeFromString(TimeMinRaw);
				set => TimeMinRaw = Utilities.GetStringFromDateTime(value);
			}

			public virtual DateTime? TimeMax
			{
				get => Utilities.GetDateTimeFromString(TimeMaxRaw);
				set => TimeMaxRaw = Utilities.GetStringFromDateTime(value);
			}

			protected override void InitParameters()
			{
				base.InitParameters();
				RequestParameters.Add("calendarId", new Parameter { Name = "calendarId", IsRequired = true, ParameterType = "path" });
				RequestParameters.Add("singleEvents", new Parameter { Name = "singleEvents", IsRequired = false, ParameterType = "query" });
				RequestParameters.Add("timeMin", new Parameter { Name = "timeMin", IsRequired = false, ParameterType = "query" });
				RequestParameters.Add("timeMax", new Parameter { Name = "timeMax", IsRequired = false, ParameterType = "query" });
			}
		}
	}
}
