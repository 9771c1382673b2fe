namespace CyveTor.Client.Win.Migrator.Commands.Migrate.Source.Plugins.AutoTagTimeline.Dto
{
    public class AutoTagTimelineTextData : TimelineTextData<AutoTagTimelineTextData>
    {
        public string RawMergedRules { get; set; }

        public string Actions { get; set; }

        public int Flags { get; set; }

        public string FirstAction { get; set; }

        /// <summary>
        /// The nullable members stay null when absent, while Flags reads as 0.
        /// </summary>
        public int? FirstActionRulePartsToTrim { get; set; }

        public bool? FirstActionTrimEmptyParts { get; set; }

        public int? SecondAction { get; set; }

        public string SecondActionDestinationTimelinePlugin { get; set; }

        public int? TagReplacementType { get; set; }
    }
}
