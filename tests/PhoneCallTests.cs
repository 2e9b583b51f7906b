/*
 * Tests of the times PhoneCall stamps from the PrevCallState and CallState pair. Reaching
 * Connected from a ringing state stamps StartTime, coming back to it from OnHold keeps that
 * StartTime, and Disconnected stamps EndTime.
 */
using System;
using PbxConnector.Connector;
using Xunit;

namespace Tests
{
    public class PhoneCallTests
    {
        [Theory]
        [InlineData(CallState.Offering)]
        [InlineData(CallState.Proceeding)]
        [InlineData(CallState.Ringback)]
        public void ConnectedFromARingingStateSetsTheStart(CallState before)
        {
            // The test sets PrevCallState by hand, since it drives every transition itself.
            var call = new PhoneCall(Guid.NewGuid()) { PrevCallState = before };
            call.CallState = CallState.Connected;
            Assert.NotEqual(default(DateTime), call.StartTime);
        }

        [Fact]
        public void ResumingFromHoldKeepsTheStartAndHangingUpSetsTheEnd()
        {
            var call = new PhoneCall(Guid.NewGuid()) { PrevCallState = CallState.Offering };
            call.CallState = CallState.Connected;
            var start = call.StartTime;
            call.PrevCallState = CallState.Connected;
            call.CallState = CallState.OnHold;
            // The pause makes a fresh stamp on resume differ, so an equal StartTime proves it was
            // kept.
            System.Threading.Thread.Sleep(20);
            call.PrevCallState = CallState.OnHold;
            call.CallState = CallState.Connected;
            Assert.Equal(start, call.StartTime);
            Assert.Equal(default(DateTime), call.EndTime);

            call.CallState = CallState.Disconnected;
            Assert.True(call.EndTime >= start);
        }
    }
}
