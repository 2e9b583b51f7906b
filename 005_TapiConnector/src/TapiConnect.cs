/*
 * Connects a TAPI line to the IPbxConnector interface. Call-state events arrive on TAPI's thread
 * and are queued. A 100 ms timer then replays them one at a time into a per-call history, which
 * raises NotifyOnCallChange. The constructor initializes TAPI and lists its lines. Connect must
 * then pick a line by name and start monitoring before any event is handled or MakeCall can work.
 * Each TAPI call is tied to its record by a Guid kept in the call's Tag. Transfer info changes
 * bypass the queue but take its lock, so the two paths never update PhoneCalls at the same moment.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Timers;
using JulMar.Atapi;
using PbxConnector.Connector;
using System.Runtime.CompilerServices;
using CallState = JulMar.Atapi.CallState;
using CallOrigins = JulMar.Atapi.CallOrigins;
using CallReasons = JulMar.Atapi.CallReasons;
using Connector = PbxConnector.Connector;

namespace TapiConnector
{
    public class TapiConnect : IPbxConnector
    {
        Timer watchDogTimer;
        Timer timer;
        private TapiManager tapiManager;
        /// <summary>
        /// Queue of raw state events, oldest at index 0. It is also the lock object for every queue
        /// read or write and for the transfer path.
        /// </summary>
        private List<CallStateEventArgs> callStateEventArgs;

        private TapiLine tapiLine;


        #region Public Prioperties

        public List<TapiLine> AvailableLines { get; private set; }
        public String AccessCodeForOutSideCalls { get; set; }
        /// <summary>
        /// Recreated empty by each Connect. Records are keyed by the Guid kept in the TAPI call's
        /// Tag.
        /// </summary>
        public IList<PhoneCall> PhoneCalls { get; set; }
        #endregion

        public TapiConnect()
        {
            // Setting Enabled starts the 10 s watchdog at once. It is stopped below when
            // Initialize succeeds; otherwise its first tick finds AvailableLines still null and
            // stops it.
            watchDogTimer = new System.Timers.Timer();
            watchDogTimer.Elapsed += Timer_Elapsed;
            watchDogTimer.Enabled = true;
            watchDogTimer.Interval = 10000;
            watchDogTimer.Start();

            // Enabled starts the 100 ms queue timer already here, before Connect; ticks find the
            // queue empty until a monitored line feeds it.
            timer = new System.Timers.Timer();
            timer.Elapsed += CallTimer_Elapsed;
            timer.Enabled = true;
            timer.Interval = 100;

            
            try
            {
                callStateEventArgs = new List<CallStateEventArgs>();
                tapiManager = new TapiManager("Lanrivo");
                if (tapiManager.Initialize())
                {
                    watchDogTimer.Stop();
                    AvailableLines = new List<TapiLine>();
                    AvailableLines = tapiManager.Lines.ToList();
                    // A TAPI with zero lines is turned into a constructor failure through the
                    // catch below.
                    if (!(AvailableLines.Count > 0)) throw new Exception("No Tapi Lines");
                }
            }
            catch (Exception ex)
            {
                // Every failure becomes a new Exception that carries only the original message
                // text; the original exception is not attached.
                throw new Exception("Error Initialize Tapi Engine " + ex.Message);
            }
        }

        #region WatchDog Status
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // AvailableLines is assigned only after a successful Initialize, so null here means
            // TAPI never came up.
            if (AvailableLines == null)
            {
                watchDogTimer.Stop();

            }
        }

        #endregion

        /// <summary>
        /// Handles only the oldest queued event per tick, so events are replayed in arrival order.
        /// The queue is read and handled under its lock, so a tick that the TAPI thread's restart
        /// lets in waits until the head has been handled and dequeued.
        /// </summary>
        private void CallTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            lock (callStateEventArgs)
            {
                if (callStateEventArgs.Count > 0)
                {
                    // Stopping while handling keeps further ticks from queuing behind the lock.
                    // The restart times the next tick 100 ms after this one ends.
                    timer.Stop();
                    try
                    {
                        // StoreCallChange removes the head itself once handled. An exception
                        // thrown from it, including one from a NotifyOnCallChange listener, lands
                        // in the catch.
                        StoreCallChange(callStateEventArgs[0]);
                    }
                    catch (Exception)
                    {
                        // An event whose handling fails is dropped, so the events behind it are still handled.
                        callStateEventArgs.RemoveAt(0);
                    }
                    timer.Start();
                }
            }
        }

        // IPbxConnector
        #region Public Methods
        public event EventHandler<CallStatus> NotifyOnCallChange;
        /// <summary>
        /// Returns false for a null or empty extension, or when any step throws, including a null
        /// line from the lookup. AccessCodeForOutSideCalls is stored first, so it keeps the new
        /// value even when false is returned.
        /// </summary>
        public bool Connect(String extention, String accessCodeForOutSideCalls)
        {

            try
            {
                if (String.IsNullOrEmpty(extention)) return false;
                this.AccessCodeForOutSideCalls = accessCodeForOutSideCalls;
                // A line connected before stops feeding this connector.
                if (tapiLine != null)
                {
                    tapiLine.Changed -= OnLineStateChanged;
                    tapiLine.CallStateChanged -= CallStateChanged;
                    tapiLine.CallInfoChanged -= CallInfoChanged;
                }
                tapiLine = tapiManager.GetLineByName(extention, true);
                tapiLine.Changed += OnLineStateChanged;
                tapiLine.CallStateChanged += CallStateChanged;
                tapiLine.CallInfoChanged += CallInfoChanged;
                // Resetting drops the records of calls seen before. A later event for such a call
                // starts a fresh record under the same Guid, because the Tag stays on the TAPI
                // call.
                PhoneCalls = new List<PhoneCall>();

                // Monitor starts the line's event flow; the timer is restarted so queued events
                // get replayed.
                tapiLine.Monitor();
                timer.Start();
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Classifies one queued event, merges it into the call history, and raises
        /// NotifyOnCallChange for every change but Idle.
        /// </summary>
        private void StoreCallChange(CallStateEventArgs e)
        {
            // The Guid set on first sight links every later event of this call to the same
            // PhoneCall record.
            if (e.Call.Tag == null) e.Call.Tag = Guid.NewGuid();
            CallState c = e.CallState;
            Debug.Print(
                "==================o=================>" + e.OldCallState.ToString() + "===>" + e.CallState.ToString() +
                " Id:" + e.Call.Id + "  CalledId:" + e.Call.CalledId + " CallerID" + e.Call.CallerId);


            // An event whose Tag holds Guid.Empty is not recorded or reported.
            if ((Guid)e.Call.Tag != Guid.Empty)
            {
                // Direction tests run in order, and each later match overrides an earlier one.
                // Every test compares the whole origin value, so a flag combination not listed
                // stays None. Example: an exact Inbound origin going from Offering to Idle ends as
                // Aband, not In.
                CallDirection callDirection = CallDirection.None;
                if (e.Call.CallOrigin == CallOrigins.Outbound)
                    callDirection = CallDirection.Out;

                // Insconming
                if ((int)e.Call.CallOrigin == (int)CallOrigins.Inbound + (int)CallOrigins.External)
                    callDirection = CallDirection.In;

                if ((int)e.Call.CallOrigin == 130) //InComing
                    callDirection = CallDirection.In;

                if (e.Call.CallOrigin == CallOrigins.External)
                    callDirection = CallDirection.In;

                if ((int)e.Call.CallOrigin == (int)CallOrigins.Inbound)
                    callDirection = CallDirection.In;

                if (e.Call.CallOrigin == CallOrigins.Internal)
                    callDirection = CallDirection.In;

                if ((int) e.Call.CallOrigin == (int) CallOrigins.Inbound
                    && e.OldCallState == CallState.Offering && e.CallState == CallState.Idle)
                    callDirection = CallDirection.Aband;                    


                // An In call is External when CallerId has more than 4 characters or none, and
                // Internal for 1 to 4. Out uses CalledId the same way, and None and Aband stay
                // External. Example: caller "1234" gives Internal, "12345" gives External.
                CallType callType = CallType.ExternalCall;
                if (callDirection == CallDirection.In && (e.Call.CallerId.Length > 4 || e.Call.CallerId.Length == 0))
                {
                    callType = CallType.ExternalCall;
                }
                else if (callDirection == CallDirection.In && !(e.Call.CallerId.Length > 4))
                {
                    callType = CallType.InternalCall;
                }

                if (callDirection == CallDirection.Out && (e.Call.CalledId.Length > 4 || e.Call.CalledId.Length == 0))
                {
                    callType = CallType.ExternalCall;
                }
                else if (callDirection == CallDirection.Out && !(e.Call.CalledId.Length > 4))
                {
                    callType = CallType.InternalCall;
                }

                string calledId = e.Call.CalledId;
                string callerId = e.Call.CallerId;
                try
                {
                    // An ID of exactly 11 characters loses its first character, so "01234567890"
                    // becomes "1234567890"; other lengths pass unchanged. The type above was
                    // judged on the untrimmed IDs.
                    calledId = e.Call.CalledId.Length == 11 ? e.Call.CalledId.Substring(1, 10) : e.Call.CalledId;
                    callerId = e.Call.CallerId.Length == 11 ? e.Call.CallerId.Substring(1, 10) : e.Call.CallerId;

                }
                catch (Exception)
                {
                }

                // The enum casts map by numeric value between the TAPI and connector enums.
                PhoneCall returnEvent = InsertOrUpdateCall(new PhoneCall((Guid)e.Call.Tag)
                {
                    CalleeId = calledId,
                    CalleeName = e.Call.CalledName,
                    CallerId = callerId,
                    CallerName = e.Call.CallerName,
                    CallOrigins = (Connector.CallOrigins)e.Call.CallOrigin,
                    CallState = (Connector.CallState)e.CallState,
                    CallReasons = (Connector.CallReasons)e.Call.CallReason,
                    PrevCallState = (Connector.CallState)e.OldCallState,
                    CallDirection = callDirection,
                    CallType = callType
                });

                // Every change but Idle is reported to listeners.
                if (returnEvent != null && returnEvent.CallState != Connector.CallState.Idle)
                {
                    // Values are read from the history entry just appended, because an existing
                    // record's top-level IDs and names keep those of the call's first event.
                    OnCallStatus(new CallStatus
                    {
                        CallerId = returnEvent.CallStateHistory.Last().CallerId,
                        CallerName = returnEvent.CallStateHistory.Last().CallerName,
                        CalledId = returnEvent.CallStateHistory.Last().CalleeId,
                        CalledName = returnEvent.CallStateHistory.Last().CalleeName,
                        CallState = returnEvent.CallStateHistory.Last().CallState,
                        PhoneCall = returnEvent
                    });
                }

                // Removes the first queue entry that is this same event object, which is the head
                // the tick passed in.
                callStateEventArgs.Remove(e);

            }

        }

        /// <summary>
        /// Runs on TAPI's thread and only enqueues the event, under the queue's lock so a tick does
        /// not read the list mid-change.
        /// </summary>
        private void CallStateChanged(object sender, CallStateEventArgs e)
        {
            // Stopping and starting around the enqueue restarts the 100 ms countdown, so each new
            // event pushes the next tick back.
            timer.Stop();
            Debug.Print("------------------->" + e.OldCallState.ToString() + "===>" + e.CallState.ToString() +
                " Id:" + e.Call.Id + "  CalledId:" + e.Call.CalledId + " CallerID" + e.Call.CallerId);
            lock (callStateEventArgs) callStateEventArgs.Add(e);
            timer.Start();

        }

        /// <summary>
        /// Only transfer updates are recorded, and they are reported straight away without the
        /// queue, but under its lock, after the state event being handled. IDs are stored untrimmed,
        /// and direction and type keep the values already stored. A call whose first state event
        /// has not been handled yet has no Tag, and its transfer is not recorded.
        /// </summary>
        private void CallInfoChanged(object sender, CallInfoChangeEventArgs e)
        {
            // Info changes with any other reason are ignored.
            if (e.Call.CallReason == CallReasons.Transfer)
            {
                lock (callStateEventArgs)
                {
                    if (e.Call.Tag != null && (Guid)e.Call.Tag != Guid.Empty)
                    {
                        // PrevCallState and CallDirection are left at their defaults. On an
                        // existing record the update copies that default PrevCallState over the
                        // stored one, while CallDirection is not copied.
                        PhoneCall returnEvent = InsertOrUpdateCall(new PhoneCall((Guid)e.Call.Tag)
                        {
                            CalleeId = e.Call.CalledId,
                            CalleeName = e.Call.CalledName,
                            CallerId = e.Call.CallerId,
                            CallerName = e.Call.CallerName,
                            CallOrigins = (Connector.CallOrigins)e.Call.CallOrigin,
                            CallState = (Connector.CallState)e.Call.CallState,
                            CallReasons = (Connector.CallReasons)e.Call.CallReason,
                            CallType = PhoneCalls.FirstOrDefault(c => c.Guid == (Guid)e.Call.Tag)?.CallType ?? CallType.ExternalCall

                        });

                        // Unlike the queued path, a transfer is reported even when its state is
                        // Idle.
                        if (returnEvent != null)
                        {
                            OnCallStatus(new CallStatus
                            {
                                CallerId = returnEvent.CallStateHistory.Last().CallerId,
                                CallerName = returnEvent.CallStateHistory.Last().CallerName,
                                CalledId = returnEvent.CallStateHistory.Last().CalleeId,
                                CalledName = returnEvent.CallStateHistory.Last().CalleeName,
                                CallState = returnEvent.CallStateHistory.Last().CallState,
                                PhoneCall = returnEvent
                            });
                        }


                    }
                }
            }

        }

        private void OnLineStateChanged(object sender, LineInfoChangeEventArgs e)
        {
        }

        #endregion

        #region IPbxConnector


        /// <summary>
        /// Not offered by this connector; callers get NotSupportedException.
        /// </summary>
        public IList<string> Extentions()
        {
            throw new NotSupportedException();
        }

        public void NotifyCallHasChange()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Raised from the timer thread for queued events and from TAPI's thread for transfers,
        /// both while the queue lock is held, so a listener that blocks stalls all event handling.
        /// The local copy keeps a listener removed on another thread, between the check and the
        /// call, from leaving the handler null.
        /// </summary>
        protected virtual void OnCallStatus(CallStatus callStatus)
        {
            var handler = NotifyOnCallChange;
            if (handler != null)
            {
                handler(this, callStatus);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Matches records by Guid. An existing record takes the new origins, state, reasons,
        /// previous state and type. It keeps its first direction and its first IDs and names, so a
        /// later direction such as Aband is not stored, and newer IDs appear only in the appended
        /// history entry. An unknown Guid becomes a new record that copies every field and holds
        /// one history entry. The return value is always the record stored in PhoneCalls, never the
        /// argument.
        /// </summary>
        private PhoneCall InsertOrUpdateCall(PhoneCall phoneCall)
        {
            PhoneCall phoneCallx = PhoneCalls.FirstOrDefault(c => c.Guid == phoneCall.Guid);
            if (phoneCallx != null)
            {
                phoneCallx.CallOrigins = phoneCall.CallOrigins;
                phoneCallx.CallState = phoneCall.CallState;
                phoneCallx.CallReasons = phoneCall.CallReasons;
                phoneCallx.PrevCallState = phoneCall.PrevCallState;
                phoneCallx.CallType = phoneCall.CallType;
                phoneCallx.CallStateHistory.Add(new CallStateOrder
                {
                    CalleeId = phoneCall.CalleeId,
                    CalleeName = phoneCall.CalleeName,
                    CallerId = phoneCall.CallerId,
                    CallerName = phoneCall.CallerName,
                    CallOrigins = phoneCall.CallOrigins,
                    CallReasons = phoneCall.CallReasons,
                    CallState = phoneCall.CallState,
                    TimeStamp = DateTime.Now
                });
                return phoneCallx;

            }

            PhoneCall pc = new PhoneCall(phoneCall.Guid)
            {
                CalleeId = phoneCall.CalleeId,
                CalleeName = phoneCall.CalleeName,
                CallerId = phoneCall.CallerId,
                CallerName = phoneCall.CallerName,
                CallOrigins = phoneCall.CallOrigins,
                CallReasons = phoneCall.CallReasons,
                CallState = phoneCall.CallState,
                PrevCallState = phoneCall.PrevCallState,
                CallDirection = phoneCall.CallDirection,
                CallType = phoneCall.CallType
            };
            pc.CallStateHistory.Add(new CallStateOrder
            {
                CalleeId = phoneCall.CalleeId,
                CalleeName = phoneCall.CalleeName,
                CallerId = phoneCall.CallerId,
                CallerName = phoneCall.CallerName,
                CallOrigins = phoneCall.CallOrigins,
                CallReasons = phoneCall.CallReasons,
                CallState = phoneCall.CallState,
                TimeStamp = DateTime.Now
            });
            PhoneCalls.Add(pc);

            return pc;

        }


        #region Calling methods

        public void MakeCall(string number)
        {
            // Requires Connect first, which sets tapiLine. The address used is the first one
            // belonging to the connected line.
            TapiAddress taddess = (TapiAddress)tapiLine.Addresses.FirstOrDefault(c => c.Line == tapiLine);

            // Text from the first space on is dropped, so "5551234 ext 2" dials "5551234".
            if (number.Length > 0 && number.Contains(" "))
                number = number.Substring(0, number.IndexOf(' '));


            // The access code is prefixed, so code "0" with "5551234" dials "05551234". A null
            // access code adds nothing to the string.
            ITapiCall newCall = taddess.MakeCall(AccessCodeForOutSideCalls + number);

        }

        #endregion

        #endregion
    }



}
