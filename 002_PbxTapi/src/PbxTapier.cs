using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using JulMar.Atapi;
using System.Diagnostics;

using Timer = System.Timers.Timer;

namespace PbxTapi
{
    #region Public EventArgs

    public class CallStatusEventsArgs : EventArgs
    {
        /// <summary>
        /// Holds the CallReason text for transfer events and the CallState text for state-change
        /// events.
        /// </summary>
        public String sCallState { get; set; }

        public String sCallerID { get; set; }

        public String sCallerName { get; set; }

        public String sCallOrigin { get; set; }

        /// <summary>
        /// RedirectingId for transfer events, or the fixed text "Call Change" for state-change
        /// events.
        /// </summary>
        public String sSource { get; set; }

        public String sCalledId { get; set; }

        public int sCallID { get; set; }

        public TapiCall sCall { get; set; }

        /// <summary>
        /// Line call count at the moment of a transfer info change; 0 for events built from call
        /// state changes.
        /// </summary>
        public int ActiveCalls { get; set; }
    }
    #endregion

    public class PbxTapier
    {
        private TapiManager _mgr;
        private TapiLine _tapiLine;
        private string _accessCode;
        private List<CallStatusEventsArgs> callEvents;
        private List<CallStatusEventsArgs> tmpcallEvents;
        private List<CallId> calls;
        private Timer callTimer;

        #region Public Events

        /// <summary>
        /// Call status changed
        /// </summary>        
        public event EventHandler<CallStatusEventsArgs> CallInfoChanged;

        public event EventHandler<ClosedCall> LineIsClosed;

        #endregion

        /// <summary>
        /// Provides a list of Available Lines
        /// </summary>
        public List<TapiLine> AvailableLines
        {
            get;
            private set;
        }

        public PbxTapier()
        {
            // Lists and handlers are only set up when Initialize succeeds; otherwise
            // AvailableLines stays null and later calls have no queues to use.
            _mgr = new TapiManager("North.Phone.Net");           
            if(_mgr.Initialize())
            {
                AvailableLines = new List<TapiLine>();
                AvailableLines = _mgr.Lines.ToList();
                
                _mgr.CallInfoChanged += new EventHandler<CallInfoChangeEventArgs>(this._mgr_CallInfoChanged);
                callEvents = new List<CallStatusEventsArgs>();
                tmpcallEvents = new List<CallStatusEventsArgs>();
                calls = new List<CallId>();
            }            
        }

        #region Protected methods and events

        protected virtual void OnLineIsClosed(ClosedCall e)
        {
            var handler = this.LineIsClosed;
            if (handler != null)
            {
                handler(this, e);
            }
        }
        
        protected virtual void OnCallInfoChanged(CallStatusEventsArgs e)
        {
            var handler = this.CallInfoChanged;
            if (handler != null)
            {
                handler(this, e);                
            }
        }
        #endregion

        #region Private methods and events
        private void _mgr_LineRinging(object sender, RingEventArgs e)
        {
        }
        private void _mgr_NewCall(object sender, NewCallEventArgs e)
        {
        }

        #endregion

        /// <summary>
        /// Sets up the lines and extentions
        /// </summary>
        /// <param name="extention"></param>
        /// <param name="tspProvider"></param>
        /// <returns></returns>
        public bool Connect(string extention, string tspProvider, string accessCodeForOutSideCalls)
        {
            // Stored for both stripping incoming numbers and prefixing dialled ones.
            _accessCode = accessCodeForOutSideCalls;
            // make sure our line is available
            _tapiLine = _mgr.GetLineByName(extention, true);

            // Setup event handler on our selected line
            _tapiLine.Changed += new EventHandler<LineInfoChangeEventArgs>(this.OnLineStateChanged);
            _tapiLine.NewCall += new EventHandler<NewCallEventArgs>(this.OnNewCall);
            _tapiLine.Ringing += new EventHandler<RingEventArgs>(this.OnRinging);
            _tapiLine.CallStateChanged += new EventHandler<CallStateEventArgs>(this._tapiLine_CallStateChanged);
            _tapiLine.CallInfoChanged += new EventHandler<CallInfoChangeEventArgs>(this._tapiLine_CallInfoChanged);
            // Monitoring starts before the queue timer, so early events wait in the queue until
            // the first tick.
            _tapiLine.Monitor();

            callTimer = new Timer();
            // Interval is in milliseconds, so the queue is polled about every millisecond.
            callTimer.Interval = 1.0;
            callTimer.Elapsed += new System.Timers.ElapsedEventHandler(this.CallTimer_Elapsed);
            callTimer.Start();

            return true;
        }

