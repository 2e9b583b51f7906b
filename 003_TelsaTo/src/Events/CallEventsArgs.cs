/*
 * Event arguments for one call: its direction, a Guid that identifies it, and the caller and
 * called text.
 */
using System;
using Connector = PbxConnector.Connector;

namespace TelsaTo.Events
{
  public class CallEventsArgs : EventArgs
  {
    
    public Connector.CallDirection CallDirection { get; set; }

    public Guid Guid { get; set; }

    public string Caller { get; set; }

    public string Called { get; set; }
  }
}
