/*
 * Dialog that records a new contact for the phone number of the call shown in a Monitor window. OK
 * creates a PRSNOUT record, optionally linked to a trader, then relabels the monitor if it still
 * shows the same call, and opens the new record. The form places itself near the lower right of
 * the rightmost screen.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;

namespace TelsaTo
{
    public partial class FrmAddContact : Form
    {
        private Startup _s;
        private string _phone;
        private int _personOrTrader;
        private Monitor _monitor;
        /// <summary>
        /// Captured at construction so that a later call replacing the monitor's _sCall is not
        /// relabelled with this contact.
        /// </summary>
        private int _callID;
        public FrmAddContact(Startup s1Init, string phone, int personOrTrader,Monitor monitor)
        {
            InitializeComponent();
            _s = s1Init;
            _phone = phone;
            _personOrTrader = personOrTrader;
            _monitor = monitor;
            _callID = monitor._sCall.CallID;
        }

        private void buttonΟΚ_Click(object sender, EventArgs e)
        {
            try
            {
                // First name and surname are both required; the mobile number is optional.
                if (string.IsNullOrWhiteSpace(textBoxName.Text) || string.IsNullOrWhiteSpace(textBoxSurName.Text))
                    throw new Exception("Δεν υπάρχουνε περιγραφές στα ονόματα");

                //Create module instance
                Lanrivo.XModule PRSNOUT = _s.XSupport.CreateModule("PRSNOUT");

                Lanrivo.XTable TRDPRSNOUT = PRSNOUT.GetTable("TRDPRSNOUT");
                Lanrivo.XTable _PRSNOUT = PRSNOUT.GetTable("PRSNOUT");

                // A new record is started before the row is inserted and filled, and PostData's
                // result is parsed as the new record's id.
                PRSNOUT.InsertData(true);
                _PRSNOUT.Current.Insert();
                _PRSNOUT.Current["PHONE1"] = _phone;
                _PRSNOUT.Current["NAME2"] = textBoxName.Text;
                _PRSNOUT.Current["NAME"] = textBoxSurName.Text;

                if (!string.IsNullOrWhiteSpace(textBoxMobile.Text)) _PRSNOUT.Current["MOBILEPHONE"] = textBoxMobile.Text;

                // The trader link is set only for a positive id, so 0 leaves the contact unlinked.
                if (_personOrTrader > 0) TRDPRSNOUT.Current["TRDR"] = _personOrTrader;

                _PRSNOUT.Current.Post();

                int trdr = int.Parse(PRSNOUT.PostData().ToString());

                if (_monitor.Visible && _callID == _monitor._sCall.CallID)
                {
                    _monitor._sCall.TraderName = textBoxName.Text + " " + textBoxSurName.Text;
                    _monitor.lblTrader.Text = _monitor._sCall.TraderPhone + "\n" + _monitor._sCall.TraderName;
                    _monitor._traderOrPersonID = trdr;
                    _monitor.sCall.TraderType = TradersSodType.Επαφές;
                }



                // For id 42 the command is "PRSNOUT[AUTOLOCATE=42,STYLE=MODELESS]".
                string strCommand = "PRSNOUT" + "[AUTOLOCATE=" + trdr + ",STYLE=MODELESS]";

                int res = _s.XSupport.ExecS1Command(strCommand, null);

                // The form closes once the save succeeded; after an error it stays open, keeping
                // what was typed, so that it can be corrected.
                Close();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        private void FrmAddContact_Load(object sender, EventArgs e)
        {
            System.Windows.Forms.Screen s1Srcreen = Screen.AllScreens[0];

            foreach (Screen a in Screen.AllScreens)
            {

                // Keeps the screen whose working area reaches furthest right.
                if (a.WorkingArea.Right > s1Srcreen.WorkingArea.Right) s1Srcreen = a;
            }

            //Position this window according to their positions
            Left = s1Srcreen.WorkingArea.Right - this.Width;
            // The bottom edge sits one form height above the working-area bottom: with Bottom 1040
            // and Height 300, Top is 440.
            Top = s1Srcreen.WorkingArea.Bottom - this.Height * 2;



        }

        /// <summary>
        /// Return moves focus from name to surname to mobile to OK.
        /// </summary>
        private void textBoxName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                textBoxSurName.Select();
        }

        private void textBoxSurName_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                textBoxMobile.Select();
        }

        private void textBoxMobile_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
                buttonΟΚ.Select();
        }
    }
}
