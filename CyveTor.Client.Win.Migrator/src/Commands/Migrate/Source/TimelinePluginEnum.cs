namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source
{
    /// <summary>
    /// The plugin that fills a timeline; plain timelines have none.
    /// </summary>
    public enum TimelinePluginEnum
    {
        None,
        Server,
        AutoTag,
        SkypeCalls,
        GoogleCalendar,
        Moves,
        OutlookCalendar,
        ExchangeConversationHistoryCalls,
        ExchangeCalendar
    }
}
