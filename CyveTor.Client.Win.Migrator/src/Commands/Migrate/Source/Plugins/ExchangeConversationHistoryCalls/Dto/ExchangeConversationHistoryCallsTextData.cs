namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeConversationHistoryCalls.Dto
{
    public class ExchangeConversationHistoryCallsTextData : TimelineTextData<ExchangeConversationHistoryCallsTextData>
    {
        /// <summary>
        /// Null unless set; Email and Name live on this nested object.
        /// </summary>
        public ExchangeConversationHistoryCallsData Data { get; set; }

        public class ExchangeConversationHistoryCallsData
        {
            public string Email { get; set; }

            public string Name { get; set; }
        }
    }
}
