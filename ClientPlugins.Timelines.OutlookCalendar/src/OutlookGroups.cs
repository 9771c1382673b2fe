using System.Collections.Generic;
using System.Linq;
using Group = Finkit.ManicTime.Plugins.Groups.Group;

namespace ClientPlugins.Timelines.OutlookCalendar
{
    /// <summary>
    /// The category groups of one import and the group of the calendar being read.
    /// </summary>
    public class OutlookGroups
    {
        // Outlook's category colours, indexed by OlCategoryColor (1 = red … 25 = dark maroon).
        private static readonly int[] CategoryColors =
        {
            0xE7A1A2, 0xF9BA89, 0xF7DD8F, 0xFCFA90, 0x78D168, 0x9FDCC9, 0xC6D2B0, 0x9DB7E8, 0xB5A1E2, 0xDAAEC2,
            0xDAD9DC, 0x6B7994, 0xBFBFBF, 0x6F6F6F, 0x4F4F4F, 0xC11A25, 0xE2620D, 0xC79930, 0xB9B300, 0x368F2B,
            0x329B7A, 0x778B45, 0x2858A5, 0x5C3FA3, 0x93446B
        };

        private readonly Dictionary<string, Group> _categoryGroups = new Dictionary<string, Group>();
        private Group _calendarGroup;

        public void Add(Group group)
        {
            _categoryGroups[group.NativeData0] = group;
        }

        public void SetCalendarGroup(Group group)
        {
            _calendarGroup = group;
        }

        /// <summary>
        /// The group of the first listed category that is known, else the calendar's group.
        /// </summary>
        public Group FindOrCreateByNativeId(string categoriesText)
        {
            var group = (categoriesText ?? "").Split(',').Select(x => x.Trim())
                .Where(_categoryGroups.ContainsKey).Select(x => _categoryGroups[x]).FirstOrDefault();
            return group ?? _calendarGroup;
        }

        public static int ToRgbColor(int olCategoryColor)
        {
            return olCategoryColor >= 1 && olCategoryColor <= CategoryColors.Length ? CategoryColors[olCategoryColor - 1] : 0xFFFFFF;
        }

        public static int CalculateColor(string name)
        {
            var hash = 17;
            foreach (var c in name.ToLowerInvariant())
                hash = unchecked(hash * 31 + c);
            return CategoryColors[(hash & int.MaxValue) % CategoryColors.Length];
        }
    }
}
