// Stands in for the generated Exchange web-service client: answers from local mailbox files instead of a server.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Security;
using Newtonsoft.Json;

namespace Finkit.ManicTime.Client.Exchange365WebService
{
    public class ExchangeServicePortTypeClient
    {
        public const string MailboxFolderVariable = "EXCHANGE_MAILBOX_FOLDER";

        private readonly EndpointAddress _remoteAddress;

        /// <summary>
        /// The binding is ignored here, unlike the generated WCF client, which builds its channel
        /// from it.
        /// </summary>
        public ExchangeServicePortTypeClient(Binding binding, EndpointAddress remoteAddress)
        {
            _remoteAddress = remoteAddress;
            ClientCredentials = new ClientCredentials();
        }

        public ClientCredentials ClientCredentials { get; }

        public CalendarItemType[] GetItems(CalendarViewType view)
        {
            var folder = Environment.GetEnvironmentVariable(MailboxFolderVariable);
            if (string.IsNullOrEmpty(folder))
                throw new EndpointNotFoundException($"There was no endpoint listening at {_remoteAddress.Uri} that could accept the message.");

            var userName = ClientCredentials.UserName.UserName ?? "";
            var path = Path.Combine(folder, userName + ".json");
            var mailbox = File.Exists(path) ? JsonConvert.DeserializeObject<Mailbox>(File.ReadAllText(path)) : null;
            if (mailbox == null || mailbox.Password != ClientCredentials.UserName.Password)
                throw new MessageSecurityException("The HTTP request is unauthorized with client authentication scheme 'Basic'. The authentication header received from the server was 'Basic Realm=\"\"'.");

            var items = (mailbox.Items ?? new List<CalendarItemType>())
                .Where(x => x.Start < view.EndDate && x.End > view.StartDate)
                .OrderBy(x => x.Start);
            return (view.MaxEntriesReturnedSpecified ? items.Take(view.MaxEntriesReturned) : items).ToArray();
        }

        public void Abort()
        {
        }

        private class Mailbox
        {
            public string Password { get; set; }

            public List<CalendarItemType> Items { get; set; }
        }
    }
}
