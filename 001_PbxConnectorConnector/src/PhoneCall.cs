/*
 * Models one telephone call identified by a Guid, with its parties, origin, reasons, direction and
 * a history list of CallStateOrder entries. Assigning CallState stamps times: StartTime is set
 * when the call becomes Connected straight from Offering, Proceeding or Ringback, and EndTime is
 * set on Idle or Disconnected. The setter reads PrevCallState but never writes it, so callers must
 * set PrevCallState before CallState. Copy gives a shallow snapshot.
 */
using System;
using System.Collections.Generic;

namespace PbxConnector.Connector
{
    public class PhoneCall
    {
        private CallState callState;
        public Guid Guid { get; private set; }
        public CallOrigins CallOrigins { get; set; }
        public CallState CallState
        {
            get
            {
                return callState;
            }
            set
            {
                // The new value is stored before the switch, so every assignment takes effect;
                // states whose cases are empty are stored with no side effect.
                callState = value;
                switch (callState)
                {
                    case CallState.None:
                        break;

                    case CallState.Idle:
                        // Both Idle and Disconnected overwrite EndTime, so a call that passes
                        // through Disconnected and then Idle keeps the later time.
                        EndTime = DateTime.Now;
                        break;

                    case CallState.Offering:
                        break;

                    case CallState.Accepted:
                        break;

                    case CallState.Dialtone:
                        break;

                    case CallState.Dialing:
                        break;

                    case CallState.Ringback:
                        break;

                    case CallState.Busy:
                        break;

                    case CallState.SpecialInfo:
                        break;

                    case CallState.Connected:
                        // Example: with PrevCallState Ringback, setting Connected stamps StartTime
                        // with the current time. With PrevCallState OnHold, as when resuming,
                        // StartTime is left as it was, so the connection time still counts from
                        // the first connect.
                        if (PrevCallState == CallState.Offering | PrevCallState == CallState.Proceeding | PrevCallState == CallState.Ringback)
                            StartTime = DateTime.Now;
                        break;

                    case CallState.Proceeding:
                        break;

                    case CallState.OnHold:
                        break;

                    case CallState.Conferenced:
                        break;

                    case CallState.OnHoldPendingConference:
                        break;

                    case CallState.OnHoldPendingTransfer:
                        break;

                    case CallState.Disconnected:
                        EndTime = DateTime.Now;
                        break;

                    case CallState.Unknown:
                        break;
                }
            }
        }
        public CallState PrevCallState { get; set; }
        public CallReasons CallReasons { get; set; }
        public string CallerId { get; set; }
        public string CallerName { get; set; }
        public string CalleeId { get; set; }
        public string CalleeName { get; set; }
        /// <summary>
        /// Nothing in this class computes RealDuration; it stays 0 unless assigned.
        /// </summary>
        public double RealDuration { get; set; }
        /// <summary>
        /// StartTime and EndTime stay DateTime.MinValue until the matching state is set.
        /// </summary>
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }

        public CallDirection CallDirection { get; set; }
        public CallType CallType { get; set; }


        private List<CallStateOrder> _CallStateHistory;
        public List<CallStateOrder> CallStateHistory
        {
            get
            {
                return _CallStateHistory;
            }
            set
            {
                _CallStateHistory = value;
            }
        }



        /// <summary>
        /// The call as it is now; later changes to this call do not reach the copy, which shares
        /// its history.
        /// </summary>
        public PhoneCall Copy()
        {
            return (PhoneCall)MemberwiseClone();
        }

        public PhoneCall(Guid guid)
        {
            Guid = guid;
            CallStateHistory = new List<CallStateOrder>();

            RealDuration = 0;

            CallDirection = CallDirection.None;
        }
    }
    public enum CallDirection
    {
        In, Out, Aband, None
    }
    public enum CallType
    {
        ExternalCall, InternalCall
    }
}
