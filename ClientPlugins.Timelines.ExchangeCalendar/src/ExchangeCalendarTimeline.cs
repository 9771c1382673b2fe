/*
 * Exchange calendar timeline whose settings live in the base Properties dictionary under string
 * keys. Each getter reads through GetPropertyValueOrDefault, and each setter writes its key
 * directly.
 */
using System;
using Finkit.ManicTime.Plugins.Timelines;

namespace ClientPlugins.Timelines.ExchangeCalendar
{
    public class ExchangeCalendarTimeline : Timeline
    {
        public int Color
        {
            get => base.GetPropertyValueOrDefault<int>("Color");
            set => Properties["Color"] = value;
        }

        public string Username
        {
            get => base.GetPropertyValueOrDefault<string>("Username");
            set => Properties["Username"] = value;
        }

        /// <summary>
        /// Stored under the key "Password", not "EncryptedPassword", so code that reads Properties
        /// directly must use that key. The wizard decrypts this value with IPasswordEncryptor
        /// before showing it.
        /// </summary>
        public string EncryptedPassword
        {
            get => base.GetPropertyValueOrDefault<string>("Password");
            set => Properties["Password"] = value;
        }

        public string ExchangeCalendarId
        {
            get => base.GetPropertyValueOrDefault<string>("ExchangeCalendarId");
            set => Properties["ExchangeCalendarId"] = value;
        }

        /// <summary>
        /// Adds no behaviour of its own; the plugin's timeline factory passes the type key as both
        /// typeName and genericTypeName.
        /// </summary>
        public ExchangeCalendarTimeline(Finkit.ManicTime.Plugins.Timelines.TimelineType timelineType, string typeName, string genericTypeName, Func<Timeline, string> getDefaultDisplayName) : base(timelineType, typeName, genericTypeName, getDefaultDisplayName)
        {
        }
    }
}
