// Stands in for the calendar service's web endpoint: answers each request from a JSON file in the folder named by GOOGLE_CALENDAR_DATA.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using Google.Apis.Http;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Google.Apis.Calendar.v3
{
	internal class LocalFileHttpClientFactory : HttpClientFactory
	{
		public const string DataFolderVariable = "GOOGLE_CALENDAR_DATA";

		protected override HttpMessageHandler CreateHandler(CreateHttpClientArgs args) => new LocalFileHandler();

		private class LocalFileHandler : HttpMessageHandler
		{
			protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
			{
				var folder = Environment.GetEnvironmentVariable(DataFolderVariable) ?? "";
				var relativePath = Uri.UnescapeDataString(request.RequestUri.AbsolutePath).Substring("/calendar/v3/".Length);
				var file = Path.Combine(folder, relativePath + ".json");
				if (!File.Exists(file))
					return Task.FromResult(new HttpResponseMessage(HttpStatusCode.NotFound) { Content = Json(new JObject(new JProperty("error", new JObject(new JProperty("code", 404), new JProperty("message", "Not Found"))))) });

				var response = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(file), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
				var query = HttpUtility.ParseQueryString(request.RequestUri.Query);
				// Events are filtered only when both bounds are given; the calendar service
				// applies timeMin or timeMax alone as well.
				if (response["items"] is JArray items && query["timeMin"] != null && query["timeMax"] != null)
				{
					var timeMin = DateTimeOffset.Parse(query["timeMin"]);
					var timeMax = DateTimeOffset.Parse(query["timeMax"]);
					foreach (var item in items.ToList())
					{
						if (!(Time(item["start"]) < timeMax && Time(item["end"]) > timeMin))
							item.Remove();
					}
				}
				return Task.FromResult(new HttpResponseMessage(HttpStatusCode.OK) { Content = Json(response) });
			}

			private static DateTimeOffset Time(JToken eventDateTime)
			{
				var dateTime = (string)eventDateTime["dateTime"];
				return dateTime != null ? DateTimeOffset.Parse(dateTime) : new DateTimeOffset(DateTime.Parse((string)eventDateTime["date"]));
			}

			private static HttpContent Json(JObject body) => new StringContent(body.ToString(), Encoding.UTF8, "application/json");
		}
	}
}
