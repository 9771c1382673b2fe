using Finkit.ManicTime.Client.Main.Views;

namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    /// <summary>
    /// Interaction logic for AddGoogleCalendarTimelineView.xaml
    /// </summary>
    public partial class AddGoogleCalendarTimelineView : ViewControl
    {
        public AddGoogleCalendarTimelineView()
        {
            // Loads the XAML markup; named elements exist only after this.
            InitializeComponent();
        }
    }
}
