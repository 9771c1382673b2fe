/*
 * A wizard page that creates a new Outlook calendar timeline or edits an existing one. On load it
 * lists the available Outlook calendars as selectable items. It preselects the only calendar, or
 * in edit mode the calendars the timeline already stores, and it copies that timeline's title,
 * interval and category setting into the page. When the wizard asks to move on, the page fixes an
 * unparsable interval and then saves the timeline with its chosen calendars. It imports one day of
 * entries and records the timeline in the shared wizard state as added or changed. If saving
 * fails, the page stays open and shows the connection status.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using ClientPlugins.Timelines.OutlookCalendar.Core;
using ClientPlugins.Timelines.OutlookCalendar.Wizard;
using Finkit.ManicTime.Client.Views;
using Finkit.ManicTime.Common;
using Finkit.ManicTime.Common.Core;
using Finkit.ManicTime.Plugins;
using Finkit.ManicTime.Shared;
using Finkit.ManicTime.Plugins.Activities;
using Finkit.ManicTime.Plugins.Groups;
using Finkit.ManicTime.Shared.Helpers;
using Finkit.ManicTime.Shared.Views;

namespace ClientPlugins.Timelines.OutlookCalendar.Wizard
{
	public class AddOutlookCalendarSourceTimelineViewModel : WizardModel<TimelineEditorWizardState>
	{
		private readonly ITimelineFactory timelineFactory;
		private readonly ITimelineEntityFactory timelineEntityFactory;

		/// <summary>
		/// Holds the refresh interval in minutes as the text the user typed; it is parsed only when
		/// the timeline is saved.
		/// </summary>
		private string updateInterval;

		public string UpdateInterval
		{
			get
			{
				return updateInterval;
			}
			set
			{
				if (updateInterval == value) return;
				updateInterval = value;
				OnPropertyChanged("UpdateInterval");
			}
		}

		private string title;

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
				OnPropertyChanged("Title");
			}
		}

		private List<OutlookCalendarModelItem> outlookCalendars;

		public List<OutlookCalendarModelItem> OutlookCalendars
		{
			get
			{
				return outlookCalendars;
			}
			set
			{
				if (outlookCalendars == value) return;
				outlookCalendars = value;
				OnPropertyChanged("OutlookCalendars");
			}
		}

		private bool connectionStatusVisible;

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
				OnPropertyChanged("ConnectionStatusVisible");
			}
		}

		private Exception error;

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
				OnPropertyChanged("Error");
			}
		}

		/// <summary>
		/// MultipleCalendars is derived, so the OutlookCalendars setter does not notify it. It is
		/// false before the list is loaded and while one or no calendar is listed.
		/// </summary>
		public bool MultipleCalendars
		{
			get
			{
				return OutlookCalendars != null && OutlookCalendars.Count > 1;
			}
		}

		private bool useCategories;

		public bool UseCategories
		{
			get
			{
				return useCategories;
			}
			set
			{
				if (useCategories == value) return;
				useCategories = value;
				OnPropertyChanged("UseCategories");
			}
		}

		public AddOutlookCalendarSourceTimelineViewModel(ITimelineFactory timelineFactory, ITimelineEntityFactory timelineEntityFactory)
		{
			this.timelineFactory = timelineFactory;
			this.timelineEntityFactory = timelineEntityFactory;
			PageTitle = Resources.DefaultTimeline_Title;
			this.Title = Resources.DefaultTimeline_Title;
			UpdateInterval = Constants.DefaultTimelineUpdateInterval.ToString();
			HelpTopic = WebTopics.HelpAddOutlookTimeline;
			UseCategories = true;
		}

		public override void OnViewLoaded(bool isReloaded)
		{
			base.OnViewLoaded(isReloaded);
			// The list is rebuilt on every load, reloads included, so earlier selections are
			// discarded and then set again below.
			OutlookCalendars = OutlookCalendarHelper.GetOutlookCalendars().Select(x => new OutlookCalendarModelItem { Folder = x }).ToList();
			//if only one calendar is available, select it
			if (OutlookCalendars.Count() == 1)
			{
				OutlookCalendars.ElementAt(0).IsSelected = true;
			}
			if (State.EditedTimeline != null)
			{
				// Edit mode selects every listed calendar whose OutlookCalendarId the timeline already
				// stores; stored calendars no longer listed are dropped on save.
				EnumerableHelper.Each(OutlookCalendars.Where(IsEditedCalendar), x => x.IsSelected = true);
				this.Title = string.IsNullOrEmpty(State.EditedTimeline.Title) ? Resources.DefaultTimeline_Title : State.EditedTimeline.Title;
				// TotalMinutes is a double, so a 90-second interval gives 1.5 as text. That text
				// fails int.TryParse on the next step and is reset to the default.
				this.UpdateInterval = State.EditedTimeline.RefreshInterval.TotalMinutes.ToString();
				// The cast throws InvalidCastException if the edited timeline is not an
				// OutlookCalendarTimeline.
				UseCategories = ((OutlookCalendarTimeline)State.EditedTimeline).UseCategories;
			}
			// This is raised by hand because OutlookCalendars has just been replaced.
			OnPropertyChanged("MultipleCalendars");
		}

		public override Task<bool> CanMoveToNextPage()
		{
			// A pool thread hands CanMoveToNextPageInternal to
			// ThreadsDispatcher.UIOperation.Invoke, and the task returns that result.
			return Task.Run(() => ThreadsDispatcher.UIOperation.Invoke(CanMoveToNextPageInternal));
		}

		/// <summary>
		/// The color is taken from the stored calendar with the same id, so re-saving an edited
		/// timeline keeps its colors. New calendars get DefaultCalendarColor.
		/// </summary>
		private int GetCalendarColor(string outlookId)
		{
			if (State.EditedTimeline != null)
			{
				// SingleOrDefault throws if the timeline stores the same OutlookCalendarId twice.
				var outlookCalendar = OutlookCalendarHelper.GetTimelineCalendars((OutlookCalendarTimeline)State.EditedTimeline).SingleOrDefault(x => x.OutlookCalendarId == outlookId);
				if (outlookCalendar != null)
				{
					return outlookCalendar.Color;
				}
			}
			return OutlookCalendarHelper.DefaultCalendarColor;
		}

		private bool CanMoveToNextPageInternal()
		{
			int interval;
			// Empty or non-numeric text such as "abc" is replaced by the default, so int.Parse in
			// SaveTimeline does not throw on it.
			if (string.IsNullOrEmpty(UpdateInterval) || !int.TryParse(UpdateInterval, out interval))
				UpdateInterval = Constants.DefaultTimelineUpdateInterval.ToString();
			if (SaveTimeline())
				return true;
			// This is reached both when no calendar is selected and when saving threw.
			ConnectionStatusVisible = true;
			return false;
		}

		private bool SaveTimeline()
		{
			try
			{
				OutlookCalendarTimeline outlookCalendarTimeline;
				// Fresh OutlookCalendar objects are built from the selected items. With none
				// selected, it returns false before any timeline is touched.
				var calendars = OutlookCalendars.Where(x => x.IsSelected).Select(GetOutlookCalendar).ToList();
				if (!calendars.Any())
				{
					return false;
				}
				if (State.EditedTimeline == null)
				{
					outlookCalendarTimeline = (OutlookCalendarTimeline)timelineFactory.CreateTimeline(OutlookCalendarTimeline.TypeName, OutlookCalendarTimeline.TypeName);
					outlookCalendarTimeline.TimelineTypeName = OutlookCalendarTimeline.TypeName;
				}
				else
				{
					// Edit mode changes the existing timeline object in place, so properties set
					// before a later exception stay changed.
					outlookCalendarTimeline = (OutlookCalendarTimeline)State.EditedTimeline;
				}
				outlookCalendarTimeline.Title = string.IsNullOrEmpty(this.Title) ? Resources.DefaultTimeline_Title : this.Title;
				outlookCalendarTimeline.RefreshInterval = TimeSpan.FromMinutes(string.IsNullOrEmpty(UpdateInterval) ? Constants.DefaultTimelineUpdateInterval : int.Parse(UpdateInterval));
				OutlookCalendarHelper.SetTimelineCalendars(outlookCalendarTimeline, calendars);
				outlookCalendarTimeline.UseCategories = UseCategories;
				// An error from a previous update is cleared, since the timeline now has new
				// settings.
				outlookCalendarTimeline.LastUpdateError = "";
				// Imports entries into new groups and activities created for this timeline, over the
				// day from the current time.
				OutlookCalendarHelper.GetEvents(calendars, UseCategories, () => timelineEntityFactory.Create<Group>(outlookCalendarTimeline), () => timelineEntityFactory.Create<Activity>(outlookCalendarTimeline), Clock.Now().DateTime, Clock.Now().AddDays(1).DateTime);
				// The timeline is added to State only after the import succeeds; a failure leaves
				// both lists untouched.
				if (State.EditedTimeline == null)
					State.AddedTimelines.Add(outlookCalendarTimeline);
				else
					State.ChangedTimelines.Add(outlookCalendarTimeline);
				return true;
			}
			catch (Exception ex)
			{
				// The exception is passed to HandleException, and the method then returns false.
				HandleException(ex);
			}
			return false;
		}

		public override WizardModel<TimelineEditorWizardState> GetNextPage()
		{
			// This is the final page, so there is no next page.
			return null;
		}

		public override bool IsLastPage
		{
			get { return true; }
		}

		private bool IsEditedCalendar(OutlookCalendarModelItem item)
		{
			// The stored calendars are read again for each listed item, and items are matched by
			// OutlookCalendarId alone.
			return OutlookCalendarHelper.GetTimelineCalendars((OutlookCalendarTimeline)State.EditedTimeline).Any(x => x.OutlookCalendarId == item.Folder.OutlookCalendarId);
		}

		private OutlookCalendar GetOutlookCalendar(OutlookCalendarModelItem item)
		{
			var newOutlookCalendar = new OutlookCalendar();
			newOutlookCalendar.Name = item.Folder.Name;
			newOutlookCalendar.OutlookCalendarId = item.Folder.OutlookCalendarId;
			newOutlookCalendar.Color = GetCalendarColor(item.Folder.OutlookCalendarId);
			return newOutlookCalendar;
		}
	}
}
