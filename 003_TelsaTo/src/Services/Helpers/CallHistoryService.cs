/*
 * Finds a past call in the soaction table by phone and call direction and maps the first returned
 * row into an SCall, using the XSupport taken from Startup.s1 at construction.
 */
namespace TelsaTo.Services.Helpers
{
    using Lanrivo;
    using PbxConnector.Connector;
    using System.Windows;

    

    public class CallHistoryService : ICallHistoryService
    {
        private XSupport xSupport;
        public CallHistoryService() {
            xSupport = Startup.s1.XSupport;
        }

        public SCall FindLastCallByPhoneAndDirection(string phone, PbxConnector.Connector.CallDirection callDirection)
        {
            // The phone is wrapped as "%phone%" so any VARCHAR02 containing it matches, and
            // ACTTYPE is compared with the enum's integer value.
            XTable ClosedCalls = xSupport.GetSQLDataSet("select * from soaction where VARCHAR02 like :1 and ACTTYPE=:2", "%" + phone + "%", (int)callDirection);
            
            // Returned as an empty SCall, never null, when nothing matches.
            SCall result = new SCall();
            if (ClosedCalls.Count > 0)
            {
                result.Dir = (int)callDirection;
                result.Subject = ClosedCalls[0, "COMMENTS"].ToString();
                result.Remarks = ClosedCalls[0, "REMARKS"].ToString();
                result.TraderName = ClosedCalls[0, "VARCHAR01"].ToString();
                result.TraderPhone = ClosedCalls[0, "VARCHAR02"].ToString();
                result.Actor = ClosedCalls[0, "ORDEREDBY"].ToString().ToInt();
            }
            
            return result;
        }
    }
}
