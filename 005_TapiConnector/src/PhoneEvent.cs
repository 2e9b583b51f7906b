/*
 * Holds one call-state change: an identifier, the new and prior TAPI call states, a tick count and
 * a source string.
 */
using System;
using JulMar.Atapi;

namespace TapiConnector
{
    public class PhoneEvent
    {
        public Guid Guid { get; set; }

        public CallState CallState { get; set; }

        public CallState PreviusCallState { get; set; }

        public Int64 Ticks { get; set; }

        public String Source { get; set; }
    }
}
