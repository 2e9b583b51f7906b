/*
 * Holds one entry for a call's state history: both parties, origin, reasons and state. TimeStamp
 * is set to local time when the entry is built, unless it is assigned afterwards.
 */
using System;



namespace PbxConnector.Connector
{
    public class CallStateOrder
    {
        public string CallerId { get; set; }
        public string CallerName { get; set; }
        public string CalleeId { get; set; }
        public string CalleeName { get; set; }
        public CallOrigins CallOrigins { get; set; }
        public CallReasons CallReasons { get; set; }
        public CallState CallState { get; set; }
        public DateTime TimeStamp { get; set; }


        public CallStateOrder()
        {
            TimeStamp = DateTime.Now;
        }

        
    }

  

    

    
    
}
