/*
 * Holds one log entry. The constructor stamps Date with the local time of creation, and every
 * other field keeps its default until set.
 */
using System;


namespace TelsaTo.Log
{
    public class LogItem
    {
        public long LogSessionId { get; set; }
        public ErrorLevel ErrorLevel { set; get; }
        public DateTime Date { get; set; }
        public string Message { get; set; }
        public string Description { get; set; }
        public bool SendEmail { get; set; }
    

        public LogItem()
        {
            Date = DateTime.Now;
        }

    }
}
