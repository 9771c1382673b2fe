// Stands in for the desktop client's activity, group and folder classes.
using System;
using Finkit.ManicTime.Plugins.Groups;

namespace Finkit.ManicTime.Plugins.Activities
{
    public class Activity : TimelineEntity
    {
        public string Title { get; set; }

        public Group Group { get; set; }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        public bool IsAllDay { get; set; }

        public bool IsIncomplete { get; private set; }

        public string Description { get; private set; }

        public void SetIsIncomplete(bool value)
        {
            IsIncomplete = value;
        }

        public void SetDescription(string value)
        {
            Description = value;
        }
    }

    public class SingleGroupActivity : Activity
    {
        public SingleGroupActivity(Group group)
        {
            Group = group;
        }
    }
}

namespace Finkit.ManicTime.Plugins.Groups
{
    public class Group : TimelineEntity
    {
        public string Title { get; set; }

        public string DisplayKey { get; private set; }

        public int Color { get; private set; }

        public void SetDisplayKey(string value)
        {
            DisplayKey = value;
        }

        public void SetColor(int value)
        {
            Color = value;
        }
    }
}

namespace Finkit.ManicTime.Plugins.Folders
{
    public class Folder
    {
    }
}
