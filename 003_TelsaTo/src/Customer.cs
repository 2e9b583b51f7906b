/*
 * Adds a call control to the customer form and keeps its three-entry menu in step with the current
 * TRDR row. The constructor builds the control and hooks its call button. Initialize binds TRDR
 * and, when the customer option in S1Init.startup is on, registers the PHONE1 change handler and
 * inserts the control. AfterLocate refreshes the menu.
 */
using System;
using Lanrivo;
using System.Windows.Forms;
using TelsaTo;
using TelsaTo.Forms;


namespace TelsaTo
{
    [WorksOn("CUSTOMER")]
    public class Customer : TXCode
    {
        private XTable calls;
        /// <summary>
        /// Static, so each new Customer replaces the one Button shared by all instances.
        /// </summary>
        public static Button button;
        UserCallControl userCallControl;

        public override void AfterLocate()
        {
            // Each entry is written even when blank, so a number from the previously located
            // record does not stay in the menu.
            if (!String.IsNullOrEmpty(calls.Current["PHONE01"].ToString()))
                userCallControl.cms.Items[0].Text = calls.Current["PHONE01"].ToString();
            else
                userCallControl.cms.Items[0].Text = "";

            if (!String.IsNullOrEmpty(calls.Current["PHONE02"].ToString()))
                userCallControl.cms.Items[1].Text = calls.Current["PHONE02"].ToString();
            else
                userCallControl.cms.Items[1].Text = "";

            if (!String.IsNullOrEmpty(calls.Current["FAX"].ToString()))
                userCallControl.cms.Items[2].Text = calls.Current["FAX"].ToString();
            else
                userCallControl.cms.Items[2].Text = "";
        }

        public Customer()
        {
            // A failure here is swallowed, which can leave button or userCallControl unset.
            try
            {
                button = new Button();
                userCallControl = new UserCallControl();
                button.Text = "Call";
                button.Width = 12;
                button.Height = 65;
                userCallControl.callButton.Click += new EventHandler(Button_Click);
            }
            catch (Exception)
            {
                
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            // Only phone01 is dialled, whichever menu entry is showing; a blank or whitespace-only
            // value places no call.
            if(!String.IsNullOrWhiteSpace(calls.Current["phone01"].ToString()))
                Startup.s1.pbxConnector.MakeCall(calls.Current["phone01"].ToString());
        }

        private void NameChanged(object Sender, XEventArgs e)
        {
            string newname = string.Format("Name Changed to '{0}'", calls.Current["phone01"]);
            button.Text = "Κάλεσε στο " + calls.Current["phone01"];
        }

        public override void Initialize()
        {
            try
            {
                calls = this.XModule.GetTable("TRDR");
                if (S1Init.startup.appValues.EnableCallBtnOnCustomers)
                {
                    this.XModule.SetEvent("ON_TRDR_PHONE1", new XEventDlg(this.NameChanged));
                    // With CallBtnPanelCustomers set to P, the layout string is "+PANEL(P,make a
                    // call)". Any exception, including a null S1Init.startup, is caught and the
                    // control is simply not added.
                    this.XModule.InsertControl(userCallControl, "+PANEL(" + S1Init.startup.appValues.CallBtnPanelCustomers + ",make a call)");
                }
            }
            catch (Exception)
            {

            }
        }
    }
}
