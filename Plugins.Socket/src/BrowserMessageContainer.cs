/*
 * Wraps a browser report with its local arrival time, so IsValid lets readers drop reports that
 * are sixty minutes old or older.
 */
using System;

namespace Plugins.Socket
{
    public class BrowserMessageContainer
    {
        private DateTime _timestamp;
        private BrowserMessage _browserMessage;

        public BrowserMessage BrowserMessage
        {
            get { return _browserMessage; }
            set { _browserMessage = value; }
        }
        public bool IsValid
        {
            // A report received at 10:00 stays valid until just before 11:00 and is invalid from
            // 11:00 on.
            get { return DateTime.Now - _timestamp < TimeSpan.FromMinutes(60); }
        }

        public BrowserMessageContainer(BrowserMessage browserMessage)
        {
            BrowserMessage = browserMessage;
            _timestamp = DateTime.Now;
        }
    }
}
