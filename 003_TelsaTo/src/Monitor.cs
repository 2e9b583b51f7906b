/*
 * Shows a borderless, topmost popup for one phone call, placed in the lower-right corner of a
 * chosen screen and stacked upward by call index. Assigning sCall fills the labels and the traders
 * grid and starts a one-second timer. Text changes on lblLineStatus decide visibility, and the
 * text Idle resets the popup and drops the call. Clicking a grid row makes that trader the
 * default, which sets _traderOrPersonID and the call's trader type; the context-menu handlers
 * build command strings from these and pass them to s.XSupport.ExecS1Command. Double-clicking the
 * status or timer label copies call-state histories from s.pbxConnector to the clipboard.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaTo.Services.S1Data;
using Newtonsoft.Json;
using PbxConnector.Connector;
using TelsaTo.Forms;

namespace TelsaTo
{
    public class Monitor : Form
    {
        //crm variables
        public int _traderOrPersonID { get; set; }

        /// <summary>
        /// lblLineStatus_TextChanged sets this back to null when the status becomes Idle, so
        /// handlers that read the call after that need a new assignment first.
        /// </summary>
        public SCall _sCall;
        public SCall sCall
        {
            get { return _sCall; }
            set
            {
                if (_sCall == null)
                {
                    _sCall = new SCall();
                }
                else
                {
                    _sCall = value;
                    // This branch stores the assigned call, marks it active and enables
                    // Durationtimer, which from then on adds one to duration each second.
                    lblWarning.BackColor = Color.White;
                    lblWarning.ForeColor = Color.Red;
                    _sCall.IsActiveCall = true;
                    lblTrader.Text = _sCall.TraderPhone + "\n" + _sCall.TraderName;
                    // A balance is shown only when there is at least one trader and the one marked
                    // TheDefault has a nonzero balance; for example, 125.5 becomes "125.5€". A
                    // zero balance leaves the previous label text in place. FirstOrDefault returns
                    // null when no trader is marked, so a non-empty Traders list needs a default.
                    if (_sCall.Traders.Count > 0 && _sCall.Traders.FirstOrDefault(c => c.TheDefault).Balance != 0)
                        lblBalance.Text = _sCall.Traders.FirstOrDefault(c => c.TheDefault).Balance.ToString() + "€";
                    Durationtimer.Enabled = true;

                    if (_sCall.PrevState == "OnHold" && _sCall.PrevState == "Connected")
                        duration = 0;

                    if (_sCall.Traders.Count > 0)
                    {
                        // Shows the Warning of the first trader whose Warning is not the empty
                        // string, or clears the label when none has one.
                        lblWarning.Text = _sCall.Traders.FirstOrDefault(c => c.Warning != "") != null ?
                            _sCall.Traders.FirstOrDefault(c => c.Warning != "").Warning : "";
                        // While the call's type is still Άγνωστο, the default trader decides the
                        // type and id through AssignDefaultSodType.
                        if (sCall.TraderType == TradersSodType.Άγνωστο)
                        {
                            AssignDefaultSodType(sCall.Traders.Find(c => c.TheDefault == true));

                        }

                        // The grid is rebound on every assignment. Until a row click sets
                        // SelectionHasMade, the automatic selection is cleared; after that the
                        // grid keeps its selection across later assignments.
                        S1Helper.FillDataGrid(dataGridViewTraders, _sCall.Traders);
                        if (!_sCall.SelectionHasMade)
                            dataGridViewTraders.ClearSelection();
                    }

                    // Writing the status fires lblLineStatus_TextChanged, which shows a hidden
                    // form and resets everything when the text is Idle.
                    lblLineStatus.Text = _sCall.CallState.ToString();
                }
            }
        }

        /// <summary>
        /// Maps the trader's type to the id the command handlers use and copies the name, branch
        /// and type onto _sCall, so _sCall must not be null. The TraderType assignment after the
        /// switch replaces any value set inside it, so the call always ends with
        /// trader.tradersSodType. For example, an Επαφές trader with Prsn 31 gives
        /// _traderOrPersonID 31.
        /// </summary>
        private void AssignDefaultSodType(Trader trader)
        {
            switch (trader.tradersSodType)
            {
                case TradersSodType.Πελάτες:
                    _traderOrPersonID = trader.Trdr;
                    break;
                case TradersSodType.Προμηθευτές:
                    _traderOrPersonID = trader.Trdr;
                    break;
                case TradersSodType.Χρεωστές:
                    _traderOrPersonID = trader.Trdr;
                    break;
                case TradersSodType.Πιστωτές:
                    _traderOrPersonID = trader.Trdr;
                    break;
                case TradersSodType.Επαφές:
                    _traderOrPersonID = trader.Prsn;
                    break;
                case TradersSodType.Drafts:
                    _traderOrPersonID = trader.Prsn;
                    break;
                case TradersSodType.Εσωτερικό:
                    _traderOrPersonID = 0;
                    _sCall.TraderType = TradersSodType.Εσωτερικό;
                    break;
                default:
                    _traderOrPersonID = 0;
                    _sCall.TraderType = TradersSodType.Άγνωστο;
                    break;
            }
            // Shows the chosen trader's phone and name on two lines, replacing what the sCall
            // setter wrote.
            lblTrader.Text = trader.Phone + "\n" + trader.name;
            _sCall.TraderName = trader.name;
            _sCall.Branch = trader.BranchId;
            _sCall.TraderType = trader.tradersSodType;
        }

        /// <summary>
        /// Elapsed seconds of the call. It is reset to 0 in the constructor and when the status
        /// turns Idle.
        /// </summary>
        public int duration;

        /// <summary>
        /// Runs every 1000 ms while Durationtimer is enabled and formats duration as hh:mm:ss; for
        /// example, 3725 seconds gives 01:02:05. A Disconnected status hides the form and is
        /// replaced by Idle, which fires the reset in lblLineStatus_TextChanged. A status that is
        /// already Idle changes no text, so it only hides the form.
        /// </summary>
        private void Durationtimer_Tick(object sender, EventArgs e)
        {
            duration++;
            lblTimer.Visible = true;
            TimeSpan dur = TimeSpan.FromSeconds(duration);
            string displayStr = dur.ToString(@"hh\:mm\:ss");
            // Compares the label text, so this relies on the status label holding exactly these
            // strings.
            if (lblLineStatus.Text == "Disconnected" || lblLineStatus.Text == "Idle")
            {
                this.Hide();
                lblLineStatus.Text = "Idle";
            }
            lblTimer.Text = displayStr;
        }
       

        /// <summary>
        /// Aligns the right edge with the working area of the chosen screen and stacks popups
        /// upward by _callIndex. For a form 202 pixels high with index 1, Top is Bottom minus 409
        /// (202 * 2 + 5). _screenMonitor must be a valid index into Screen.AllScreens, or the
        /// lookup throws.
        /// </summary>
        private void PlaceLowerRight()
        {
            Screen rightmost = Screen.AllScreens[_screenMonitor];


            this.Left = rightmost.WorkingArea.Right - this.Width;
            this.Top = rightmost.WorkingArea.Bottom - (this.Height * (_callIndex + 1) + 5);
        }

        /// <summary>
        /// Extended window style bit that CreateParams adds, so the window is created above
        /// non-topmost windows.
        /// </summary>
        private const int WS_EX_TOPMOST = 0x00000008;

        /// <summary>
        /// Showing the popup does not take focus from the window the user is working in.
        /// </summary>
        protected override bool ShowWithoutActivation => true;

        protected override CreateParams CreateParams
        {
            get
            {
                var createParams = base.CreateParams;
                createParams.ExStyle |= WS_EX_TOPMOST;
                return createParams;
            }
        }
        /// <summary>
        /// The Startup passed to the constructor. It supplies XSupport, Company, appValues, notify,
        /// pbxConnector and callEventList to the handlers.
        /// </summary>
        private Startup s;
        /// <summary>
        /// Trader type of the last grid row that was left-clicked. Several handlers accept it as an
        /// alternative to the call's TraderType, and the Idle reset does not clear it.
        /// </summary>
        private TradersSodType _lastLabelClick;
        /// <summary>
        /// Position of this popup in the upward stack computed by PlaceLowerRight.
        /// </summary>
        private int _callIndex;
        private int _screenMonitor;
        /// <summary>
        /// Icon built from the msg resource in the constructor and drawn in the row headers of
        /// tagged rows.
        /// </summary>
        private Icon msg;
        public Label lblTrader;
        public Label lblLineStatus;

        private ContextMenuStrip cxtContact;
        private ToolStripMenuItem OpenContact;
        private ToolStripMenuItem FinanceCustomer;
        private Button btnMinimize;
        private ToolStripMenuItem CrmNewCall;
        private Label lblTimer;
        public System.Windows.Forms.Timer Durationtimer;
        private ToolStripMenuItem AddNewContactToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem InSideTaskToolStripMenuItem;
        private ToolStripMenuItem OutSideTaskToolStripMenuItem;
        private Label lblBalance;
        private ToolStripMenuItem ToolStripMenuItemNewCustomerOrder;
        public Label lblWarning;
        private ComboBox cboActStatus;
        private ToolStripMenuItem toolStripMenuItemOrderList;
        private ToolStripMenuItem EditCallToolStripMenuItem;
        public DataGridView dataGridViewTraders;
        private ToolStripMenuItem toolStripMenuAnyDesk;
        public ComboBox cboActor;
        private ToolStripMenuItem ItemSalesByCustomerCmd;
        private ToolStripMenuItem toolStripMenuRefJobs;
        private Button btnKillCall;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// InitializeComponent must run before the labels are set because it creates them, and
        /// _screenMonitor must be set before PlaceLowerRight reads it. obj is cast with as, so a
        /// non-Startup argument leaves s null and any handler that uses s throws. Setting
        /// lblLineStatus.Text fires lblLineStatus_TextChanged, which shows the form.
        /// </summary>
        public Monitor(string msg1, string msg2, object obj, int CallIndex, int screenMonitor)
        {
            _callIndex = CallIndex;
            InitializeComponent();
            lblTrader.Text = msg1;
            lblLineStatus.Text = msg2;
            this.s = obj as Startup;
            this.duration = 0;
            _screenMonitor = screenMonitor;
            Bitmap bmp = new Bitmap(Properties.Resources.msg);
            msg = Icon.FromHandle(bmp.GetHicon());
            PlaceLowerRight();
        }
        private void Monitor_Load(object sender, EventArgs e)
        {
           
        }

        /// <summary>
        /// Queries the code for the id and s.Company through the :1 and :2 parameters and returns
        /// traders[0,1] of the result, or the empty string when no row matches. The sales and
        /// statement handlers use it to build their filters.
        /// </summary>
        public string GetTraderCode(int traderId)
        {
            Lanrivo.XTable traders = s.XSupport.GetSQLDataSet($@"SELECT code FROM trdr where trdr=:1 and company=:2", new object[] { traderId, s.Company });

            if (traders.Count > 0)
                return traders[0,1].ToString();
            return "";
        }




        /// <summary>
        /// Acts as the popup's state switch. Any text change shows a hidden form. The text Idle
        /// clears the labels, stops and hides the timer, hides the form, marks the call inactive,
        /// unbinds the grid, empties both dynamic submenus and drops _sCall.
        /// </summary>
        private void lblLineStatus_TextChanged(object sender, EventArgs e)
        {

            //Μόλις έρθει κλήση τον κάνουμε οπτικό ____________________________________
            if (!this.Visible)
            {
                this.Show();
            }

            //Αν δεν υπάρχει κλήση κρύβουμε τον monitor _______________________________
            if (lblLineStatus.Text == "Idle")
            {
                lblTrader.Text = "";
                duration = 0;
                lblTimer.Visible = false;
                Durationtimer.Enabled = false;
                this.Visible = false;
                lblBalance.Text = "";
                lblWarning.Text = "";
                // The null check covers an Idle status set before any call was assigned, for
                // example through the constructor's msg2.
                if (_sCall != null)
                    _sCall.IsActiveCall = false;
                dataGridViewTraders.DataSource = null;
                // After this, the next sCall assignment finds _sCall null and goes through the
                // setter's first branch.
                _sCall = null;
                toolStripMenuRefJobs.DropDownItems.Clear();
                toolStripMenuAnyDesk.DropDownItems.Clear();
            }
        }


        #region Crm
        private void InSideTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The inside and outside task handlers differ only in the series and object name they
            // take from s.appValues.
            CreateNewTask(s.appValues.CrmTaskIncomingSeries, s.appValues.InsideObj);
        }

        private void OutSideTaskToolStripMenuItem_Click(object sender, EventArgs e)
        {
            CreateNewTask(s.appValues.CrmTaskOutgoingSeries, s.appValues.OutsideObj);
        }

        /// <summary>
        /// Builds a command for obj with AUTOEXEC=2 and STYLE=MODELESS. FORCEVALUES joins the
        /// series to TRDPRSN for contacts, or to TRDR for Πελάτες and Χρεωστές, both filled with
        /// _traderOrPersonID. Other types send nothing. Any exception is shown as a balloon tip on
        /// s.notify.
        /// </summary>
        private void CreateNewTask(string series, string obj)
        {
            try
            {

                // A contact row click takes priority over the call's type. For example, TraderType
                // Πελάτες with _lastLabelClick Επαφές sends TRDPRSN, not TRDR.
                if (sCall.TraderType == TradersSodType.Επαφές || this._lastLabelClick == TradersSodType.Επαφές)
                {
                    string mycmd = obj + @"[AUTOEXEC=2,FORCEVALUES=TRDPRSN:" + _traderOrPersonID + @" ? SERIES:" + series + @",STYLE=MODELESS]";

                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                else if (sCall.TraderType == TradersSodType.Πελάτες)
                {
                    string mycmd = obj + @"[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:" + series + @",STYLE=MODELESS]";

                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                else if (sCall.TraderType == TradersSodType.Χρεωστές)
                {
                    string mycmd = obj + @"[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:" + series + @",STYLE=MODELESS]";

                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
            }
            catch (Exception ex)
            {
                s.notify.ShowBalloonTip(100, "Error", ex.Message, ToolTipIcon.Info);
            }

        }

        private void AddNewContactToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Presets PHONE1 with the call's phone number, whatever the trader type.
            string mycmd = @"PRSNOUT[AUTOEXEC=2,FORCEVALUES=PHONE1:" + sCall.TraderPhone + @",STYLE=MODELESS]";
            int ok = s.XSupport.ExecS1Command(mycmd, null);

            if (_lastLabelClick == TradersSodType.Επαφές)
            {
            }
        }
        private void NewContactRefToolStripMenuItem_Click(object sender, EventArgs e)
        {
        }
        private void UpdContacttoolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Filters PRSNOUT by PRSN using _traderOrPersonID, which holds a person id only after
            // a contact or draft became the default.
            string mycmd = @"PRSNOUT[AUTOEXEC=2,FORCEFILTERS=PRSN:" + _traderOrPersonID + @",STYLE=MODELESS]";
            int ok = s.XSupport.ExecS1Command(mycmd, null);
        }
        /// <summary>
        /// Opens the record matching the call's type with AUTOLOCATE set to _traderOrPersonID. The
        /// checks are separate ifs, but at most one matches because TraderType holds a single
        /// value. Drafts, Εσωτερικό and Άγνωστο open nothing.
        /// </summary>
        private void OpenContact_Click(object sender, EventArgs e)
        {
            try
            {
                if (sCall.TraderType == TradersSodType.Επαφές)
                {
                    string mycmd = @"PRSNOUT[AUTOLOCATE=" + _traderOrPersonID + @",STYLE=MODELESS]";
                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                if (sCall.TraderType == TradersSodType.Πελάτες)
                {
                    string mycmd = @"CUSTOMER[AUTOLOCATE=" + _traderOrPersonID + @",STYLE=MODELESS]";
                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                if (sCall.TraderType == TradersSodType.Προμηθευτές)
                {
                    string mycmd = @"supplier[AUTOLOCATE=" + _traderOrPersonID + @",STYLE=MODELESS]";
                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                if (sCall.TraderType == TradersSodType.Χρεωστές)
                {
                    string mycmd = @"DEBTOR[AUTOLOCATE=" + _traderOrPersonID + @",STYLE=MODELESS]";
                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
                if (sCall.TraderType == TradersSodType.Πιστωτές)
                {
                    string mycmd = @"CREDITOR[AUTOLOCATE=" + _traderOrPersonID + @",STYLE=MODELESS]";
                    int ok = s.XSupport.ExecS1Command(mycmd, null);
                }
            }
            catch (Exception ex)
            {
                s.notify.ShowBalloonTip(100, "Error Καταχώρηση κλήσης", ex.Message, ToolTipIcon.Info);
            }
        }

        /// <summary>
        /// Same shape as CreateNewTask, but it uses appValues.CrmCallObj and series 1001 written
        /// into the string, and it ignores _lastLabelClick. Types other than Επαφές, Πελάτες and
        /// Χρεωστές put the phone number into VARCHAR02 instead of an id. It has no try/catch, so
        /// an exception from ExecS1Command reaches the menu click.
        /// </summary>
        private void CrmNewCall_Click(object sender, EventArgs e)
        {

            if (sCall.TraderType == TradersSodType.Επαφές)
            {
                string mycmd = s.appValues.CrmCallObj + @"[AUTOEXEC=2,FORCEVALUES=TRDPRSN:" + _traderOrPersonID + @" ? SERIES:1001,STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
            else if (sCall.TraderType == TradersSodType.Πελάτες)
            {
                string mycmd = s.appValues.CrmCallObj + @"[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:1001,STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
            else if (sCall.TraderType == TradersSodType.Χρεωστές)
            {
                string mycmd = s.appValues.CrmCallObj + @"[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:1001,STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
            else
            {
                string mycmd = s.appValues.CrmCallObj +@"[AUTOEXEC=2,FORCEVALUES=VARCHAR02:" + sCall.TraderPhone +@"?SERIES:1001,STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }

        }
        #endregion 

        /// <summary>
        /// Opens the list named lista with AUTOEXEC=1, filtered by TRDR. It acts only for
        /// customers, decided by the call type or by the last clicked row.
        /// </summary>
        private void OpenSalDocList(string lista)
        {
            if (sCall.TraderType == TradersSodType.Πελάτες || _lastLabelClick == TradersSodType.Πελάτες)
            {
                string mycmd = @"SALDOC[LIST=" + lista + @",AUTOEXEC=1,FORCEFILTERS=TRDR:" + _traderOrPersonID + ",STYLE=MODELESS]";

                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
        }
        /// <summary>
        /// Customers get a SALDOC and suppliers a PURDOC, each preset with TRDR and the given
        /// series. The two checks are independent ifs, not else-if.
        /// </summary>
        private void CreateNewSaldoc(string series)
        {
            if (sCall.TraderType == TradersSodType.Πελάτες || _lastLabelClick == TradersSodType.Πελάτες)
            {
                string mycmd = @"SALDOC[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:" + series + @",STYLE=MODELESS]";

                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
            if (sCall.TraderType == TradersSodType.Προμηθευτές)
            {
                string mycmd = @"PURDOC[AUTOEXEC=2,FORCEVALUES=TRDR:" + _traderOrPersonID + @" ? SERIES:" + series + @",STYLE=MODELESS]";

                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
        }

        /// <summary>
        /// Rebuilds the related-jobs submenu with one item per TraderRefJob, labelled with FinCode,
        /// an arrow, the short date of TrnData and the Comment. Each item keeps its job in Tag for
        /// RefJob_Click. An exception while building hides the submenu and leaves any items already
        /// added.
        /// </summary>
        private void CreateRefJobsToolStrip(Trader trader)
        {
                 try
                 {
                    toolStripMenuRefJobs.DropDown.Items.Clear();
                    toolStripMenuRefJobs.Visible = true;
                    for (int i = 0; i < trader.TraderRefJobs.Count; i++)
                    {
                        var menuRefJobsItem = toolStripMenuRefJobs.DropDown.Items.Add(trader.TraderRefJobs[i].FinCode + " -> "
                        + trader.TraderRefJobs[i].TrnData.ToShortDateString() +" "+ trader.TraderRefJobs[i].Comment);
                        menuRefJobsItem.Tag = trader.TraderRefJobs[i];
                        menuRefJobsItem.Click += new EventHandler(RefJob_Click);
                    }
                 }
                 catch (Exception)
                 {
                    toolStripMenuRefJobs.Visible = false;
                 }
        }

        /// <summary>
        /// Reads the job back from Tag and locates its record. For example, Object X and ObjId 42
        /// give "X[AUTOLOCATE=42,STYLE=MODELESS]".
        /// </summary>
        private void RefJob_Click(object sender, EventArgs e)
        {
            TraderRefJob rj = (TraderRefJob)((ToolStripMenuItem)sender).Tag;
            string mycmd = String.Format("{0}[AUTOLOCATE={1},STYLE=MODELESS]",rj.Object,rj.ObjId); 
            int ok = s.XSupport.ExecS1Command(mycmd, null);
        }

        /// <summary>
        /// Rebuilds the submenu from CCCADID rows for the default trader's Trdr and the company.
        /// Each item's text is ANYDESKID, a dash, then NAME, and Anydesk_Click parses the id back
        /// out of that text. If no trader is marked default, Find returns null, reading Trdr
        /// throws, and the catch hides the submenu.
        /// </summary>
        private void CreateAnyDeskToolStrip()
        {
            try
            {

                toolStripMenuAnyDesk.DropDown.Items.Clear();
                toolStripMenuAnyDesk.Visible = true;
                Lanrivo.XTable anyDesk = s.XSupport.GetSQLDataSet($@"SELECT ANYDESKID,NAME FROM CCCADID WHERE trdr=:1 and company=:2"
                    , new object[] { _sCall.Traders.Find(t => t.TheDefault == true).Trdr, s.Company });
                if (anyDesk.Count > 0)
                {
                    for (int i = 0; i < anyDesk.Count; i++)
                    {
                        ToolStripItem menu = toolStripMenuAnyDesk.DropDown.Items.Add(anyDesk[i, "ANYDESKID"].ToString() + "-" + anyDesk[i, "NAME"].ToString());
                        menu.Click += new System.EventHandler(Anydesk_Click);
                    }
                }
            }
            catch (Exception)
            {
                toolStripMenuAnyDesk.Visible = false;
            }
        }



        /// <summary>
        /// Starts the executable at the fixed path, passing the text before the first '-' as its
        /// argument. A ToolStripItem's ToString returns its Text, so an item "123-Desk" passes
        /// "123"; an id that itself contains '-' is cut at that dash. Failures, such as a missing
        /// file, appear as a balloon tip.
        /// </summary>
        private void Anydesk_Click(object sender, EventArgs e)
        {
            try
            {
                string anydesk = @"C://Program Files (x86)//AnyDesk//ANYDESK.EXE";
                Process process = Process.Start(anydesk, sender.ToString().Split('-')[0]);
            }
            catch (Exception ex)
            {
                s.notify.ShowBalloonTip(100, "Error", ex.Message, ToolTipIcon.Info);
            }
        }
        /// <summary>
        /// Runs when the context menu opens or closes and recomputes which items are enabled from
        /// the current call. Εσωτερικό disables the whole menu. The other items are all enabled
        /// first and then narrowed by the unknown-name and contact rules below. With no call held
        /// it returns early and keeps the last state. Exceptions are appended to the text of
        /// Startup.s1.formDebug.
        /// </summary>
        private void cxtContact_VisibleChanged(object sender, EventArgs e)
        {
            if (_sCall == null)
                return;
            try
            {
                if (_sCall.TraderType == TradersSodType.Εσωτερικό)
                {
                    cxtContact.Enabled = false;
                }
                else
                {
                    cxtContact.Enabled = true;
                }

                this.OpenContact.Enabled = true;
                this.CrmNewCall.Enabled = true;
                this.InSideTaskToolStripMenuItem.Enabled = true;
                this.OutSideTaskToolStripMenuItem.Enabled = true;
                this.AddNewContactToolStripMenuItem.Enabled = true;
                this.FinanceCustomer.Enabled = true;
                this.ToolStripMenuItemNewCustomerOrder.Enabled = true;
                this.toolStripMenuItemOrderList.Enabled = true;

                // Unknown callers are detected by exact comparison of the name text, not by
                // TraderType.
                if (_sCall.TraderName == "Αγνωστος")
                {
                    OpenContact.Enabled = false;
                    CrmNewCall.Enabled = true;
                    InSideTaskToolStripMenuItem.Enabled = false;
                    OutSideTaskToolStripMenuItem.Enabled = false;
                    AddNewContactToolStripMenuItem.Enabled = true;
                    FinanceCustomer.Enabled = false;
                    toolStripMenuItemOrderList.Enabled = false;
                }
                if (_sCall.TraderName != "Αγνωστος" && _lastLabelClick == TradersSodType.Πελάτες)
                {
                    FinanceCustomer.Enabled = true;
                    ToolStripMenuItemNewCustomerOrder.Enabled = true;
                    toolStripMenuItemOrderList.Enabled = true;
                }
                if (_sCall.TraderName != "Αγνωστος" && _lastLabelClick == TradersSodType.Επαφές)
                {
                    FinanceCustomer.Enabled = false;
                }

                // A contact selection disables adding a new contact, even for an unknown name
                // where the line above enabled it.
                if (_lastLabelClick == TradersSodType.Επαφές)
                {
                    AddNewContactToolStripMenuItem.Enabled = false;
                }
            }
            catch (Exception ex)
            {
                Startup.s1.formDebug.Text = Startup.s1.formDebug.Text + ex.Message;
            }
        }

        /// <summary>
        /// A left click on a row makes that row's trader the only default and refreshes everything
        /// derived from it. Clicks outside any row (RowIndex -1) are ignored. Grid column 2 holds
        /// the type, column 0 the name, and columns 3 and 4 ids; SelectedTraderID takes column 4
        /// unless it is 0. For example, 15 and 0 give 15, while 15 and 7 give 7.
        /// </summary>
        private void dataGridViewTraders_MouseClick(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                int currentMouseOverRow = dataGridViewTraders.HitTest(e.X, e.Y).RowIndex;
                if (currentMouseOverRow == -1)
                    return;
                _lastLabelClick = (TradersSodType)dataGridViewTraders[2, currentMouseOverRow].Value;
                _sCall.TraderType = _lastLabelClick;
                // ToList forces the Select, whose side effect clears TheDefault on every trader,
                // so exactly one is marked after the next line.
                _sCall.Traders.Select(c => { c.TheDefault = false; return c; }).ToList();
                // Indexes Traders by the grid row index, so the grid rows must stay in the same
                // order as _sCall.Traders.
                _sCall.Traders[dataGridViewTraders[2, currentMouseOverRow].RowIndex].TheDefault = true;
                _sCall.TraderName = dataGridViewTraders[0, currentMouseOverRow].Value.ToString();

                // Runs after the default flag has moved, so AssignDefaultSodType sees the clicked
                // trader and sets _traderOrPersonID from it.
                AssignDefaultSodType(sCall.Traders.Find(c => c.TheDefault == true));
                _sCall.SelectedTraderID = (int)dataGridViewTraders[4, currentMouseOverRow].Value == 0 ? (int)dataGridViewTraders[3, currentMouseOverRow].Value : (int)dataGridViewTraders[4, currentMouseOverRow].Value;
                if (_sCall.Traders.FirstOrDefault(c => c.TheDefault).Balance != 0)
                {
                    this.lblBalance.Text = _sCall.Traders.FirstOrDefault(c => c.TheDefault).Balance.ToString() + "€";
                }
                else
                {
                    this.lblBalance.Text = "";
                }
                _sCall.SelectionHasMade = true;
                // Both submenus are rebuilt for the new default trader. An empty related-jobs list
                // clears the old items instead.
                CreateAnyDeskToolStrip();
                Trader tradersel = sCall.Traders.Find(t => t.TheDefault == true);
                if (tradersel.TraderRefJobs.Count > 0)
                {
                    CreateRefJobsToolStrip(tradersel);
                }
                else
                    toolStripMenuRefJobs.DropDownItems.Clear();
                if (tradersel.ForeColorVal != 0)
                {

                }
            }
        }

        private void dataGridViewTraders_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Internal calls open no details on a double-click. _sCall must be set here, or the
            // check throws.
            if (this._sCall.TraderType == TradersSodType.Εσωτερικό)
                return;
            CallDetails cd = new CallDetails(this._sCall, this.s, this);
            cd.Show();
        }

        private void ToolStripMenuItemNewCustomerOrder_Click(object sender, EventArgs e)
        {
            // Customers use SalesOrdersSeries and suppliers PuracaseOrdersSeries; both go through
            // CreateNewSaldoc, which also consults _lastLabelClick.
            if (_sCall.TraderType == TradersSodType.Πελάτες) this.CreateNewSaldoc(s.appValues.SalesOrdersSeries);
            if (_sCall.TraderType == TradersSodType.Προμηθευτές) this.CreateNewSaldoc(s.appValues.PuracaseOrdersSeries);
        }

        private void toolStripMenuItemOrderList_Click(object sender, EventArgs e)
        {
            this.OpenSalDocList(s.appValues.SalesDocList);
        }

        private void cboActStatus_SelectedIndexChanged(object sender, EventArgs e)
        {
            // SelectedItem is null when the list is cleared or nothing is chosen. The items must
            // be ComboboxItem, or the cast throws.
            if (cboActStatus.SelectedItem != null)
                this._sCall.CallDescr = ((ComboboxItem)cboActStatus.SelectedItem).Value;
        }
        private void cboActor_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Same pattern as cboActStatus, but the chosen Value goes into the call's Actor.
            if (cboActor.SelectedItem != null)
                this._sCall.Actor = ((ComboboxItem)cboActor.SelectedItem).Value;
        }

        private void EditCallToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Unlike the grid double-click, this opens CallDetails for any trader type, including
            // Εσωτερικό.
            CallDetails cd = new CallDetails(this._sCall, this.s, this);
            cd.Show();
        }

        private void dataGridViewTraders_CellContentClick(object sender, DataGridViewCellEventArgs e)
        {

        }

        private void dataGridViewTraders_DataBindingComplete(object sender, DataGridViewBindingCompleteEventArgs e)
        {
            DataGridView dgv = (DataGridView)sender;
        }

        private void ItemSalesByCustomerCmd_Click(object sender, EventArgs e)
        {
            if (sCall.TraderType == TradersSodType.Πελάτες || this._lastLabelClick == TradersSodType.Πελάτες)
            {
                // FCODE and TCODE get the same code, so the range covers a single customer. If
                // GetTraderCode finds no row, both are empty.
                string traderCode = GetTraderCode(this._traderOrPersonID);
                string mycmd = @"CUS_SAL[AUTOEXEC=1,FORCEFILTERS=QUESTIONS.FCODE:" + traderCode + @"?QUESTIONS.TCODE:" + traderCode + ",STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);

            }
        }

        private void FinanceCustomer_Click(object sender, EventArgs e)
        {
            if (sCall.TraderType == TradersSodType.Πελάτες || this._lastLabelClick == TradersSodType.Πελάτες)
            {
                // Same single-customer range as the sales command, but it opens CUST_STM.
                string traderCode = GetTraderCode(this._traderOrPersonID);
                string mycmd = @"CUST_STM[AUTOEXEC=1,FORCEFILTERS=QUESTIONS.FCODE:" + traderCode + @"?QUESTIONS.TCODE:" + traderCode + ",STYLE=MODELESS]";
                int ok = s.XSupport.ExecS1Command(mycmd, null);
            }
        }

        private void dataGridViewTraders_RowPostPaint(object sender, DataGridViewRowPostPaintEventArgs e)
        {
            //Draw Icon for call action
            Graphics g = e.Graphics;
            // Draws msg as a 20×20 icon in the header of rows whose Tag is the string "has
            // action". x is half the header width, 25 for a width of 51. y centres the icon
            // vertically: for a 30-pixel row it sits (30 - 20) / 2 = 5 pixels below the row top.
            int width = 20;
            int height = 20;
            int x = e.RowBounds.X + dataGridViewTraders.RowHeadersWidth / 2;
            int y = e.RowBounds.Y + (dataGridViewTraders.Rows[e.RowIndex].Height - height) / 2;
            Rectangle rectangle = new Rectangle(x, y, width, height);

            switch (dataGridViewTraders.Rows[e.RowIndex].Tag as string)
            {
                case "has action":
                    g.DrawIcon(msg, rectangle);
                    break;
            } 
        }

        private void dataGridViewTraders_RowHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
                // Shows the context menu at the click offset, which the event gives relative to
                // the clicked header cell, and also opens the related-jobs submenu when it has
                // items.
                cxtContact.Show(dataGridViewTraders, new Point(e.X, e.Y));
            if (toolStripMenuRefJobs.DropDown.Items.Count>0)
                toolStripMenuRefJobs.DropDown.Show();
        }

        private void lblLineStatus_DoubleClick(object sender, EventArgs e)
        {
            // Finds the connector call with the same Guid and copies its state history, one block
            // per state under a Guid line, to the clipboard. If no call matches, nothing is
            // copied.
            PhoneCall phoneCall = s.pbxConnector.PhoneCalls.FirstOrDefault(c => c.Guid == _sCall.Guid);
            if(phoneCall!= null)
            {
                String callstates = String.Format("Guid       :{0}\n", _sCall.Guid);
                foreach (var callstate in phoneCall.CallStateHistory)
                {
                    callstates += "CalleeId   :" + callstate.CalleeId + "\n" +
                    "CalleeName :" + callstate.CalleeName + "\n" +
                    "CallerId   :" + callstate.CallerId + "\n" +
                    "CallerName :" + callstate.CallerName + "\n" +
                    "CallOrigins:" + callstate.CallOrigins.ToString() + "\n" +
                    String.Format("CallReasons:{0}\n", callstate.CallReasons) +
                    String.Format("CallState  :{0}\n", callstate.CallState) +
                    String.Format("TimeStamp  :{0}\n", callstate.TimeStamp) +
                    "-----------------------------------------------------\n";
                }
                Clipboard.SetText(callstates);
            }
        }

        private void lblTimer_DoubleClick(object sender, EventArgs e)
        {
            // Builds the same dump for every call in s.pbxConnector.PhoneCalls, each headed by its
            // Guid and a new-call marker.
            IList<PhoneCall> calls = s.pbxConnector.PhoneCalls;
            if (calls != null)
            {
                string allcallstates = string.Empty;
                foreach (PhoneCall phoneCall in calls)
                {
                    allcallstates += String.Format("Guid       :{0} ------------>   new call\n", phoneCall.Guid);
                    foreach (var callstate in phoneCall.CallStateHistory)
                    {
                        allcallstates += "CalleeId   :" + callstate.CalleeId + "\n" +
                        "CalleeName :" + callstate.CalleeName + "\n" +
                        "CallerId   :" + callstate.CallerId + "\n" +
                        "CallerName :" + callstate.CallerName + "\n" +
                        "CallOrigins:" + callstate.CallOrigins.ToString() + "\n" +
                        String.Format("CallReasons:{0}\n", callstate.CallReasons) +
                        String.Format("CallState  :{0}\n", callstate.CallState) +
                        String.Format("TimeStamp  :{0}\n", callstate.TimeStamp) +
                        "-----------------------------------------------------\n";
                    }
                }
                Clipboard.SetText(allcallstates);
            }
        }
        private void btnMinimize_Click(object sender, EventArgs e)
        {
            // Only hides the form. The call, the timer and _sCall stay as they are, and the next
            // status text change shows the form again.
            this.Visible = false; 
        }
        private void btnKillCall_Click(object sender, EventArgs e)
        {
            // After confirmation, marks the connector call with the same Guid as Disconnected,
            // with previous state Connected and the end time set to now. It then sets the status
            // to Idle, which resets this popup, and queues a CallStatus on s.callEventList. First
            // throws InvalidOperationException when no call matches.
            DialogResult result = MessageBox.Show("Θέλετε σίγουρα να κλείσετε την κλήση ;", "Τερματισμός Κλήσης", MessageBoxButtons.YesNo);
            if (result == DialogResult.Yes)
            {
                // The Guid is read here, before the Idle text sets _sCall to null; the local
                // phoneCall keeps the steps after that working.
                PhoneCall phoneCall = s.pbxConnector.PhoneCalls.First(c => c.Guid == _sCall.Guid);
                phoneCall.EndTime = DateTime.Now;
                phoneCall.CallState = CallState.Disconnected;
                phoneCall.PrevCallState = CallState.Connected;
                lblLineStatus.Text = "Idle";
                s.callEventList.Add(new CallStatus() { PhoneCall = phoneCall, CallDirection = phoneCall.CallDirection, CallState = phoneCall.CallState });
            }
        }

        /// <summary>
        /// Disposes the components container, which owns the context menu and Durationtimer, and
        /// then the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and connects every event handler above. One context
        /// menu serves both lblTrader and the grid. Durationtimer ticks every 1000 ms. CrmNewCall,
        /// the related-jobs item and the AnyDeskCall item start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.lblTrader = new System.Windows.Forms.Label();
            this.cxtContact = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.toolStripMenuAnyDesk = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuRefJobs = new System.Windows.Forms.ToolStripMenuItem();
            this.OpenContact = new System.Windows.Forms.ToolStripMenuItem();
            this.EditCallToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.CrmNewCall = new System.Windows.Forms.ToolStripMenuItem();
            this.InSideTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.OutSideTaskToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.AddNewContactToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.FinanceCustomer = new System.Windows.Forms.ToolStripMenuItem();
            this.ItemSalesByCustomerCmd = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItemOrderList = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.ToolStripMenuItemNewCustomerOrder = new System.Windows.Forms.ToolStripMenuItem();
            this.lblLineStatus = new System.Windows.Forms.Label();
            this.btnMinimize = new System.Windows.Forms.Button();
            this.lblTimer = new System.Windows.Forms.Label();
            this.Durationtimer = new System.Windows.Forms.Timer(this.components);
            this.lblBalance = new System.Windows.Forms.Label();
            this.dataGridViewTraders = new System.Windows.Forms.DataGridView();
            this.lblWarning = new System.Windows.Forms.Label();
            this.cboActor = new System.Windows.Forms.ComboBox();
            this.cboActStatus = new System.Windows.Forms.ComboBox();
            this.btnKillCall = new System.Windows.Forms.Button();
            this.cxtContact.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTraders)).BeginInit();
            this.SuspendLayout();
            // 
            // lblTrader
            // 
            this.lblTrader.AutoSize = true;
            this.lblTrader.ContextMenuStrip = this.cxtContact;
            this.lblTrader.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblTrader.Location = new System.Drawing.Point(7, 7);
            this.lblTrader.Name = "lblTrader";
            this.lblTrader.Size = new System.Drawing.Size(67, 18);
            this.lblTrader.TabIndex = 0;
            this.lblTrader.Text = "Number";
            // 
            // cxtContact
            // 
            this.cxtContact.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cxtContact.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripMenuAnyDesk,
            this.toolStripMenuRefJobs,
            this.OpenContact,
            this.EditCallToolStripMenuItem,
            this.toolStripSeparator1,
            this.CrmNewCall,
            this.InSideTaskToolStripMenuItem,
            this.OutSideTaskToolStripMenuItem,
            this.toolStripSeparator2,
            this.AddNewContactToolStripMenuItem,
            this.FinanceCustomer,
            this.ItemSalesByCustomerCmd,
            this.toolStripMenuItemOrderList,
            this.toolStripSeparator3,
            this.ToolStripMenuItemNewCustomerOrder});
            this.cxtContact.Name = "cxt";
            this.cxtContact.Size = new System.Drawing.Size(226, 334);
            this.cxtContact.VisibleChanged += new System.EventHandler(this.cxtContact_VisibleChanged);
            // 
            // toolStripMenuAnyDesk
            // 
            this.toolStripMenuAnyDesk.Image = global::TelsaTo.Properties.Resources.applescript_utility;
            this.toolStripMenuAnyDesk.Name = "toolStripMenuAnyDesk";
            this.toolStripMenuAnyDesk.Size = new System.Drawing.Size(225, 26);
            this.toolStripMenuAnyDesk.Text = "AnyDeskCall";
            this.toolStripMenuAnyDesk.Visible = false;
            // 
            // toolStripMenuRefJobs
            // 
            this.toolStripMenuRefJobs.Name = "toolStripMenuRefJobs";
            this.toolStripMenuRefJobs.Size = new System.Drawing.Size(225, 26);
            this.toolStripMenuRefJobs.Text = "Σχετικές εργασίες";
            this.toolStripMenuRefJobs.Visible = false;
            // 
            // OpenContact
            // 
            this.OpenContact.Name = "OpenContact";
            this.OpenContact.Size = new System.Drawing.Size(225, 26);
            this.OpenContact.Text = "Ανοιξε επαφή";
            this.OpenContact.Click += new System.EventHandler(this.OpenContact_Click);
            // 
            // EditCallToolStripMenuItem
            // 
            this.EditCallToolStripMenuItem.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.EditCallToolStripMenuItem.Name = "EditCallToolStripMenuItem";
            this.EditCallToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.EditCallToolStripMenuItem.Text = "Επεξ. Κλήσης";
            this.EditCallToolStripMenuItem.Click += new System.EventHandler(this.EditCallToolStripMenuItem_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(222, 6);
            // 
            // CrmNewCall
            // 
            this.CrmNewCall.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.CrmNewCall.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.CrmNewCall.Name = "CrmNewCall";
            this.CrmNewCall.Size = new System.Drawing.Size(225, 26);
            this.CrmNewCall.Text = "Νεα Κλήση";
            this.CrmNewCall.Visible = false;
            this.CrmNewCall.Click += new System.EventHandler(this.CrmNewCall_Click);
            // 
            // InSideTaskToolStripMenuItem
            // 
            this.InSideTaskToolStripMenuItem.Image = global::TelsaTo.Properties.Resources.incoming_call;
            this.InSideTaskToolStripMenuItem.Name = "InSideTaskToolStripMenuItem";
            this.InSideTaskToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.InSideTaskToolStripMenuItem.Text = "Εργασία Εντος";
            this.InSideTaskToolStripMenuItem.Click += new System.EventHandler(this.InSideTaskToolStripMenuItem_Click);
            // 
            // OutSideTaskToolStripMenuItem
            // 
            this.OutSideTaskToolStripMenuItem.Image = global::TelsaTo.Properties.Resources.outgoing_call;
            this.OutSideTaskToolStripMenuItem.Name = "OutSideTaskToolStripMenuItem";
            this.OutSideTaskToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.OutSideTaskToolStripMenuItem.Text = "Εργασία Εκτός";
            this.OutSideTaskToolStripMenuItem.Click += new System.EventHandler(this.OutSideTaskToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(222, 6);
            // 
            // AddNewContactToolStripMenuItem
            // 
            this.AddNewContactToolStripMenuItem.Name = "AddNewContactToolStripMenuItem";
            this.AddNewContactToolStripMenuItem.Size = new System.Drawing.Size(225, 26);
            this.AddNewContactToolStripMenuItem.Text = "Νέας επαφή";
            this.AddNewContactToolStripMenuItem.Click += new System.EventHandler(this.AddNewContactToolStripMenuItem_Click);
            // 
            // FinanceCustomer
            // 
            this.FinanceCustomer.Name = "FinanceCustomer";
            this.FinanceCustomer.Size = new System.Drawing.Size(225, 26);
            this.FinanceCustomer.Text = "Οικονομικη Καρτέλα";
            this.FinanceCustomer.Click += new System.EventHandler(this.FinanceCustomer_Click);
            // 
            // ItemSalesByCustomerCmd
            // 
            this.ItemSalesByCustomerCmd.Name = "ItemSalesByCustomerCmd";
            this.ItemSalesByCustomerCmd.Size = new System.Drawing.Size(225, 26);
            this.ItemSalesByCustomerCmd.Text = "Πωλήσεις κατα είδος";
            this.ItemSalesByCustomerCmd.Click += new System.EventHandler(this.ItemSalesByCustomerCmd_Click);
            // 
            // toolStripMenuItemOrderList
            // 
            this.toolStripMenuItemOrderList.Name = "toolStripMenuItemOrderList";
            this.toolStripMenuItemOrderList.Size = new System.Drawing.Size(225, 26);
            this.toolStripMenuItemOrderList.Text = "Λίστα Πωλήσεων";
            this.toolStripMenuItemOrderList.Click += new System.EventHandler(this.toolStripMenuItemOrderList_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(222, 6);
            // 
            // ToolStripMenuItemNewCustomerOrder
            // 
            this.ToolStripMenuItemNewCustomerOrder.Name = "ToolStripMenuItemNewCustomerOrder";
            this.ToolStripMenuItemNewCustomerOrder.Size = new System.Drawing.Size(225, 26);
            this.ToolStripMenuItemNewCustomerOrder.Text = "Νέα Παραγγελία";
            this.ToolStripMenuItemNewCustomerOrder.Click += new System.EventHandler(this.ToolStripMenuItemNewCustomerOrder_Click);
            // 
            // lblLineStatus
            // 
            this.lblLineStatus.AutoSize = true;
            this.lblLineStatus.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblLineStatus.Location = new System.Drawing.Point(9, 180);
            this.lblLineStatus.Name = "lblLineStatus";
            this.lblLineStatus.Size = new System.Drawing.Size(48, 17);
            this.lblLineStatus.TabIndex = 1;
            this.lblLineStatus.Text = "label2";
            this.lblLineStatus.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            this.lblLineStatus.TextChanged += new System.EventHandler(this.lblLineStatus_TextChanged);
            this.lblLineStatus.DoubleClick += new System.EventHandler(this.lblLineStatus_DoubleClick);
            // 
            // btnMinimize
            // 
            this.btnMinimize.BackColor = System.Drawing.Color.Transparent;
            this.btnMinimize.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnMinimize.Font = new System.Drawing.Font("Tahoma", 11.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.btnMinimize.Location = new System.Drawing.Point(315, 2);
            this.btnMinimize.Name = "btnMinimize";
            this.btnMinimize.Size = new System.Drawing.Size(25, 25);
            this.btnMinimize.TabIndex = 3;
            this.btnMinimize.Text = "_";
            this.btnMinimize.UseVisualStyleBackColor = false;
            this.btnMinimize.Click += new System.EventHandler(this.btnMinimize_Click);
            // 
            // lblTimer
            // 
            this.lblTimer.AutoSize = true;
            this.lblTimer.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblTimer.Location = new System.Drawing.Point(296, 180);
            this.lblTimer.Name = "lblTimer";
            this.lblTimer.Size = new System.Drawing.Size(88, 21);
            this.lblTimer.TabIndex = 10;
            this.lblTimer.Text = "00:00:00";
            this.lblTimer.DoubleClick += new System.EventHandler(this.lblTimer_DoubleClick);
            // 
            // Durationtimer
            // 
            this.Durationtimer.Interval = 1000;
            this.Durationtimer.Tick += new System.EventHandler(this.Durationtimer_Tick);
            // 
            // lblBalance
            // 
            this.lblBalance.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblBalance.ForeColor = System.Drawing.Color.Navy;
            this.lblBalance.Location = new System.Drawing.Point(224, 0);
            this.lblBalance.Name = "lblBalance";
            this.lblBalance.Size = new System.Drawing.Size(79, 16);
            this.lblBalance.TabIndex = 13;
            this.lblBalance.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // dataGridViewTraders
            // 
            this.dataGridViewTraders.AllowUserToAddRows = false;
            this.dataGridViewTraders.AllowUserToDeleteRows = false;
            this.dataGridViewTraders.ColumnHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridViewTraders.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridViewTraders.ContextMenuStrip = this.cxtContact;
            this.dataGridViewTraders.Location = new System.Drawing.Point(7, 58);
            this.dataGridViewTraders.MultiSelect = false;
            this.dataGridViewTraders.Name = "dataGridViewTraders";
            this.dataGridViewTraders.RowHeadersBorderStyle = System.Windows.Forms.DataGridViewHeaderBorderStyle.Single;
            this.dataGridViewTraders.RowHeadersWidth = 51;
            this.dataGridViewTraders.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.dataGridViewTraders.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridViewTraders.Size = new System.Drawing.Size(355, 122);
            this.dataGridViewTraders.TabIndex = 14;
            this.dataGridViewTraders.CellContentClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridViewTraders_CellContentClick);
            this.dataGridViewTraders.DataBindingComplete += new System.Windows.Forms.DataGridViewBindingCompleteEventHandler(this.dataGridViewTraders_DataBindingComplete);
            this.dataGridViewTraders.RowHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dataGridViewTraders_RowHeaderMouseClick);
            this.dataGridViewTraders.RowPostPaint += new System.Windows.Forms.DataGridViewRowPostPaintEventHandler(this.dataGridViewTraders_RowPostPaint);
            this.dataGridViewTraders.MouseClick += new System.Windows.Forms.MouseEventHandler(this.dataGridViewTraders_MouseClick);
            this.dataGridViewTraders.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.dataGridViewTraders_MouseDoubleClick);
            // 
            // lblWarning
            // 
            this.lblWarning.AutoSize = true;
            this.lblWarning.BackColor = System.Drawing.Color.White;
            this.lblWarning.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblWarning.ForeColor = System.Drawing.Color.Red;
            this.lblWarning.Location = new System.Drawing.Point(10, 37);
            this.lblWarning.Name = "lblWarning";
            this.lblWarning.Size = new System.Drawing.Size(0, 17);
            this.lblWarning.TabIndex = 15;
            this.lblWarning.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // cboActor
            // 
            this.cboActor.BackColor = System.Drawing.Color.LightGray;
            this.cboActor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboActor.ForeColor = System.Drawing.Color.Blue;
            this.cboActor.FormattingEnabled = true;
            this.cboActor.Location = new System.Drawing.Point(7, 133);
            this.cboActor.Name = "cboActor";
            this.cboActor.Size = new System.Drawing.Size(183, 25);
            this.cboActor.TabIndex = 17;
            this.cboActor.SelectedIndexChanged += new System.EventHandler(this.cboActor_SelectedIndexChanged);
            // 
            // cboActStatus
            // 
            this.cboActStatus.BackColor = System.Drawing.Color.LightGray;
            this.cboActStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboActStatus.ForeColor = System.Drawing.Color.Blue;
            this.cboActStatus.FormattingEnabled = true;
            this.cboActStatus.Location = new System.Drawing.Point(196, 133);
            this.cboActStatus.Name = "cboActStatus";
            this.cboActStatus.Size = new System.Drawing.Size(166, 25);
            this.cboActStatus.TabIndex = 18;
            this.cboActStatus.SelectedIndexChanged += new System.EventHandler(this.cboActStatus_SelectedIndexChanged);
            // 
            // btnKillCall
            // 
            this.btnKillCall.BackColor = System.Drawing.Color.Transparent;
            this.btnKillCall.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnKillCall.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.btnKillCall.Location = new System.Drawing.Point(340, 2);
            this.btnKillCall.Name = "btnKillCall";
            this.btnKillCall.Size = new System.Drawing.Size(25, 25);
            this.btnKillCall.TabIndex = 19;
            this.btnKillCall.Text = "X";
            this.btnKillCall.UseVisualStyleBackColor = false;
            this.btnKillCall.Click += new System.EventHandler(this.btnKillCall_Click);
            // 
            // Monitor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 17F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Silver;
            this.ClientSize = new System.Drawing.Size(368, 202);
            this.Controls.Add(this.btnKillCall);
            this.Controls.Add(this.lblWarning);
            this.Controls.Add(this.dataGridViewTraders);
            this.Controls.Add(this.lblBalance);
            this.Controls.Add(this.lblTimer);
            this.Controls.Add(this.btnMinimize);
            this.Controls.Add(this.lblLineStatus);
            this.Controls.Add(this.lblTrader);
            this.Controls.Add(this.cboActStatus);
            this.Controls.Add(this.cboActor);
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "Monitor";
            this.Opacity = 0.95D;
            this.Text = "Monitor";
            this.Load += new System.EventHandler(this.Monitor_Load);
            this.cxtContact.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dataGridViewTraders)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
