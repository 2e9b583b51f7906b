/*
 * Same call control as the SOCALL handler, also reading VARCHAR02 of the SOACTION table. The
 * constructor wires both the static button and the control's call button to one dial handler.
 * Inside a try, Initialize registers the VARCHAR02 change handler and inserts the control when the
 * actions option is on. AfterLocate fills the menu.
 */
using System;
using Lanrivo;
using System.Windows.Forms;
using TelsaTo;
using TelsaTo.Forms;


namespace TelsaTo
{
    [WorksOn("SOTASK")]
    public class SoTASK : TXCode
    {
        private XTable calls;
        public static Button button;
        UserCallControl userCallControl;

        public override void AfterLocate()
        {
            // button is static and replaced by each new SoTASK, so this label goes to the most
            // recently built one.
            button.Text = "Κάλεσε στο " + calls.Current["VARCHAR02"];
            // Comma-separated numbers fill the menu in order; at most three fit, e.g. "A,B" fills
            // entries one and two, and numbers past the third are not listed.
            string[] phones = (calls.Current["VARCHAR02"]).ToString().Split(new char[] { ',' });
            userCallControl.cms.Items[0].Text = "";
            userCallControl.cms.Items[1].Text = "";
            userCallControl.cms.Items[2].Text = "";
            int i = 0;
            foreach (string phone in phones)
            {
                if (i == userCallControl.cms.Items.Count) break;
                userCallControl.cms.Items[i].Text = phone;
                i++;
            }
        }

        public SoTASK()
        {
            button = new Button();
            userCallControl = new UserCallControl();
            button.Text = "Call";
            button.Width = 12;
            button.Height = 65;
            button.Click += new EventHandler(Button_Click);
            userCallControl.callButton.Click += new EventHandler(Button_Click);
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // Dials the whole VARCHAR02 text, commas included; whitespace-only text places no
            // call.
            if(!String.IsNullOrWhiteSpace(calls.Current["VARCHAR02"].ToString()))
                Startup.s1.pbxConnector.MakeCall(calls.Current["VARCHAR02"].ToString());
        }

        private void NameChanged(object Sender, XEventArgs e)
        {
            string newname = string.Format("Name Changed to '{0}'", calls.Current["VARCHAR02"]);
            // Runs on the VARCHAR02 change event registered in Initialize and relabels the static
            // button with the new value.
            button.Text = "Κάλεσε στο " + calls.Current["VARCHAR02"];
        }

        public override void Initialize()
        {
            try
            {
                calls = this.XModule.GetTable("SOACTION");
                if (S1Init.startup.appValues.EnableCallBtnOnActions)
                {
                    this.XModule.SetEvent("ON_SOACTION_VARCHAR02", new XEventDlg(this.NameChanged));
                    this.XModule.InsertControl(userCallControl, "+PANEL(" + S1Init.startup.appValues.CallBtnPanelActions + ",make a call)");
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
