/*
 * Gives the person form the same call control as customers, filled from the PRSN row's PHONE1,
 * PHONE2 and MOBILEPHONE fields. Initialize binds the PRSN table and inserts the control only when
 * the persons option in S1Init.startup is on. AfterLocate refreshes the menu, and either button
 * dials PHONE1.
 */
using System;
using Lanrivo;
using System.Windows.Forms;
using TelsaTo;
using TelsaTo.Forms;


namespace TelsaTo
{
    [WorksOn("PRSNOUT")]
    public class PSRN : TXCode
    {
        private XTable calls;
        public static Button button;
        UserCallControl userCallControl;

        public override void AfterLocate()
        {
            if (!String.IsNullOrEmpty(calls.Current["PHONE1"].ToString()))
                userCallControl.cms.Items[0].Text = calls.Current["PHONE1"].ToString();
            else
                userCallControl.cms.Items[0].Text = "";

            if (!String.IsNullOrEmpty(calls.Current["PHONE2"].ToString()))
                userCallControl.cms.Items[1].Text = calls.Current["PHONE2"].ToString();
            else
                userCallControl.cms.Items[1].Text = "";

            if (!String.IsNullOrEmpty(calls.Current["MOBILEPHONE"].ToString()))
                userCallControl.cms.Items[2].Text = calls.Current["MOBILEPHONE"].ToString();
            else
                userCallControl.cms.Items[2].Text = "";
        }

        /// <summary>
        /// There is no try here, so a failure while building the controls reaches the caller. Both
        /// the static button and the control's call button lead to the same dial handler.
        /// </summary>
        public PSRN()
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
            // Only PHONE1 is dialled; PHONE2 and the mobile number appear in the menu but are not
            // used here.
            if (!String.IsNullOrWhiteSpace(calls.Current["PHONE1"].ToString()))
                Startup.s1.pbxConnector.MakeCall(calls.Current["PHONE1"].ToString());
        }

        public override void Initialize()
        {
            try
            {
                calls = this.XModule.GetTable("PRSN");
                if (S1Init.startup.appValues.EnableCallBtnOnPersons)
                    this.XModule.InsertControl(userCallControl, "+PANEL(" + S1Init.startup.appValues.CallBtnPanelPersons + ",make a call)");
            }
            catch (Exception)
            {

            }
        }
    }
}
