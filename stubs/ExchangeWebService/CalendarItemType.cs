// Stands in for the generated Exchange web-service proxy's CalendarItemType and ItemIdType.
using System;

namespace Finkit.ManicTime.Client.Exchange365WebService
{
    public class CalendarItemType
    {
        public ItemIdType ItemId { get; set; }

        public string Subject { get; set; }

        public string Location { get; set; }

        public DateTime Start { get; set; }

        public DateTime End { get; set; }

        public bool IsAllDayEvent { get; set; }
    }

    public class ItemIdType
    {
        public string Id { get; set; }
    }
}
