namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.ExchangeCalendar.Dto
{
    public class ExchangeCalendarTextData : TimelineTextData<ExchangeCalendarTextData>
    {
        /// <summary>
        /// Null unless set; the calendar fields live on this nested object.
        /// </summary>
        public ExchangeCalendarData Data { get; set; }

        public class ExchangeCalendarData
        {
            public string CalendarId { get; set; }

            public string CalendarName { get; set; }

            public string Email { get; set; }

            public string Name { get; set; }
        }
    }
}
