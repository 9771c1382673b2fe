using System.ComponentModel;

namespace ClientPlugins.Timelines.OutlookCalendar.Wizard
{
	public class OutlookCalendarModelItem : INotifyPropertyChanged
	{
		private bool isSelected;

		public OutlookCalendarFolder Folder { get; set; }

		public bool IsSelected
		{
			get
			{
				return isSelected;
			}
			set
			{
				// Notifies only on a real change; the event name must match the property name
				// exactly.
				if (isSelected == value) return;
				isSelected = value;
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("IsSelected"));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
