/*
 * Keeps log items in an in-memory list and raises NewLogCreated after each Add. Remove raises no
 * event.
 */
using System;
using System.Collections.Generic;

namespace TelsaTo.Log
{
    public class Logger : ILogger
    {
        public event EventHandler NewLogCreated;
        protected virtual void OnNewLogCreated(EventArgs e)
        {
            NewLogCreated?.Invoke(this, e);
        }

        public void Add(LogItem log)
        {
            Logs.Add(log);
            // The event fires after the item is already in Logs, so handlers can read it there.
            // The event args carry no item.
            OnNewLogCreated(new EventArgs());
        }

        public void Remove(LogItem log)
        {
            Logs.Remove(log);
        }

        public List<LogItem> Logs { get; set; }

        public Logger()
        {
            Logs = new List<LogItem>();
        }
    }
}
