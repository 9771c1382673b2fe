using System.ComponentModel;
using System.Windows.Media;

namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    public class GoogleCalendarListItem : INotifyPropertyChanged
    {
        private bool selected;

        public event PropertyChangedEventHandler PropertyChanged;

        public string Id { get; set; }
        public string Name { get; set; }
        public Color Color { get; set; }

        public bool Selected
        {
            get { return selected; }
            set
            {
                // Notifies only on a real change. Id, Name and Color raise no notice at all.
                if (selected == value) return;
                selected = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Selected)));
            }
        }
    }
}
