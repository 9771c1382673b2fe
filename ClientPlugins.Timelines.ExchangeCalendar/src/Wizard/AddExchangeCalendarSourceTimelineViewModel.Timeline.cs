using System;

namespace ClientPlugins.Timelines.ExchangeCalendar.Wizard
{
    public partial class AddExchangeCalendarSourceTimelineViewModel
    {
        /// <summary>
        /// Fills a new or the edited timeline from the page and reads today's items with its
        /// credentials; on a failure the timeline is not added and the error is kept for the page.
        /// </summary>
        private bool CreateTimeline()
        {
            try
            {
                var timeline = (ExchangeCalendarTimeline)(State.EditedTimeline ?? _timelineFactory.CreateTimeline(ExchangeCalendarLoaderPluginConstants.TimelineTypeName, Title));
                timeline.Title = Title;
                timeline.RefreshInterval = TimeSpan.FromMinutes(int.Parse(UpdateInterval));
                timeline.Username = Username;
                timeline.EncryptedPassword = _passwordEncryptor.EncryptPassword(Password);
                timeline.Color = GetColor();
                ExchangeCalendarDayViewLoader.GetActivities(_timelineEntityFactory, _passwordEncryptor, timeline, DateTime.Today, DateTime.Today.AddDays(1));
                if (State.EditedTimeline == null)
                    State.AddedTimelines.Add(timeline);
                else
                    State.ChangedTimelines.Add(timeline);
                Error = null;
                return true;
            }
            catch (Exception ex)
            {
                Error = ex;
                return false;
            }
        }
    }
}
