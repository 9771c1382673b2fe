/*
 * Fetches Exchange calendar items for one account and date range over SOAP from the fixed Office
 * 365 EWS endpoint. GetCalendarItems builds a fresh WCF client on each call, using HTTPS transport
 * security and basic authentication. It sends a calendar view request for the range and aborts the
 * client in a finally block, so no state is kept between calls.
 */
using System;
using System.ServiceModel;
using Finkit.ManicTime.Client.Exchange365WebService;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public class ExchangeCalendarService
    {
        public static System.Collections.Generic.IEnumerable<CalendarItemType> GetCalendarItems(string username, string password, DateTime from, DateTime to)
        {
            var uri = new Uri("https://outlook.office365.com/EWS/Exchange.asmx");
            var basicHttpBinding = new BasicHttpBinding();
            // Transport mode means TLS protects the connection, and the basic credentials travel
            // in the HTTP Authorization header.
            basicHttpBinding.Security.Mode = BasicHttpSecurityMode.Transport;
            basicHttpBinding.Security.Transport.ClientCredentialType = HttpClientCredentialType.Basic;
            var remoteAddress = new EndpointAddress(uri);
            var exchangeServicePortTypeClient = new ExchangeServicePortTypeClient(basicHttpBinding, remoteAddress);
            exchangeServicePortTypeClient.ClientCredentials.UserName.UserName = username;
            exchangeServicePortTypeClient.ClientCredentials.UserName.Password = password;
            var calendarViewType = new CalendarViewType();
            calendarViewType.StartDate = from;
            calendarViewType.EndDate = to;
            // A request returns at most 250 entries. MaxEntriesReturnedSpecified must be true, or
            // the serializer leaves the cap out of the request.
            calendarViewType.MaxEntriesReturned = 250;
            calendarViewType.MaxEntriesReturnedSpecified = true;
            try
            {
                return exchangeServicePortTypeClient.GetItems(calendarViewType);
            }
            finally
            {
                // The items come back as an array, so the channel is released at once, also after
                // a failed request.
                exchangeServicePortTypeClient.Abort();
            }
        }

        public ExchangeCalendarService()
        {
        }
    }
}
