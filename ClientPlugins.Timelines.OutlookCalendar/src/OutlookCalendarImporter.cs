/*
 * Reads appointments from Outlook over late-bound COM, turns them into ManicTime activities and
 * groups, and lists the calendar folders a user can pick from. GetEvents attaches to a running
 * Outlook or starts one, and builds groups from Outlook categories. Then, for each requested
 * calendar, it filters that calendar's appointments to the from/to window and clips each one into
 * an activity. GetAllCalendarFolders walks the folder tree through AddCalendarFolders and records
 * calendar-type folders with their backslash-joined paths and entry ids. Every Outlook call goes
 * through reflection, and COM references are released with Marshal.ReleaseComObject as each one is
 * finished with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;


using Group = Finkit.ManicTime.Plugins.Groups.Group;
using Activity = Finkit.ManicTime.Plugins.Activities.Activity;



namespace ClientPlugins.Timelines.OutlookCalendar
{
    /// <summary>
    /// Imports outlook calendar events into ManicTime activities.
    /// </summary>    
    public static class OutlookCalendarImporter
    {
        /// <summary>
        /// Converts outlook appointment items into activities
        /// </summary>        
        public static Activity[] GetEvents(List<OutlookCalendar> outlookCalendars, bool useCategories, Func<Group> getNewGroup, Func<Activity> getNewActivity, DateTime from, DateTime to)
        {
            var result = new List<Activity>();
            // Holds the category groups added below; when useCategories is set, appointments look
            // up their group in it.
            var outlookGroups = new OutlookGroups();

            // Declared outside the try so the finally block can release whichever application
            // object was obtained, even if a later call throws.
            object outlookAppObject = null;
            try
            {
                // Prefers an Outlook that is already running; a COMException from GetActiveObject,
                // including one from the retry below, falls through to creating a new instance.
                try
                {
                    try
                    {
                        //Trying to connect to already running instance of Microsoft Outlook
                        outlookAppObject = Marshal.GetActiveObject("Outlook.Application");
                    }
                    catch (FileNotFoundException ex)
                    {
                        //Workaround to handle Reutters Eikon messing up HKEY_CLASSES_ROOT\Outlook.Application registry key
                        if (ex.Message.Contains("ReutersDB.EikonActivator"))
                        {
                            System.Diagnostics.Debug.WriteLine(ex);
                            // This is a single retry: a FileNotFoundException thrown here
                            // propagates out of GetEvents, while a COMException goes to the outer
                            // catch.
                            outlookAppObject = Marshal.GetActiveObject("Outlook.Application");
                        }
                        else
                        {
                            // Any other FileNotFoundException is not a COMException, so it leaves
                            // GetEvents without the create-instance fallback.
                            throw;
                        }
                    }
                }
                catch (COMException ex)
                {
                    System.Diagnostics.Debug.WriteLine(ex);
                    outlookAppObject = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
                }

                // Session is used for GetFolderFromID, while the MAPI namespace below serves
                // categories and the default folder.
                object outlookSessionObject = outlookAppObject.GetType().InvokeMember("Session", System.Reflection.BindingFlags.GetProperty, null, outlookAppObject, null);
                object outlookNamespace = InvokeMember(outlookAppObject, "GetNamespace", System.Reflection.BindingFlags.InvokeMethod, "MAPI");

                // Category groups are optional: a COMException while reading categories is
                // swallowed and the import carries on without them.
                try
                {
                    var outlookCategories = (System.Collections.IEnumerable)InvokeMember(outlookNamespace, "Categories", System.Reflection.BindingFlags.GetProperty);
                    foreach (object outlookCategory in outlookCategories)
                    {
                        Group group = getNewGroup();
                        group.Title = InvokeMember(outlookCategory, "Name", System.Reflection.BindingFlags.GetProperty).ToString();
                        group.SetDisplayKey(group.Title);
                        // The category's Color value is passed through OutlookGroups.ToRgbColor
                        // before being set on the group.
                        group.SetColor(OutlookGroups.ToRgbColor((int)InvokeMember(outlookCategory, "Color", System.Reflection.BindingFlags.GetProperty)));
                        group.SetNativeData0(group.Title);
                        outlookGroups.Add(group);
                    }
                    Marshal.ReleaseComObject(outlookCategories);
                }
                catch (COMException)
                {
                }

                // Outlook-side filter built with the current culture's short date and time format
                // ("g"). It keeps items that overlap the window: with from 09:00 and to 17:00, a
                // 08:00–10:00 meeting passes because it starts before 17:00 and ends after 09:00.
                string filter = "[Start] < '" + to.ToString("g") + "' And [End] > '" + from.ToString("g") + "'";

                foreach (OutlookCalendar outlookCalendar in outlookCalendars)
                {
                    object calendarFolder;
                    // A calendar without an id means the default calendar folder of the MAPI
                    // namespace; otherwise the folder is looked up by its entry id.
                    if (outlookCalendar.OutlookCalendarId == null)
                    {
                        calendarFolder = InvokeMember(outlookNamespace, "GetDefaultFolder", System.Reflection.BindingFlags.InvokeMethod, 9);
                    }
                    else
                    {
                        calendarFolder = InvokeMember(outlookSessionObject, "GetFolderFromID", System.Reflection.BindingFlags.InvokeMethod, outlookCalendar.OutlookCalendarId);
                    }
                    object outlookAppointments = InvokeMember(calendarFolder, "Items", System.Reflection.BindingFlags.InvokeMethod, null);

                    // Each calendar gets its own group carrying its configured name and color,
                    // handed to outlookGroups before its appointments are read.
                    Group calendarGroup = getNewGroup();
                    calendarGroup.SetColor(outlookCalendar.Color);
                    calendarGroup.Title = outlookCalendar.Name;
                    calendarGroup.SetDisplayKey(calendarGroup.Title);
                    calendarGroup.SetNativeData0(outlookCalendar.OutlookCalendarId);
                    outlookGroups.SetCalendarGroup(calendarGroup);

                    // Sorting by Start and turning on IncludeRecurrences are done before Restrict,
                    // so the filtered collection is built from the sorted items with recurring
                    // occurrences included.
                    InvokeMember(outlookAppointments, "Sort", System.Reflection.BindingFlags.InvokeMethod, "[Start]", false);
                    InvokeMember(outlookAppointments, "IncludeRecurrences", System.Reflection.BindingFlags.SetProperty, true);
                    object restrictedAppointments = InvokeMember(outlookAppointments, "Restrict", System.Reflection.BindingFlags.InvokeMethod, filter);
                    object appointment = InvokeMember(restrictedAppointments, "GetFirst", System.Reflection.BindingFlags.InvokeMethod, null);
                    // Title-based groups are per calendar: this map is rebuilt for every calendar
                    // and keyed by the lower-cased title.
                    var groupsByName = new Dictionary<string, Group>();

                    // GetFirst and GetNext return null once the restricted collection is
                    // exhausted.
                    while (appointment != null)
                    {
                        DateTime startDate = (DateTime)InvokeMember(appointment, "Start", System.Reflection.BindingFlags.GetProperty, null);
                        DateTime endDate = (DateTime)InvokeMember(appointment, "End", System.Reflection.BindingFlags.GetProperty, null);
                        bool isAllDay = (bool)InvokeMember(appointment, "AllDayEvent", System.Reflection.BindingFlags.GetProperty, null);

                        // Rechecks the window in code. A timed item must overlap [from, to] and
                        // have positive length, so zero-length items are dropped. An all-day item
                        // is kept when its start date is on or before from's date.
                        if ((!isAllDay && startDate <= to && endDate >= from && startDate < endDate)
                            || (isAllDay && startDate.Date <= from.Date))
                        {
                            string title = InvokeMember(appointment, "Subject", System.Reflection.BindingFlags.GetProperty, null).ToString();
                            string location = InvokeMember(appointment, "Location", System.Reflection.BindingFlags.GetProperty, null).ToString();
                            string entryId = InvokeMember(appointment, "EntryID", System.Reflection.BindingFlags.GetProperty, null).ToString();
                            string description = InvokeMember(appointment, "Body", System.Reflection.BindingFlags.GetProperty, null).ToString();
                            Activity activity = getNewActivity();
                            activity.SetNativeData0(entryId);
                            // A location is appended after a comma only when it has non-whitespace
                            // text, for example "Review, Room 2".
                            activity.Title = title + (string.IsNullOrWhiteSpace(location) ? "" : ", " + location);

                            string categoriesText = InvokeMember(appointment, "Categories", System.Reflection.BindingFlags.GetProperty, null).ToString();
                            // With categories on, the appointment's whole Categories string picks
                            // the group; otherwise groups come from the title.
                            if (useCategories)
                            {
                                activity.Group = outlookGroups.FindOrCreateByNativeId(categoriesText);
                            }
                            else
                            {
                                string groupName = title;
                                // Case-insensitive match: "Standup" and "standup" share one group,
                                // which keeps the casing and color of the first title seen.
                                if (!groupsByName.ContainsKey(groupName.ToLowerInvariant()))
                                {
                                    var newGroup = getNewGroup();
                                    newGroup.Title = groupName;
                                    newGroup.SetDisplayKey(newGroup.Title);
                                    newGroup.SetColor(OutlookGroups.CalculateColor(groupName));
                                    newGroup.SetNativeData0(groupName);
                                    groupsByName[groupName.ToLowerInvariant()] = newGroup;
                                }
                                activity.Group = groupsByName[groupName.ToLowerInvariant()];
                            }
                            activity.SetDescription(description);
                            // All-day items span the whole requested window rather than their own
                            // dates.
                            if (isAllDay)
                            {
                                activity.StartTime = from;
                                activity.EndTime = to;
                                activity.SetIsIncomplete(false);
                            }
                            else
                            {
                                // Timed items are clipped to the window: with from 09:00, to 17:00
                                // and a 08:00–10:00 meeting, the activity runs 09:00–10:00.
                                activity.StartTime = from > startDate ? from : startDate;
                                activity.EndTime = to < endDate ? to : endDate;
                            }
                            result.Add(activity);
                        }

                        // Each appointment is released before moving on, so COM references don't
                        // accumulate over long result sets.
                        Marshal.ReleaseComObject(appointment);
                        appointment = InvokeMember(restrictedAppointments, "GetNext", System.Reflection.BindingFlags.InvokeMethod, null);
                    }
                    Marshal.ReleaseComObject(restrictedAppointments);
                    Marshal.ReleaseComObject(outlookAppointments);
                    Marshal.ReleaseComObject(calendarFolder);
                }
                Marshal.ReleaseComObject(outlookNamespace);
                Marshal.ReleaseComObject(outlookSessionObject);

                // Only activities are returned; groups reach the caller through each activity's
                // Group property.
                return result.ToArray();
            }
            finally
            {
                if (outlookAppObject != null)
                    Marshal.ReleaseComObject(outlookAppObject);
            }
        }

        /// <summary>
        /// Unlike GetEvents, this always goes through Activator.CreateInstance instead of first
        /// looking for a running Outlook. The search starts at the session's top-level folders,
        /// with an empty path at depth 0.
        /// </summary>
        public static List<OutlookCalendarFolder> GetAllCalendarFolders()
        {
            var result = new List<OutlookCalendarFolder>();

            object outlookAppObject = null;
            try
            {
                outlookAppObject = Activator.CreateInstance(Type.GetTypeFromProgID("Outlook.Application"));
                object outlookSessionObject = outlookAppObject.GetType().InvokeMember("Session", System.Reflection.BindingFlags.GetProperty, null, outlookAppObject, null);
                object foldersObject = outlookSessionObject.GetType().InvokeMember("Folders", System.Reflection.BindingFlags.GetProperty, null, outlookSessionObject, null);
                AddCalendarFolders(result, "", foldersObject, 0);
                Marshal.ReleaseComObject(outlookSessionObject);
                Marshal.ReleaseComObject(foldersObject);
            }
            finally
            {
                if (outlookAppObject != null)
                    Marshal.ReleaseComObject(outlookAppObject);
            }
            return result;
        }

        /// <summary>
        /// Recursively collects folders whose DefaultItemType is 1, naming each by its
        /// backslash-joined path from the top level.
        /// </summary>
        private static void AddCalendarFolders(List<OutlookCalendarFolder> foldersList, string parentPath, object foldersObject, int depth)
        {
            object folder = InvokeMember(foldersObject, "GetFirst", System.Reflection.BindingFlags.InvokeMethod, null);
            while (folder != null)
            {
                try
                {
                    int defaultItemType = Convert.ToInt32(folder.GetType().InvokeMember("DefaultItemType", System.Reflection.BindingFlags.GetProperty, null, folder, null));
                    string name = folder.GetType().InvokeMember("Name", System.Reflection.BindingFlags.GetProperty, null, folder, null).ToString();

                    if (defaultItemType == 1)
                    {
                        foldersList.Add(new OutlookCalendarFolder
                        {
                            Name = string.IsNullOrWhiteSpace(parentPath) ? name : parentPath + "\\" + name,
                            OutlookCalendarId = folder.GetType().InvokeMember("EntryID", System.Reflection.BindingFlags.GetProperty, null, folder, null).ToString()
                        });
                    }
                    object subfolders = folder.GetType().InvokeMember("Folders", System.Reflection.BindingFlags.GetProperty, null, folder, null);
                    // Descends into every folder at depths 0 and 1, but deeper only below folders
                    // with DefaultItemType 1. For example, Mailbox (depth 0) and Calendar (depth
                    // 1) are both searched, so Mailbox\Calendar\Team is found, while the children
                    // of a non-calendar folder at depth 2 are not read.
                    if (defaultItemType == 1 || depth <= 1)
                        AddCalendarFolders(foldersList, string.IsNullOrWhiteSpace(parentPath) ? name : parentPath + "\\" + name, subfolders, depth + 1);
                    Marshal.ReleaseComObject(subfolders);
                }
                catch (Exception ex)
                {
                    // A folder that fails to read is logged and skipped; the finally block still
                    // releases it and moves on to the next sibling.
                    System.Diagnostics.Debug.WriteLine(ex);
                }
                finally
                {
                    Marshal.ReleaseComObject(folder);
                    folder = InvokeMember(foldersObject, "GetNext", System.Reflection.BindingFlags.InvokeMethod, null);
                }
            }
        }

        /// <summary>
        /// Late-bound call on the object's runtime type. Callers that pass a lone null get a null
        /// args array, which means no arguments.
        /// </summary>
        private static object InvokeMember(object target, string name, System.Reflection.BindingFlags flags, params object[] args)
        {
            return target.GetType().InvokeMember(name, flags, null, target, args);
        }
    }
}
