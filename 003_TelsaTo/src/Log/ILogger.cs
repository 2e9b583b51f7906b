/*
 * Logger contract: add and remove log items, expose the full list, and raise an event when a new
 * log is created.
 */
using System;
using System.Collections.Generic;

namespace TelsaTo.Log
{
    internal interface ILogger
    {
        void Add(LogItem log);
        void Remove(LogItem log);

        List<LogItem> Logs { get; set; }

        event EventHandler NewLogCreated;


    }
}