        /// <summary>
        /// Drains the queue one event per tick in arrival order, so subscribers see call changes
        /// one at a time rather than on the TAPI callback thread.
        /// </summary>
        private void CallTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping during the handler keeps a 1 ms timer from re-entering while a subscriber
            // is still handling the previous event.
            callTimer.Stop();
            // The TAPI thread adds to the queue, so it is read and changed under its lock.
            lock (callEvents)
            {
                if (callEvents.Count > 0)
                {
                    try
                    {
                        OnCallInfoChanged(callEvents[0]);
                    }
                    catch (Exception)
                    {
                        // A subscriber's failure still lets the event leave the queue and the timer
                        // start again, so the events behind it are published.
                    }
                    callEvents.Remove(callEvents[0]);
                }
            }
            callTimer.Start();
        }

        void _tapiLine_CallInfoChanged(object sender, CallInfoChangeEventArgs e)
        {
        }

        /// <summary>
        /// Keeps one CallId entry per TAPI call id, overwriting its state on every change. An entry
        /// reaching the Idle or Disconnected state text raises LineIsClosed and is dropped.
        /// </summary>
        private void SaveCallId(int id, string newState, string callerID, string calledId)
        {
            string _callerInfo = ", Caller ID = " + callerID + " , CalledId = " + calledId;
            // Check if this id exists
            var _call = calls.FirstOrDefault(c => c.id == id);
            if (_call != null)
            {
                //just change the state
                _call.state = newState;
                Debug.WriteLine(id.ToString() + " was edited to table as " + newState + _callerInfo);
            }
            else
            {
                calls.Add(new CallId() { id = id, state = newState });
                Debug.WriteLine(id.ToString() + " was added to table with state " + newState + _callerInfo);
            }
            // Exact string comparison, so only states whose text is exactly one of these two
            // values close the call.
            if (newState == "Idle" || newState == "Disconnected")
            {
                Debug.WriteLine(id.ToString() + " is " + newState + _callerInfo);
                OnLineIsClosed(new ClosedCall { id = id });
                // remove from list, the entry added just above included
                calls.RemoveAll(c => c.id == id);

            }
        }

        void _mgr_CallInfoChanged(object sender, CallInfoChangeEventArgs e)
        {
            // Two options
            // 1.  We have a  recieved call , during a transfer from other extention
            //     ex: {Call reason = callAccepted, id =0, State = connected}{Call reason = callInteration changed, id =1 , state=onHold}{Call reason=callAccepted(changed?), id =2 , state= connected}
            // 2.  We have normal extention call to outside, during a transfer
            //     ex:  {Call reason = initiated, id =0, State = offering} {Call reason = initiated, id = 1 , State = onhold}
            //     ex2:  {Call reason = ?? , id = 0 , State = disconnected}{Call reason = ?? , id = 1 , State = connected}
            int _id = e.Call.Id;
            string newState = e.Change.ToString();

            #region Save unique Id's
            // The table is updated for every info change, including ones not queued below.
            SaveCallId(_id, newState + " From callInfoChange", e.Call.CallerId, e.Call.CalledId );
            #endregion

            // Check for character translation
            Encoding gr = Encoding.GetEncoding(1253);
            byte[] grBytes = Encoding.ASCII.GetBytes((string)e.Call.CallerName);
            string TextTranslated = gr.GetString(grBytes);
            
            string redirectionId = e.Call.CallerId ;
            string calledid = e.Call.CalledId ;
            // Only the first character is compared with the access code, and numbers of one
            // character or less are kept as is. With code "0", "02101234567" becomes "2101234567".
            if(e.Call.CallerId.Length > 1 ) redirectionId = e.Call.CallerId.Substring(0, 1) == _accessCode ? e.Call.CallerId.Remove(0, 1) : e.Call.CallerId;
            if (e.Call.CalledId.Length > 1 ) calledid = e.Call.CalledId.Substring(0, 1) == _accessCode ? e.Call.CalledId.Remove(0, 1) : e.Call.CalledId;

            var _evArgs = new CallStatusEventsArgs()
            {
                sCallState = e.Call.CallReason.ToString(),
                sCallerID = redirectionId,
                sCallerName = e.Call.CallerName,
                sCallOrigin = e.Call.CallOrigin.ToString(),
                sSource = e.Call.RedirectingId,
                sCallID = e.Call.Id,
                sCalledId = calledid,
                sCall = e.Call,
                ActiveCalls = _tapiLine.TotalCallCount
            };
            
            Debug.WriteLine(" activecall " + _tapiLine.TotalCallCount);

            // Only transfer-related info changes reach subscribers; other reasons are recorded in
            // the call table only.
            if (e.Call.CallReason.ToString() == "Transfer")
            {
                
                lock (callEvents) callEvents.Add(_evArgs);
                
            }
        }

