// Stands in for the generated Exchange web-service proxy's CalendarViewType.
using System;

namespace Finkit.ManicTime.Client.Exchange365WebService
{
    public class CalendarViewType
    {
        public DateTime StartDate { get; set; }

        public DateTime EndDate { get; set; }

        public int MaxEntriesReturned { get; set; }

        public bool MaxEntriesReturnedSpecified { get; set; }
    }
}
