/*
 * Code-behind for the Exchange calendar wizard page; it copies the password box's text into the
 * view model's Password on each change.
 */
using System.Windows;
using System.Windows.Controls;
using Finkit.ManicTime.Client.Main.Views;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    /// <summary>
    /// Interaction logic for AddExchangeCalendarSourceTimelineView.xaml
    /// </summary>
    public partial class AddExchangeCalendarSourceTimelineView : ViewControl
    {
        public AddExchangeCalendarSourceTimelineView()
        {
            InitializeComponent();
        }

        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            // Nothing is copied while the DataContext is null or not this view model.
            if (DataContext is AddExchangeCalendarSourceTimelineViewModel viewModel)
            {
                viewModel.Password = ((PasswordBox)sender).Password;
            }
        }
    }
}