        /// <summary>
        /// Queues every call state change except Disconnected for the timer to publish; closing is
        /// reported through LineIsClosed via SaveCallId instead.
        /// </summary>
        void _tapiLine_CallStateChanged(object sender, CallStateEventArgs e)
        {
            // 1. When we are at a call and we want to transfer the call we manually just press the Transferr  -- > sCallReason = transfer
            // 2. When one party ask another party to transfer the call --> sCallReason = redirect 
            // 3. When we have an incoming call --> sCallReason = inbound

            int _id = e.Call.Id;
            var newState = e.CallState.ToString();
            
            #region Save unique Id's
            // Recorded before the Disconnected filter so that disconnections still reach the call
            // table.
            SaveCallId(_id, newState, e.Call.CallerId, e.Call.CalledId);
            #endregion
            
            // Compares the enum's name text, so it depends on the exact spelling of the CallState
            // member.
            if (e.CallState.ToString() != "Disconnected")
            {
                // If we receive a call from original caller , CallerId has a leading zero similar to our access code on other calls.
                string redirectionId = e.Call.CallerId, calledid = e.Call.CalledId;
                // Same single-character access-code strip as for info changes, e.g. code "0" turns
                // "0699111222" into "699111222".
                if (e.Call.CallerId.Length > 1) redirectionId = e.Call.CallerId.Substring(0, 1) == _accessCode ? e.Call.CallerId.Remove(0, 1) : e.Call.CallerId;
                if (e.Call.CalledId.Length > 1) calledid = e.Call.CalledId.Substring(0, 1) == _accessCode ? e.Call.CalledId.Remove(0, 1) : e.Call.CalledId;

                // ActiveCalls is not set here, so it stays 0 for state-change events.
                var _callStatusArgs = new CallStatusEventsArgs()
                {                    
                    sCallState = e.CallState.ToString(),
                    sCallerID = redirectionId,
                    sCallerName = e.Call.CallerName,
                    sCallOrigin = e.Call.CallOrigin.ToString(),
                    sSource = "Call Change",
                    sCallID = e.Call.Id,
                    sCalledId = calledid,
                    sCall = e.Call
                };

                // Shares the queue with transfer events, so both kinds are published in the order
                // they arrived.
                lock (callEvents) callEvents.Add(_callStatusArgs);
            }
        }

        public void MakeCall(string number)
        {
            // Uses the first address belonging to the monitored line; Connect must have run first
            // or _tapiLine is null.
            TapiAddress _tapiAddress = (TapiAddress)_tapiLine.Addresses.FirstOrDefault(c => c.Line == _tapiLine);
            // The access code is always prepended, e.g. code "0" and number "2101234" dial
            // "02101234".
            ITapiCall m_outCall = _tapiAddress.MakeCall(_accessCode  + number);
        }

        #region Event Triggers
        private void OnLineStateChanged(object sender, LineInfoChangeEventArgs e)
        {
            Debug.WriteLine("Line Change");
        }
        private void OnNewCall(object sender, NewCallEventArgs e)
        {
            // This event does not get fired from transfers
        }
        private void OnRinging(object sender, EventArgs e)
        {
            // This event does not get activated for transfers.
        }
#endregion

        public void TransferTo(string toNumber)
        {
            // Takes the address with Id 0 and puts its first call on hold; throws if that address
            // has no calls.
            TapiAddress _tapiAddress = (TapiAddress)_tapiLine.Addresses.FirstOrDefault(c => c.Id == 0);
            var calls = _tapiAddress.Calls;
            calls[0].Hold();            
        }
    }

    
    public enum sCallState
    {
        Idle,
        Connecting,
        Connected,
        Disconected
    }
}
