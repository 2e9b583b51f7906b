/*
 * Event arguments for a call change notification, carrying the state, parties and direction, plus
 * a reference to the live PhoneCall they describe.
 */
using System;

namespace PbxConnector.Connector
{
    public class CallStatus : EventArgs
    {
        public CallState CallState { get; set; }
        public string CallerId { get; set; }
        public string CallerName { get; set; }
        public string CalledId { get; set; }
        public string CalledName { get; set; }
        public CallDirection CallDirection { get; set; }
        public PhoneCall PhoneCall { get; set; }
        

        

        





    }
}
