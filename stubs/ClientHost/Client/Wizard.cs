// Stands in for the desktop client's timeline wizard: page base, wizard state and timeline factory.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Plugins.Timelines;

namespace Finkit.ManicTime.Client.Views
{
    public interface ITimelineFactory
    {
        Timeline CreateTimeline(string typeName, string name);
    }

    public class TimelineEditorWizardState
    {
        public Timeline EditedTimeline { get; set; }

        public List<Timeline> AddedTimelines { get; } = new List<Timeline>();

        public List<Timeline> ChangedTimelines { get; } = new List<Timeline>();
    }

    public class ConnectionError
    {
        public Exception Error { get; private set; }

        public string Details { get; private set; }

        public void SetError(Exception error, string details)
        {
            Error = error;
            Details = details;
        }
    }

    public abstract class WizardModel<TState> : INotifyPropertyChanged
    {
        private bool _isBusy;
        private bool _canCancel;

        public event PropertyChangedEventHandler PropertyChanged;

        public TState State { get; set; }

        public string PageTitle { get; set; }

        public string HelpTopic { get; set; }

        public ConnectionError ConnectionError { get; } = new ConnectionError();

        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                _isBusy = value;
                OnPropertyChanged();
            }
        }

        public bool CanCancel
        {
            get => _canCancel;
            set
            {
                _canCancel = value;
                OnPropertyChanged();
            }
        }

        public abstract bool IsLastPage { get; }

        public MessageButtons? SuppressedButton { get; private set; }

        protected ITranslator Translator => KeyTranslator.Instance;

        public virtual void OnViewLoaded(bool isReloaded)
        {
        }

        public abstract Task<bool> CanMoveToNextPage();

        public abstract WizardModel<TState> GetNextPage();

        protected virtual void OnCancel()
        {
        }

        protected void SuppressButtonAction(MessageButtons button)
        {
            SuppressedButton = button;
        }

        protected void HandleException(Exception exception)
        {
            ConnectionError.SetError(exception, null);
        }

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

namespace Finkit.ManicTime.Client.Main.Views
{
    public class ViewControl : System.Windows.Controls.UserControl
    {
    }
}
