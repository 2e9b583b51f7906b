using System;

namespace PbxTapi
{
    /// <summary>
    /// Entry in the per-call state table, keyed by the TAPI call id.
    /// </summary>
    public class CallId
    {
        public int id { get; set; }

        public string state { get; set; }
    }

    /// <summary>
    /// Carries the TAPI id of a call whose state became Idle or Disconnected.
    /// </summary>
    public class ClosedCall : EventArgs
    {
        public int id { get; set; }
    }
}
