using System;
using System.Collections.Generic;
using System.Linq;
using JulMar.Atapi;
using PbxConnector.Connector;
using PbxTapi;
using TapiConnector;
using Xunit;
using CallState = PbxConnector.Connector.CallState;

namespace Tests
{
    public class TapiTests
    {
        /// <summary>
        /// TAPI_LINES must be set before any connector is built, and these tests never call
        /// Harness.OnUiThread, which would also set it.
        /// </summary>
        static TapiTests()
        {
            Harness.UseTapiLines();
        }

        [Fact]
        public void AnIncomingCallIsReportedStepByStepWithItsHistory()
        {
            var connect = Harness.Track(new TapiConnect());
            Assert.True(connect.Connect("201", "0"));
            var reported = new List<CallStatus>();
            connect.NotifyOnCallChange += (s, e) => { lock (reported) reported.Add(e); };
            bool failed = false;
            // This handler throws once; the asserts below show that the other handler still got
            // every event and that the history completed.
            connect.NotifyOnCallChange += (s, e) => { if (!failed) { failed = true; throw new InvalidOperationException(); } };

            var call = connect.AvailableLines.First(l => l.Name == "201").Offer("02101234567", "Caller");
            call.Answer();
            call.HangUp();

            // The history holds four states including Idle, while subscribers get only three.
            Harness.WaitUntil(() => connect.PhoneCalls.Count == 1 && connect.PhoneCalls[0].CallStateHistory.Count == 4);
            var phoneCall = connect.PhoneCalls[0];
            Assert.Equal(new[] { CallState.Offering, CallState.Connected, CallState.Disconnected, CallState.Idle },
                phoneCall.CallStateHistory.Select(h => h.CallState).ToArray());
            Assert.Equal(new[] { CallState.Offering, CallState.Connected, CallState.Disconnected },
                reported.Select(r => r.CallState).ToArray());
            Assert.All(reported, r => Assert.Same(phoneCall, r.PhoneCall));
            Assert.Equal(CallDirection.In, phoneCall.CallDirection);
            Assert.Equal(CallType.ExternalCall, phoneCall.CallType);
            // The offered 02101234567 comes back as 2101234567, with the access code 0 given to
            // Connect stripped.
            Assert.Equal("2101234567", reported[0].CallerId);
        }

        [Fact]
        public void AShortCallerIdIsAnInternalCall()
        {
            var connect = Harness.Track(new TapiConnect());
            connect.Connect("201", "0");
            // A two-digit caller id of internal origin is classed as InternalCall.
            connect.AvailableLines.First(l => l.Name == "201").Offer("21", "Desk", JulMar.Atapi.CallOrigins.Internal);

            Harness.WaitUntil(() => connect.PhoneCalls.Count == 1);
            Assert.Equal(CallType.InternalCall, connect.PhoneCalls[0].CallType);
        }

        [Fact]
        public void MakeCallDialsTheAccessCodeAndTheNumberUpToItsFirstSpace()
        {
            var connect = Harness.Track(new TapiConnect());
            connect.Connect("202", "0");

            // Only the text before the first space is dialed, after access code 0: "2101234567
            // office" becomes 02101234567.
            connect.MakeCall("2101234567 office");

            var address = connect.AvailableLines.First(l => l.Name == "202").Addresses[0];
            Assert.Equal("02101234567", address.Calls.Single().CalledId);
        }

        [Fact]
        public void ConnectRefusesAnEmptyOrUnknownExtension()
        {
            var connect = Harness.Track(new TapiConnect());
            // An empty extension and 999, which is neither 201 nor 202, both return false.
            Assert.False(connect.Connect("", "0"));
            Assert.False(connect.Connect("999", "0"));
        }

        [Fact]
        public void PbxTapierPublishesStateChangesInOrderAndClosesTheCallWhenIdle()
        {
            var tapier = Harness.Track(new PbxTapier());
            tapier.Connect("202", "tsp", "0");
            var published = new List<CallStatusEventsArgs>();
            var closed = new List<ClosedCall>();
            tapier.CallInfoChanged += (s, e) => { lock (published) published.Add(e); };
            tapier.LineIsClosed += (s, e) => { lock (closed) closed.Add(e); };
            bool failed = false;
            // Like the TapiConnect test, one throwing handler must not stop later events reaching
            // the other.
            tapier.CallInfoChanged += (s, e) => { if (!failed) { failed = true; throw new InvalidOperationException(); } };

            var call = tapier.AvailableLines.First(l => l.Name == "202").Offer("02101234567", "Caller");
            call.Answer();
            call.HangUp();

            // Three states are published without a Disconnected, and LineIsClosed fires twice,
            // both times with the call's Id.
            Harness.WaitUntil(() => published.Count == 3 && closed.Count == 2);
            Assert.Equal(new[] { "Offering", "Connected", "Idle" }, published.Select(p => p.sCallState));
            Assert.All(published, p => Assert.Equal("2101234567", p.sCallerID));
            Assert.Equal(new[] { call.Id, call.Id }, closed.Select(c => c.id));
        }

        [Fact]
        public void PbxTapierPublishesATransferInOrderWithTheNewCallerWithoutTheAccessCode()
        {
            var tapier = Harness.Track(new PbxTapier());
            tapier.Connect("201", "tsp", "0");
            var published = new List<CallStatusEventsArgs>();
            tapier.CallInfoChanged += (s, e) => { lock (published) published.Add(e); };

            var call = tapier.AvailableLines.First(l => l.Name == "201").Offer("02101234567", "Caller");
            call.Answer();
            // The transfer is published as a third state, Transfer, naming the new party with the
            // leading 0 removed.
            call.Transfer("02109876543", "Beta");

            Harness.WaitUntil(() => published.Count == 3);
            Assert.Equal(new[] { "Offering", "Connected", "Transfer" }, published.Select(p => p.sCallState));
            Assert.Equal(("2109876543", "Beta"), (published[2].sCallerID, published[2].sCallerName));
        }
    }
}
