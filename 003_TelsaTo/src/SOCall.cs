/*
 * Adds the call control to the form this class works on, driven by the SOACTION row's VARCHAR02
 * field, which may hold several comma-separated numbers. When the actions option in S1Init.startup
 * is on, Initialize registers a VARCHAR02 change handler and inserts the control. AfterLocate
 * spreads the numbers over the menu, and the call button dials the field.
 */
using System;
using Lanrivo;
using System.Windows.Forms;
using TelsaTo;
using TelsaTo.Forms;


namespace TelsaTo
{
    [WorksOn("SOCALL")]
    public class SoCall : TXCode
    {
        private XTable calls;
        public static Button button;
        UserCallControl userCallControl;

        public override void AfterLocate()
        {
            button.Text = "Κάλεσε στο " + calls.Current["VARCHAR02"];
            // Parts are not trimmed, so "A, B" lists " B" with its leading space. An empty field
            // yields one empty part.
            string[] phones = (calls.Current["VARCHAR02"]).ToString().Split(new char[] { ',' });
            // All three entries are cleared first so that a shorter list leaves no numbers from
            // the previous record.
            userCallControl.cms.Items[0].Text = "";
            userCallControl.cms.Items[1].Text = "";
            userCallControl.cms.Items[2].Text = "";
            int i = 0;
            // The menu has three entries, so numbers past the third are not listed.
            foreach (string phone in phones)
            {
                if (i == userCallControl.cms.Items.Count) break;
                userCallControl.cms.Items[i].Text = phone;
                i++;
            }
        }

        public SoCall()
        {
            button = new Button();
            userCallControl = new UserCallControl();
            button.Text = "Call";
            button.Width = 12;
            button.Height = 65;
            userCallControl.callButton.Click += new EventHandler(Button_Click);
        }

        /// <summary>
        /// Dials the whole VARCHAR02 text, commas included, not a single entry picked from the
        /// menu; a blank value dials nothing.
        /// </summary>
        private void Button_Click(object sender, EventArgs e)
        {
            if (!String.IsNullOrWhiteSpace(calls.Current["VARCHAR02"].ToString()))
                Startup.s1.pbxConnector.MakeCall(calls.Current["VARCHAR02"].ToString());
        }

        private void NameChanged(object Sender, XEventArgs e)
        {
            string newname = string.Format("Name Changed to '{0}'", calls.Current["VARCHAR02"]);
            button.Text = "Κάλεσε στο " + calls.Current["VARCHAR02"];
        }

        public override void Initialize()
        {
            // There is no try here, so a null S1Init.startup or a failing call reaches the caller
            // instead of being swallowed.
            calls = this.XModule.GetTable("SOACTION");
            if (S1Init.startup.appValues.EnableCallBtnOnActions)
            {
                this.XModule.SetEvent("ON_SOACTION_VARCHAR02", new XEventDlg(this.NameChanged));
                this.XModule.InsertControl(userCallControl, "+PANEL(" + S1Init.startup.appValues.CallBtnPanelActions + ",make a call)");
            }
        }
    }
}
