/*
 * Code-behind for the Outlook calendar wizard page, which only loads its XAML-defined components.
 */
using Finkit.ManicTime.Client.Main.Views;

namespace ClientPlugins.Timelines.OutlookCalendar.Wizard
{
	public partial class AddOutlookCalendarSourceTimelineView: ViewControl
	{
		public AddOutlookCalendarSourceTimelineView()
		{
			InitializeComponent();
		}
	}
}
