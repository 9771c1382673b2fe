using Finkit.ManicTime.Client.Main.Views;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    /// <summary>
    /// Interaction logic for AddExchangeCalendarSourceTimelineView.xaml
    /// </summary>
    public partial class AddExchangeCalendarSourceTimelineView : ViewControl
    {
        /// <summary>
        /// The XAML declares no content, so this control has no UI of its own.
        /// </summary>
        public AddExchangeCalendarSourceTimelineView()
        {
            InitializeComponent();
        }
    }
}
