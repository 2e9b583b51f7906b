/*
 * Shows the phone numbers of the trader referenced by the current SRVCARD row. When the SRVCARD
 * option in S1Init.startup is on, Initialize binds the table and inserts the control. AfterLocate
 * looks up that trader and copies three of its columns into the menu entries. No click handler is
 * attached in this class.
 */
using System;
using System.Linq;
using Lanrivo;
using System.Windows.Forms;
using TelsaTo;


namespace TelsaTo
{
    [WorksOn("SRVCARD")]
    public class Srvcard : TXCode
    {
        private XTable calls;
        public static Button button;
        TelsaTo.Forms.UserCallControl userCallControl;
        
        public Srvcard()
        {
            userCallControl = new TelsaTo.Forms.UserCallControl();
        }

        public override void Initialize()
        {
            try
            {
                calls = this.XModule.GetTable("SRVCARD");
                if (S1Init.startup.appValues.EnableCallBtnOnSrvCard)
                {
                    this.XModule.InsertControl(userCallControl, "+PANEL(" + S1Init.startup.appValues.CallBtnPanelSrvCard + ",make a call)");
                }
            }
            catch (Exception)
            {

            }
        }

        public override void AfterLocate()
        {
            // Errors are swallowed, leaving the entries as the previous record set them.
            try
            {
                String trdrsql = "Select phone01,phone02,fax from trdr where trdr=:1";
                // The TRDR value is bound to the :1 placeholder rather than written into the SQL
                // text. The query goes through S1Init.xSupport, so S1Init.Initialize must already
                // have run.
                XTable trdrs = S1Init.xSupport.GetSQLDataSet(trdrsql, new object[] { calls.Current["TRDR"] });
                // When no trader matches, all three entries are cleared so that no stale number
                // remains.
                if (trdrs.Count == 0)
                {
                    userCallControl.cms.Items[0].Text = String.Empty;
                    userCallControl.cms.Items[1].Text = String.Empty;
                    userCallControl.cms.Items[2].Text = String.Empty;
                    return;
                }

                // Row 0 is read at column positions 1, 2 and 3 for entries 0, 1 and 2 in turn.
                if (!String.IsNullOrEmpty(trdrs[0,1].ToString()))
                    userCallControl.cms.Items[0].Text = trdrs[0, 1].ToString();
                else
                    userCallControl.cms.Items[0].Text = "";

                if (!String.IsNullOrEmpty(trdrs[0, 2].ToString()))
                    userCallControl.cms.Items[1].Text = trdrs[0, 2].ToString();
                else
                    userCallControl.cms.Items[1].Text = "";

                if (!String.IsNullOrEmpty(trdrs[0, 3].ToString()))
                    userCallControl.cms.Items[2].Text = trdrs[0, 3].ToString();
                else
                    userCallControl.cms.Items[2].Text = "";
            }catch(Exception)
            {

            }
        }
    }
}
