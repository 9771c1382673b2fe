/*
 * Reads a user's calendars and events from the Google Calendar API with read-only OAuth access and
 * converts them into the plugin's own calendar types. Each public operation first gets a
 * UserCredential from GetCredentialsAsync, whose tokens are cached per timeline key in a
 * FileDataStore, then builds a new CalendarService from it. GetCalendarEvents loads the calendar
 * color palette on first use, filters the calendar list by id and fetches events per calendar,
 * while GetCalendarList returns every calendar with a WPF color.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Google.Apis.Auth.OAuth2;
using Google.Apis.Calendar.v3;
using Google.Apis.Calendar.v3.Data;
using Google.Apis.Services;
using Google.Apis.Util.Store;
using ClientPlugins.Timelines.GoogleCalendar.Wizard;
using System.Drawing;
using System.Linq;
using System.Windows.Media;

namespace ClientPlugins.Timelines.GoogleCalendar
{
    public class GoogleCalendarService
    {
        /// <summary>
        /// Token cache used by every credential request; passing true makes keyPath a full folder
        /// path rather than one under the user's application data.
        /// </summary>
        private readonly FileDataStore store;
        private readonly string ClientSecret;
        private readonly string ClientID;
        /// <summary>
        /// Palette keyed by color id; it stays null until GetColors fills it, and GetCalendarEvents
        /// uses that null to decide whether to fetch.
        /// </summary>
        private IDictionary<string, Google.Apis.Calendar.v3.Data.ColorDefinition> _calendarColors;
        public IDictionary<string, Google.Apis.Calendar.v3.Data.ColorDefinition> CalendarColors
        {
            get => _calendarColors;
            set => _calendarColors = value;
        }

        public GoogleCalendarService(string keyPath)
        {
            this.ClientSecret = "YOUR_CLIENT_SECRET";
            this.ClientID = "YOUR_CLIENT_ID";
            this.store = new FileDataStore(keyPath, true);
        }


        public async Task GetColors(string timelineKey)
        {

            // Any failure from authorization or the request propagates and leaves CalendarColors
            // unchanged.
            var credential = await GetCredentialsAsync(timelineKey, CancellationToken.None);

            var service = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "ManicTime plugin"
            });

            var colorsRequest = service.Colors.Get();
            var colors = await colorsRequest.ExecuteAsync();

            CalendarColors = colors.Calendar;
        }

        /// <summary>
        /// Uses timelineKey as the broker's user id, so each timeline keeps its own stored token;
        /// without a cached token the broker may start an interactive browser sign-in. Only
        /// ArgumentException is wrapped in GoogleCalendarExpection, and other failures pass
        /// through.
        /// </summary>
        public async Task<UserCredential> GetCredentialsAsync(string timelineKey, CancellationToken cancellationToken)
        {
            try
            {

                var secrets = new ClientSecrets
                {
                    ClientId = this.ClientID,
                    ClientSecret = this.ClientSecret
                };


                return await GoogleWebAuthorizationBroker.AuthorizeAsync(
                                 secrets,
                                 new[] { CalendarService.Scope.CalendarReadonly },
                                 timelineKey,
                                 cancellationToken,
                                 this.store).ConfigureAwait(false);
            }
            catch (ArgumentException)
            {
                throw new GoogleCalendarExpection(
                    "Inner exception merely hides the actual exception and is only thrown in .apiKeysOnly builds"
                );
            }
        }

        public async Task<CalendarGroup[]> GetCalendarEvents(string timelineKey, DateTime from, DateTime to, string[] calendarIds)
        {
            // The palette is fetched once per instance and then reused for later calls, whatever
            // timeline key they pass.
            if (CalendarColors == null)
            {
                await GetColors(timelineKey);
            }

            var credential = await GetCredentialsAsync(timelineKey, CancellationToken.None);

            var service = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "ManicTime plugin"
            });

            var calendarList = await service.CalendarList.List().ExecuteAsync();

            // A null calendarIds keeps every calendar, while an empty array keeps none.
            var calendars = calendarList.Items
                                        .Where(c => calendarIds == null || calendarIds.Contains(c.Id))
                                        .ToList();

            var calendarGroups = new List<CalendarGroup>();

            foreach (var calendar in calendars)
            {
                var eventsForCalendar = await GetCalendarEvents(service, calendar.Id, from, to);

                // Background is an HTML hex string packed into an ARGB int, and the indexer needs
                // each calendar's ColorId to be a key of the palette.
                var calendarGroup = new CalendarGroup()
                {
                    Id = calendar.Id,
                    Title = calendar.Summary,
                    Color = ColorTranslator.FromHtml(this.CalendarColors[calendar.ColorId].Background).ToArgb(),
                    CalendarEvents = eventsForCalendar.Items.Select(x => CalendarEvent.FromGoogleEvent(x)).ToArray()
                };

                calendarGroups.Add(calendarGroup);
            }

            return calendarGroups.ToArray();
        }

        /// <summary>
        /// TimeMin and TimeMax bound the window, and SingleEvents expands recurring series into
        /// separate occurrences instead of one master event.
        /// </summary>
        public async Task<Events> GetCalendarEvents(CalendarService service, string calendarId, DateTime from, DateTime to)
        {
            var eventsRequest = service.Events.List(calendarId);
            eventsRequest.TimeMin = from;
            eventsRequest.TimeMax = to;
            eventsRequest.SingleEvents = true;

            return await eventsRequest.ExecuteAsync();
        }

        public async Task<GoogleCalendarListItem[]> GetCalendarList(string timelineKey)
        {
            var credential = await GetCredentialsAsync(timelineKey, CancellationToken.None);

            var service = new CalendarService(new Google.Apis.Services.BaseClientService.Initializer()
            {
                HttpClientInitializer = credential,
                ApplicationName = "ManicTime plugin"
            });

            var calendarList = await service.CalendarList.List().ExecuteAsync();

            // Colors here come from each calendar's own BackgroundColor rather than the shared
            // palette, and every item starts unselected.
            return calendarList.Items
                                        .Select(c => new GoogleCalendarListItem()
                                        {
                                            Id = c.Id,
                                            Color = GetColor(ColorTranslator.FromHtml(c.BackgroundColor).ToArgb()),
                                            Selected = false,
                                            Name = c.Summary
                                        }).ToArray();
        }
        /// <summary>
        /// Splits a packed ARGB int through System.Drawing.Color; for example 0xFF336699 gives
        /// A=255, R=0x33, G=0x66, B=0x99.
        /// </summary>
        private  System.Windows.Media.Color GetColor(int argb)
        {
            System.Drawing.Color color = System.Drawing.Color.FromArgb(argb);
            return System.Windows.Media.Color.FromArgb(color.A, color.R, color.G, color.B);
        }
    }
}
