/*
 * Contract a PBX link implements: Connect takes an extension and an outside-line access code and
 * returns a bool, PhoneCalls lists tracked calls, and changes are published through
 * NotifyOnCallChange with CallStatus arguments.
 */
using System;
using System.Collections.Generic;


namespace PbxConnector.Connector
{
    public interface IPbxConnector
    {
      
        bool Connect(string extention,string accessCodeForOutSideCalls);
        IList<string> Extentions();
        IList<PhoneCall> PhoneCalls { get; set; }
        event EventHandler<CallStatus> NotifyOnCallChange;
        void NotifyCallHasChange();
        string AccessCodeForOutSideCalls { get; set; }

        void MakeCall(string number);
        
      
 
         }
}
