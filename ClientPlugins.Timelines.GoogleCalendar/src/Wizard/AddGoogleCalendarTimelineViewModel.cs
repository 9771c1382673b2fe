/*
 * Lets the user sign in to a calendar account, shows that account's calendars with check marks,
 * and writes the checked calendar ids onto a timeline when the wizard finishes. For a new timeline
 * the Authorize command runs AuthorizeAccess, which gets a credential and then calls
 * LoadAccountCalendars. For an existing timeline, OnViewLoaded loads the calendars at once and the
 * command stays disabled. The credential, the calendar list and Error are shared state, read by
 * ConnectionSuccessful and by SaveTimeline, which the wizard reaches through CanMoveToNextPage on
 * this single, last page.
 */
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Finkit.ManicTime.Client;
using Finkit.ManicTime.Client.Main.Views;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Core;
using Finkit.ManicTime.Shared.Helpers;
using Google.Apis.Auth.OAuth2;

namespace ClientPlugins.Timelines.GoogleCalendar.Wizard
{
    /// <summary>
    /// Wizard page that signs in to a calendar account, lists its calendars and saves the chosen
    /// ones on a new timeline or on the timeline already held in State.EditedTimeline.
    /// </summary>
    public class AddGoogleCalendarTimelineViewModel : WizardModel<TimelineEditorWizardState>
    {
        private readonly ITimelineFactory timelineFactory;
        private readonly GoogleCalendarService googleCalendarService;
        /// <summary>
        /// A fresh GUID for each instance; it is passed when getting the credential and listing
        /// calendars, and a new timeline stores it, so later edits list calendars under the
        /// timeline's stored ApplicationName instead.
        /// </summary>
        private readonly string applicationName = Guid.NewGuid().ToString();

        #region Private members

        public DelegateCommand AuthorizeCommand { get; private set; }
        private string title;
        private bool connectionStatusVisible;
        private Exception error;

        private GoogleCalendarListItem[] calendarList;
        private bool calendarListVisible;
        /// <summary>
        /// Set only by GetUserCredential and cleared when sign-in throws; a new timeline cannot be
        /// saved while it is null.
        /// </summary>
        private UserCredential credential;
        /// <summary>
        /// Non-null only from the start of AuthorizeAccess until its finally block, which is how
        /// OnCancel tells that a sign-in is pending.
        /// </summary>
        private CancellationTokenSource cancelAuthorisationTokenSource;

        #endregion

        #region Public properties

        public string Title
        {
            get
            {
                return title;
            }
            set
            {
                if (title == value) return;
                title = value;
                OnPropertyChanged(nameof(Title));
            }
        }

        public bool ConnectionStatusVisible
        {
            get
            {
                return connectionStatusVisible;
            }
            set
            {
                if (connectionStatusVisible == value) return;
                connectionStatusVisible = value;
                OnPropertyChanged(nameof(ConnectionStatusVisible));
                // ConnectionSuccessful has no setter, so it is re-raised here each time the status
                // panel changes visibility.
                OnPropertyChanged(nameof(ConnectionSuccessful));
            }
        }

        public Exception Error
        {
            get
            {
                return error;
            }
            set
            {
                if (error == value) return;
                error = value;
                // Forwards every new value, null included, to ConnectionError.
                ConnectionError.SetError(error, null);
                OnPropertyChanged(nameof(Error));
            }
        }

        public GoogleCalendarListItem[] CalendarList
        {
            get { return calendarList; }
            set
            {
                if (calendarList == value) return;
                calendarList = value;
                OnPropertyChanged(nameof(CalendarList));
            }
        }

        public bool CalendarListVisible
        {
            get { return calendarListVisible; }
            set
            {
                if (calendarListVisible == value) return;
                calendarListVisible = value;
                OnPropertyChanged(nameof(CalendarListVisible));
            }
        }

        /// <summary>
        /// An existing timeline counts as connected without a credential; either way any stored
        /// Error makes this false.
        /// </summary>
        public bool ConnectionSuccessful => (State.EditedTimeline != null || credential != null) && Error == null;

        #endregion


        #region Constructors and destructors

        public AddGoogleCalendarTimelineViewModel(ITimelineFactory timelineFactory, GoogleCalendarService googleCalendarService)
        {
            this.timelineFactory = timelineFactory;
            this.googleCalendarService = googleCalendarService;
            PageTitle = Translator.Translate("AddGoogleTimelineDialog");
            Title = Translator.Translate("AddGoogleTimelineDialog");
            HelpTopic = WebTopics.HelpAddGoogleTimeline;
            AuthorizeCommand = new DelegateCommand(AuthorizeAccess);
        }

        #endregion

        #region Public methods and operators

        public override async void OnViewLoaded(bool isReloaded)
        {
            base.OnViewLoaded(isReloaded);

            // The edited timeline, when present, is cast to GoogleCalendarTimeline in
            // LoadAccountCalendars and SaveTimeline.
            bool isNewTimeline = State.EditedTimeline == null;
            if (!isNewTimeline)
            {
                Title = string.IsNullOrEmpty(State.EditedTimeline.Title)
                    ? Translator.Translate("AddGoogleTimelineDialog")
                    : State.EditedTimeline.Title;

                // async void, so a failure is shown here; it could not reach a caller.
                try
                {
                    await LoadAccountCalendars();
                }
                catch (Exception e)
                {
                    Error = e;
                    OnPropertyChanged(nameof(ConnectionSuccessful));
                    ConnectionStatusVisible = true;
                }
            }

            // Sign-in can only be started for a new timeline; an edited one keeps the account it
            // was created with.
            AuthorizeCommand.IsEnabled = isNewTimeline;
        }

