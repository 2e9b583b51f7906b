/*
 * Contract for finding the last call for a phone number in a given call direction.
 */
using Connector = PbxConnector.Connector;

namespace TelsaTo.Services.Helpers
{
    public interface ICallHistoryService
    {
        SCall FindLastCallByPhoneAndDirection(string phone, Connector.CallDirection callDirection);
    }
}
