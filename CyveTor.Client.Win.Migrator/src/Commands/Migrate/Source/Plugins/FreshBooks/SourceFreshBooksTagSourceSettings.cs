using System;
using Finkit.ManicTime.Shared.TimeSheet;

namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.FreshBooks
{
    public class SourceFreshBooksTagSourceSettings
    {
        public FreshBooksOAuthCredentials FreshBooksOAuthCredentials { get; set; }

        public FreshBooksSyncGroupOption GroupByOption { get; set; }

        /// <summary>
        /// Both bounds are nullable and stay null until a sync range is recorded.
        /// </summary>
        public DateTime? LastWorkUpdateFrom { get; set; }

        public DateTime? LastWorkUpdateTo { get; set; }

        public FreshBooksProjectDto[] ProjectModelItems { get; set; }

        /// <summary>
        /// The rounding fields are plain values and read as false or 0 when unset.
        /// </summary>
        public bool EnableRounding { get; set; }

        public bool NeverRoundToZero { get; set; }

        public int RoundingPrecisionInMinutes { get; set; }

        public RoundingOption RoundingOption { get; set; }
    }
}
