using System.Linq;
using ClientPlugins.Timelines.OutlookCalendar;
using Enterprise.Tests.Tracker;
using Finkit.ManicTime.Plugins.Groups;
using Xunit;

namespace Enterprise.Tests.OutlookCalendar
{
    /// <summary>
    /// All tests of the class share one hosted plugin, loaded from a fresh folder.
    /// </summary>
    public class OutlookCalendarFixture
    {
        public HostedPlugin Plugin { get; } = new HostedPlugin("ClientPlugins.Timelines.OutlookCalendar.dll", HostedPlugin.NewFolder());
    }

    public class OutlookCalendarPluginTests : IClassFixture<OutlookCalendarFixture>
    {
        /// <summary>
        /// These arguments go after the dayview dates: categories on, and one calendar named Work
        /// with no Outlook id.
        /// </summary>
        private const string Calendars = "UseCategories=true Calendars=[{Name:'Work',Color:255,OutlookCalendarId:null}]";
        private readonly HostedPlugin _plugin;

        public OutlookCalendarPluginTests(OutlookCalendarFixture outlook)
        {
            _plugin = outlook.Plugin;
        }

        [Fact]
        public void RegisterShowsTheTypesLoaderFetcherAndWizard()
        {
            Assert.Equal(
                "timeline type ManicTime/OutlookCalendar: ManicTime.Plugin.OutlookCalendar.Name (multiple instances)\n" +
                "timeline factory ManicTime/OutlookCalendar\n" +
                "entity factory ManicTime/OutlookCalendar\n" +
                "day-view loader ManicTime/OutlookCalendar: ClientPlugins.Timelines.OutlookCalendar.OutlookCalendarDayViewLoader\n" +
                "wizard ManicTime/OutlookCalendar\n" +
                "source type ManicTime/OutlookCalendar: ManicTime.Plugin.OutlookCalendar.Name\n" +
                "activity fetcher ManicTime/OutlookCalendar: ClientPlugins.Timelines.OutlookCalendar.OutlookCalendarActivityFetcher",
                _plugin.Run("register"));
        }

        [Fact]
        public void DayViewReportsTheImportersFailureAsThatTimelinesError()
        {
            // The importer's NotImplementedException must come back as this timeline's error text,
            // not end the whole run.
            Assert.StartsWith("error: NotImplementedException", _plugin.Run("dayview ManicTime/OutlookCalendar 2026-12-14 2026-12-15 " + Calendars));
        }

        [Fact]
        public void CategoryAndSubjectColours()
        {
            // Category numbers 1 to 25 map to fixed colours, and -1 maps to white.
            Assert.Equal(0xE7A1A2, OutlookGroups.ToRgbColor(1));
            Assert.Equal(0x93446B, OutlookGroups.ToRgbColor(25));
            Assert.Equal(0xFFFFFF, OutlookGroups.ToRgbColor(-1));

            // The subject colour ignores case and is always one of the 25 category colours.
            Assert.Equal(OutlookGroups.CalculateColor("Standup"), OutlookGroups.CalculateColor("standup"));
            Assert.Contains(OutlookGroups.CalculateColor("Standup"), Enumerable.Range(1, 25).Select(OutlookGroups.ToRgbColor));
            Assert.NotEqual(OutlookGroups.CalculateColor("Standup"), OutlookGroups.CalculateColor("Review"));
        }

        [Fact]
        public void CategoryGroupFoundByNameElseTheCalendarGroup()
        {
            var groups = new OutlookGroups();
            var red = new Group();
            red.SetNativeData0("Red");
            var blue = new Group();
            blue.SetNativeData0("Blue");
            var calendar = new Group();
            groups.Add(red);
            groups.Add(blue);
            groups.SetCalendarGroup(calendar);

            Assert.Same(blue, groups.FindOrCreateByNativeId("Blue"));
            // Other has no group and is passed over, and Red is returned ahead of Blue.
            Assert.Same(red, groups.FindOrCreateByNativeId("Other, Red, Blue"));
            // A name with no matching group, and an empty one, fall back to the calendar group.
            Assert.Same(calendar, groups.FindOrCreateByNativeId("Other"));
            Assert.Same(calendar, groups.FindOrCreateByNativeId(""));
        }
    }
}
