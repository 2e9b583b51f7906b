/*
 * Defines three bit-flag enumerations for where a call came from, why it arrived and what state it
 * is in. Every named value is zero or a single bit, so values can be combined with bitwise OR and
 * tested with HasFlag.
 */
using System;

namespace PbxConnector.Connector
{
    /// <summary>
    /// None is zero, so HasFlag(None) returns true for any value; test for an empty set by
    /// comparing with None instead.
    /// </summary>
    [Flags]
    public enum CallOrigins : int
    {
        None = 0,
        Outbound = 1,
        Internal = 2,
        External = 4,
        Unknown = 16,
        Unavailable = 32,
        Conference = 64,
        Inbound = 128,
        IVR = 256
    }

    [Flags]
    public enum CallReasons : int
    {
        None = 0,
        Direct = 1,
        BusyForward = 2,
        NoAnswerForward = 4,
        UnconditionalForward = 8,
        Pickup = 16,
        Unpark = 32,
        Redirect = 64,
        CallCompletion = 128,
        Transfer = 256,
        Reminder = 512,
        Unknown = 1024,
        Unavailable = 2048,
        Intrude = 4096,
        Parked = 8192,
        CampedOn = 16384,
        RouteRequest = 32768,
        NumberIdentified = 65536
    }

    /// <summary>
    /// PhoneCall's setter switches on exact values, so a combined state such as Connected | OnHold
    /// matches none of its cases and stamps no time.
    /// </summary>
    [Flags]
    public enum CallState : int
    {
        None = 0,
        Idle = 1,
        Offering = 2,
        Accepted = 4,
        Dialtone = 8,
        Dialing = 16,
        Ringback = 32,
        Busy = 64,
        SpecialInfo = 128,
        Connected = 256,
        Proceeding = 512,
        OnHold = 1024,
        Conferenced = 2048,
        OnHoldPendingConference = 4096,
        OnHoldPendingTransfer = 8192,
        Disconnected = 16384,
        Unknown = 32768,
        RemoteHold = 65536,
        ReOrigin = 131072,
        CallInit = 262144,
        ConferenceEstablished = 524288,
        NumberIdentified = 1048576,
        ConferenceHeld = 2097152,
        ConferenceDropped = 4194304,
        StopTone = 8388608,
        Missed = 16777216
    }


}