        private async void AuthorizeAccess()
        {
            try
            {
                IsBusy = true;
                CanCancel = true;
                cancelAuthorisationTokenSource = new CancellationTokenSource();

                // The sign-in call is given the token so that OnCancel can abort it; a
                // cancellation is swallowed without setting Error.
                await GetUserCredential(cancelAuthorisationTokenSource.Token);
            }
            catch (OperationCanceledException)
            {
                // ignored
            }
            catch (Exception e)
            {
                credential = null;
                Error = e;
            }
            finally
            {
                CanCancel = false;
                IsBusy = false;
                cancelAuthorisationTokenSource = null;
            }

            // This load runs whatever the sign-in outcome, and a failure here replaces any Error
            // from the sign-in step.
            try
            {
                await LoadAccountCalendars();
            }
            catch (Exception e)
            {
                Error = e;
            }

            OnPropertyChanged(nameof(ConnectionSuccessful));
            ConnectionStatusVisible = true;
        }

        private async Task LoadAccountCalendars()
        {
            // Null for a new timeline, so the list comes from this page's own application name.
            var timeline = (GoogleCalendarTimeline)State.EditedTimeline;

            if (timeline == null)
            {
                CalendarList = await googleCalendarService.GetCalendarList(this.applicationName);
            }
            else
            {
                CalendarList = await googleCalendarService.GetCalendarList(timeline.ApplicationName);

                if (timeline.SelectedGoogleCalendars != null)
                {
                    // Pre-checks the items that were saved before, e.g. stored ids a and c against
                    // a fetched list a, b marks only a.
                    CalendarList.Each(c =>
                    {
                        if (timeline.SelectedGoogleCalendars.Contains(c.Id))
                        {
                            c.Selected = true;
                        }
                    });
                }
            }

            // Reached only after a successful fetch; a thrown exception leaves the list hidden.
            CalendarListVisible = true;
        }

        #endregion

        #region Methods

        public override WizardModel<TimelineEditorWizardState> GetNextPage()
        {
            return null;
        }

        public override async Task<bool> CanMoveToNextPage()
        {
            // SaveTimeline sets bound properties, so it is marshalled onto the UI dispatcher and
            // its result is passed back through the task.
            return await Task.Factory.StartNew(() => Application.Current.Dispatcher.Invoke(() => SaveTimeline()));
        }

        public override bool IsLastPage => true;

        protected override void OnCancel()
        {
            // Only while sign-in is pending is the token cancelled and the Cancel button action
            // suppressed.
            if (cancelAuthorisationTokenSource != null)
            {
                cancelAuthorisationTokenSource.Cancel();
                SuppressButtonAction(MessageButtons.Cancel);
            }
        }

        private async Task<bool> GetUserCredential(CancellationToken ct)
        {
            // The result is kept in the field, where ConnectionSuccessful and SaveTimeline read
            // it.
            credential = await googleCalendarService.GetCredentialsAsync(this.applicationName, ct);
            return credential != null;
        }

        private bool SaveTimeline()
        {
            // Hidden first so that a failed save below can show a fresh status.
            ConnectionStatusVisible = false;

            GoogleCalendarTimeline timeline;
            if (State.EditedTimeline == null)
            {
                // A new timeline without a credential returns false and sets no Error message.
                if (credential == null)
                {
                    return false;
                }

                timeline = (GoogleCalendarTimeline)timelineFactory.CreateTimeline(GoogleCalendarLoaderPlugin.TimelineTypeName, GoogleCalendarTimeline.DefaultName);
                timeline.TimelineTypeName = GoogleCalendarLoaderPlugin.TimelineTypeName;
                timeline.ApplicationName = this.applicationName;
                timeline.Email = "";
            }
            else
            {
                timeline = (GoogleCalendarTimeline)State.EditedTimeline;
            }

            timeline.Title = !string.IsNullOrEmpty(Title)
                ? Title
                : Translator.Translate("AddGoogleTimelineDialog");
            timeline.RefreshInterval = TimeSpan.FromMinutes(ConstantProvider.GetValue(0));

            // A null list counts as empty, so saving with nothing loaded or nothing checked sets
            // Error and refuses to finish.
            var selectedCalendarList = (CalendarList ?? new GoogleCalendarListItem[0]).Where(l => l.Selected).ToArray();
            if (!selectedCalendarList.Any())
            {
                Error = new Exception("GetGoogleCalendarListFailedMessage");
                ConnectionStatusVisible = true;
                return false;
            }

            // Only ids are stored, e.g. checked a and unchecked b gives [a].
            timeline.SelectedGoogleCalendars = selectedCalendarList.Select(l => l.Id).ToArray();

            // New timelines go to AddedTimelines and edited ones to ChangedTimelines, so the
            // wizard state records which kind of save this was.
            if (State.EditedTimeline == null)
            {
                State.AddedTimelines.Add(timeline);
            }
            else
            {
                State.ChangedTimelines.Add(timeline);
            }

            return true;
        }

        #endregion
    }
}
