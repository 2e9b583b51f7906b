// Stand-in for the JulMar ATAPI library and the Windows telephony service behind it (a device; not served
// by NuGet). It holds only the members that PbxTapi and TapiConnector call. Its lines are named by the
// setting TAPI_LINES (an environment variable, names separated by commas). A test or try plays the far
// end: TapiLine.Offer rings an incoming call, TapiCall.Answer, Hold and HangUp move it on, and
// TapiAddress.MakeCall starts an outgoing call, and TapiCall.Transfer brings a call to the station by
// transfer. Every state change raises CallStateChanged with the old and the new state, and a transfer
// raises CallInfoChanged on the line and on the manager, on a worker thread, in the order the changes
// happened, as TAPI does.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace JulMar.Atapi
{
    [Flags]
    public enum CallState
    {
        None = 0, Idle = 1, Offering = 2, Accepted = 4, Dialtone = 8, Dialing = 16, Ringback = 32, Busy = 64,
        SpecialInfo = 128, Connected = 256, Proceeding = 512, OnHold = 1024, Conferenced = 2048,
        OnHoldPendingConference = 4096, OnHoldPendingTransfer = 8192, Disconnected = 16384, Unknown = 32768
    }

    [Flags]
    public enum CallOrigins
    {
        None = 0, Outbound = 1, Internal = 2, External = 4, Unknown = 16, Unavailable = 32, Conference = 64,
        Inbound = 128
    }

    [Flags]
    public enum CallReasons
    {
        None = 0, Direct = 1, BusyForward = 2, NoAnswerForward = 4, UnconditionalForward = 8, Pickup = 16,
        Unpark = 32, Redirect = 64, CallCompletion = 128, Transfer = 256, Reminder = 512, Unknown = 1024,
        Unavailable = 2048, Intrude = 4096, Parked = 8192, CampedOn = 16384, RouteRequest = 32768
    }

    public enum CallInfoChangeTypes { Other, CallerId, CalledId, Reason }

    public class CallStateEventArgs : EventArgs
    {
        public TapiCall Call { get; internal set; }
        public CallState CallState { get; internal set; }
        public CallState OldCallState { get; internal set; }
    }

    public class CallInfoChangeEventArgs : EventArgs
    {
        public TapiCall Call { get; internal set; }
        public CallInfoChangeTypes Change { get; internal set; }
    }

    public class NewCallEventArgs : EventArgs
    {
        public TapiCall Call { get; internal set; }
    }

    public class RingEventArgs : EventArgs { }

    public class LineInfoChangeEventArgs : EventArgs { }

    public class TapiManager
    {
        public TapiLine[] Lines { get; private set; } = new TapiLine[0];

        public event EventHandler<CallInfoChangeEventArgs> CallInfoChanged;

        public TapiManager(string appName)
        {
        }

        /// <summary>
        /// Opens the telephony service with the lines that the TAPI_LINES setting names.
        /// </summary>
        public bool Initialize()
        {
            string setting = Environment.GetEnvironmentVariable("TAPI_LINES") ?? "";
            Lines = setting.Split(',').Select(n => n.Trim()).Where(n => n.Length > 0)
                .Select(n => new TapiLine(this, n)).ToArray();
            return true;
        }

        public TapiLine GetLineByName(string name, bool ignoreCase)
        {
            var comparison = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
            return Lines.FirstOrDefault(l => string.Equals(l.Name, name, comparison));
        }

        internal void OnCallInfoChanged(CallInfoChangeEventArgs e)
        {
            CallInfoChanged?.Invoke(this, e);
        }

    }

    public class TapiLine
    {
        private readonly object gate = new object();
        private readonly TapiManager manager;
        private Task lastEvent = Task.FromResult(0);
        private int nextCallId;

        public string Name { get; }
        public bool IsMonitored { get; private set; }
        public TapiAddress[] Addresses { get; }
        public int TotalCallCount => Addresses.Sum(a => a.Calls.Length);

        public event EventHandler<LineInfoChangeEventArgs> Changed;
        public event EventHandler<NewCallEventArgs> NewCall;
        public event EventHandler<RingEventArgs> Ringing;
        public event EventHandler<CallStateEventArgs> CallStateChanged;
        public event EventHandler<CallInfoChangeEventArgs> CallInfoChanged;

        internal TapiLine(TapiManager manager, string name)
        {
            this.manager = manager;
            Name = name;
            Addresses = new[] { new TapiAddress(this, 0) };
        }

        public void Monitor()
        {
            IsMonitored = true;
            Raise(() => Changed?.Invoke(this, new LineInfoChangeEventArgs()));
        }

        /// <summary>
        /// The far end rings this line: a new call in the Offering state.
        /// </summary>
        public TapiCall Offer(string callerId, string callerName, CallOrigins origin = CallOrigins.Inbound | CallOrigins.External)
        {
            var call = Addresses[0].AddCall(callerId, callerName, Name, Name, origin);
            Raise(() => NewCall?.Invoke(this, new NewCallEventArgs { Call = call }));
            call.SetState(CallState.Offering);
            Raise(() => Ringing?.Invoke(this, new RingEventArgs()));
            return call;
        }

        internal int NewCallId()
        {
            return ++nextCallId;
        }

        internal void OnStateChanged(TapiCall call, CallState oldState, CallState newState)
        {
            var e = new CallStateEventArgs { Call = call, OldCallState = oldState, CallState = newState };
            Raise(() => CallStateChanged?.Invoke(this, e));
        }

        internal void OnInfoChanged(TapiCall call, CallInfoChangeTypes change)
        {
            var e = new CallInfoChangeEventArgs { Call = call, Change = change };
            Raise(() => CallInfoChanged?.Invoke(this, e));
            Raise(() => manager.OnCallInfoChanged(e));
        }

        /// <summary>
        /// Events reach an unmonitored line's owner not at all, and a monitored one's on a worker thread,
        /// one after the other.
        /// </summary>
        private void Raise(Action raise)
        {
            if (!IsMonitored) return;
            lock (gate)
                lastEvent = lastEvent.ContinueWith(_ => raise(), TaskScheduler.Default);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    public class TapiAddress
    {
        private readonly List<TapiCall> calls = new List<TapiCall>();

        public TapiLine Line { get; }
        public int Id { get; }

        /// <summary>
        /// The calls on this address that are not yet Idle.
        /// </summary>
        public TapiCall[] Calls
        {
            get { lock (calls) return calls.ToArray(); }
        }

        internal TapiAddress(TapiLine line, int id)
        {
            Line = line;
            Id = id;
        }

        internal TapiCall AddCall(string callerId, string callerName, string calledId, string calledName, CallOrigins origin)
        {
            var call = new TapiCall(this, Line.NewCallId(), callerId, callerName, calledId, calledName, origin);
            lock (calls) calls.Add(call);
            return call;
        }

        internal void RemoveCall(TapiCall call)
        {
            lock (calls) calls.Remove(call);
        }

        /// <summary>
        /// Dials out from this address: the call goes to Dialing and then Ringback until the far end
        /// answers.
        /// </summary>
        public TapiCall MakeCall(string number)
        {
            var call = AddCall(Line.Name, Line.Name, number, "", CallOrigins.Outbound);
            call.SetState(CallState.Dialing);
            call.SetState(CallState.Ringback);
            return call;
        }
    }

    public interface ITapiCall
    {
        int Id { get; }
        CallState CallState { get; }
        string CallerId { get; }
        string CalledId { get; }
    }

    public class TapiCall : ITapiCall
    {
        private readonly TapiAddress address;

        public int Id { get; }
        public object Tag { get; set; }
        public string CallerId { get; private set; }
        public string CallerName { get; private set; }
        public string CalledId { get; }
        public string CalledName { get; }
        public CallOrigins CallOrigin { get; }
        public CallReasons CallReason { get; private set; } = CallReasons.Direct;
        public string RedirectingId { get; } = "";
        public CallState CallState { get; private set; } = CallState.Idle;

        internal TapiCall(TapiAddress address, int id, string callerId, string callerName, string calledId, string calledName, CallOrigins origin)
        {
            this.address = address;
            Id = id;
            CallerId = callerId ?? "";
            CallerName = callerName ?? "";
            CalledId = calledId ?? "";
            CalledName = calledName ?? "";
            CallOrigin = origin;
        }

        internal void SetState(CallState state)
        {
            CallState old;
            lock (this)
            {
                old = CallState;
                CallState = state;
            }
            if (state == CallState.Idle) address.RemoveCall(this);
            address.Line.OnStateChanged(this, old, state);
        }

        /// <summary>
        /// Answers a ringing call, takes a held call back, or is the far end answering an outgoing one.
        /// </summary>
        public void Answer()
        {
            SetState(CallState.Connected);
        }

        public void Hold()
        {
            SetState(CallState.OnHold);
        }

        /// <summary>
        /// The far end transfers the call to this station: its reason becomes Transfer and it carries the
        /// caller id and name given.
        /// </summary>
        public void Transfer(string callerId, string callerName)
        {
            lock (this)
            {
                CallReason = CallReasons.Transfer;
                CallerId = callerId ?? "";
                CallerName = callerName ?? "";
            }
            address.Line.OnInfoChanged(this, CallInfoChangeTypes.Reason);
        }

        /// <summary>
        /// Ends the call: Disconnected, then Idle once the call is released.
        /// </summary>
        public void HangUp()
        {
            SetState(CallState.Disconnected);
            SetState(CallState.Idle);
        }
    }
}
