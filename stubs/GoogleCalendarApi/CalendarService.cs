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

	public abstract class CalendarBaseServiceRequest<TResponse> : ClientServiceRequest<TResponse>
	{
		protected CalendarBaseServiceRequest(IClientService service)
			: base(service)
		{
		}

		public override string HttpMethod => "GET";
	}

	public class CalendarListResource
	{
		private readonly IClientService service;

		public CalendarListResource(IClientService service)
		{
			this.service = service;
		}

		public virtual ListRequest List() => new ListRequest(service);

		public class ListRequest : CalendarBaseServiceRequest<Data.CalendarList>
		{
			public ListRequest(IClientService service)
				: base(service)
			{
				InitParameters();
			}

			public override string MethodName => "list";
			public override string RestPath => "users/me/calendarList";
		}
	}

	public class ColorsResource
	{
		private readonly IClientService service;

		public ColorsResource(IClientService service)
		{
			this.service = service;
		}

		public virtual GetRequest Get() => new GetRequest(service);

		public class GetRequest : CalendarBaseServiceRequest<Data.Colors>
		{
			public GetRequest(IClientService service)
				: base(service)
			{
				InitParameters();
			}

			public override string MethodName => "get";
			public override string RestPath => "colors";
		}
	}

	public class EventsResource
	{
		private readonly IClientService service;

		public EventsResource(IClientService service)
		{
			this.service = service;
		}

		public virtual ListRequest List(string calendarId) => new ListRequest(service, calendarId);

		public class ListRequest : CalendarBaseServiceRequest<Data.Events>
		{
			public ListRequest(IClientService service, string calendarId)
				: base(service)
			{
				CalendarId = calendarId;
				InitParameters();
			}

			[RequestParameter("calendarId", RequestParameterType.Path)]
			public virtual string CalendarId { get; private set; }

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

			public override string MethodName => "list";
			public override string RestPath => "calendars/{calendarId}/events";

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
