using Newtonsoft.Json;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    /// <summary>
    /// The time entries of one project on one day; Date is written as yyyy-MM-dd.
    /// </summary>
    public class SourceFreshBooksDailyTimeEntryPerProjectDocument
    {
        public long Id { get; set; }

        public string Document { get; set; }

        public string[] PluginOwnedTimeEntryIds { get; set; }

        public string Date { get; set; }

        public string ProjectId { get; set; }

        public SourceFreshBooksDailyTimeEntryPerProjectDocument()
        {
        }

        /// <summary>
        /// The other members are read from the document's JSON.
        /// </summary>
        public SourceFreshBooksDailyTimeEntryPerProjectDocument(long id, string document)
        {
            JsonConvert.PopulateObject(document, this, JsonSettingsFactory.Create());
            Id = id;
            Document = document;
        }
    }
}
