/*
 * Single-page wizard for adding or editing an Exchange calendar timeline. The constructor sets
 * defaults, and OnViewLoaded overwrites them from State.EditedTimeline when an existing timeline
 * is being edited. The bound properties raise change notifications only when their value actually
 * changes. When the user moves on, CanMoveToNextPage runs the check on the UI thread: it
 * normalises the update interval, then relies on CreateTimeline. If that fails, the connection
 * status becomes visible and the wizard stays on this page.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Core;
using Finkit.ManicTime.Common.Servers.Repositories;
using Finkit.ManicTime.Plugins;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    public partial class AddExchangeCalendarSourceTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly IPasswordEncryptor _passwordEncryptor;
        private readonly ITimelineFactory _timelineFactory;
        private readonly ITimelineEntityFactory _timelineEntityFactory;
        private string _updateInterval;
        private string _title;
        private bool _connectionStatusVisible;
        private Exception _error;
        private string _username;
        private string _password;

        public string UpdateInterval
        {
            get => _updateInterval;
            set
            {
                if (_updateInterval == value) return;
                _updateInterval = value;
                OnPropertyChanged();
            }
        }
        public string Title
        {
            get => _title;
            set
            {
                if (_title == value) return;
                _title = value;
                OnPropertyChanged();
            }
        }

        public bool ConnectionStatusVisible
        {
            get => _connectionStatusVisible;
            set
            {
                if (_connectionStatusVisible == value) return;
                _connectionStatusVisible = value;
                OnPropertyChanged();
            }
        }

        public Exception Error
        {
            get => _error;
            set
            {
                // Compared by reference, so assigning any different exception object raises a
                // notification, while assigning the same object again does not.
                if (ReferenceEquals(_error, value)) return;
                _error = value;
                OnPropertyChanged();
            }
        }

        public string Username
        {
            get => _username;
            set
            {
                if (_username == value) return;
                _username = value;
                OnPropertyChanged();
            }
        }

        public string Password
        {
            get => _password;
            set
            {
                if (_password == value) return;
                _password = value;
                OnPropertyChanged();
            }
        }

        public AddExchangeCalendarSourceTimelineViewModel(IPasswordEncryptor passwordEncryptor, ITimelineFactory timelineFactory, ITimelineEntityFactory timelineEntityFactory)
        {
            _passwordEncryptor = passwordEncryptor;
            _timelineFactory = timelineFactory;
            _timelineEntityFactory = timelineEntityFactory;
            PageTitle = Translator.Translate("CyveTor.Plugin.ExchangeCalendar.Name");
            Title = Translator.Translate("CyveTor.Plugin.ExchangeCalendar.Name");
            // Default refresh interval in minutes, the same value CanMoveToNextPageSync falls back
            // to.
            UpdateInterval = "60";
            HelpTopic = WebTopics.HelpAddExchangeTimeline;
        }

        public override void OnViewLoaded(bool isReloaded)
        {
            base.OnViewLoaded(isReloaded);

            if (State.EditedTimeline != null)
            {
                // A null or empty stored title falls back to the translated type name.
                Title = string.IsNullOrEmpty(State.EditedTimeline.Title) ? Translator.Translate("CyveTor.Plugin.ExchangeCalendar.Name") : State.EditedTimeline.Title;
                // TotalMinutes is a double, so a 90-minute interval shows as "90", but a 90-second
                // one shows as "1.5". That value then fails int.TryParse and is reset to "60".
                UpdateInterval = State.EditedTimeline.RefreshInterval.TotalMinutes.ToString();
                // These casts require the edited timeline to be an ExchangeCalendarTimeline; any
                // other type throws InvalidCastException.
                Username = ((ExchangeCalendarTimeline)State.EditedTimeline).Username;
                Password = _passwordEncryptor.DecryptPassword(((ExchangeCalendarTimeline)State.EditedTimeline).EncryptedPassword);
            }
        }

        public override Task<bool> CanMoveToNextPage()
        {
            // The check runs on a pool thread, which synchronously invokes it on the UI
            // dispatcher. The property changes it makes therefore happen on the UI thread, while
            // the caller still gets an awaitable task.
            return Task.Run(() => Application.Current.Dispatcher.Invoke(() => CanMoveToNextPageSync()));
        }

        /// <summary>
        /// An edited timeline keeps its stored color, and a new one gets RGB 66, 133, 244.
        /// </summary>
        private int GetColor()
        {
            if (State.EditedTimeline != null)
            {
                return ((ExchangeCalendarTimeline)State.EditedTimeline).Color;
            }
            return ColorHelper.FromRgb(66, 133, 244);
        }

        public override WizardModel<TimelineEditorWizardState> GetNextPage()
        {
            // Returning null, together with IsLastPage being true, leaves no page after this one.
            return null;
        }

        public override bool IsLastPage => true;

        private bool CanMoveToNextPageSync()
        {
            // Empty or non-integer input such as "abc" is replaced by "60", while "15" is kept as
            // typed.
            if (string.IsNullOrEmpty(UpdateInterval) || !int.TryParse(UpdateInterval, out _))
            {
                UpdateInterval = "60";
            }

            // Only a successful CreateTimeline lets the wizard advance; otherwise the connection
            // status is shown and the page stays.
            if (CreateTimeline())
            {
                return true;
            }

            ConnectionStatusVisible = true;
            return false;
        }
    }
}
