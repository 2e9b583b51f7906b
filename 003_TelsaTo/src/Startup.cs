/*
 * Connects one PBX extension, queues every call-state change the connector reports, and handles
 * that queue one event per 120 ms timer tick on the window thread. For each call it looks up
 * matching traders and contact persons by SQL, gives the call one of four Monitor windows by its
 * Guid, and on connect, hold and hang-up creates or updates a CRM action record through InsertCall
 * and a row in CCCPBXCALLS through InsertRecord. The same timer polls for due reminders, and a
 * clipboard listener offers copied numbers for dialling through a balloon tip. The licence check
 * at start sets whether the timer runs, and a stopped timer halts both call handling and
 * reminders.
 */
using PbxConnector.Connector;
using Lanrivo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using TapiConnector;
using TelsaTo.Domain;
using TelsaTo.Events;
using TelsaTo.Forms;
using TelsaTo.Forms.Settings;
using TelsaTo.Log;
using TelsaTo.Properties;
using TelsaTo.Services.Licence;
using TelsaTo.Services.Settings;
using Timer = System.Windows.Forms.Timer;
using TelsaTo.Forms.CallMonitor;
using TelsaTo.Services.S1Data;

namespace TelsaTo
{
    /// <summary>
    /// Keeps the session's state in public fields that other forms reach through this object. The
    /// constructor also stores itself in the static s1, and InsertCall reaches XSupport through s1.
    /// </summary>
    public class Startup
    {
        /// <summary>
        /// Set from S1Init.tapiConnect in Initializer. The history and settings menu handlers cast
        /// it to TapiConnect, so any other implementation makes those handlers throw
        /// InvalidCastException.
        /// </summary>
        public IPbxConnector pbxConnector;
        public XSupport XSupport;
        public AppValues appValues;
        private static bool Isloaded = false;
        /// <summary>
        /// Four call windows created in Initializer and addressed by slot 0 to 3. callIndexer maps
        /// a call Guid to one of these slots.
        /// </summary>
        public List<Monitor> monitor;
        public FormDebug formDebug;
        private XTable xTable;
        /// <summary>
        /// Last result set of the trader query in GetTraders, replaced on every lookup.
        /// </summary>
        public XTable thetraders;
        /// <summary>
        /// Last result set of the contact-person query in GetTraders, replaced on every lookup.
        /// </summary>
        public XTable persons;
        public Int32 Company;
        /// <summary>
        /// Calls being tracked, looked up by PhoneCall Guid. An entry is added when a call is first
        /// seen and removed when it disconnects.
        /// </summary>
        public List<SCall> sCalls;
        public string extention;
        public string accessCode;
        public int screenMonitor;
        /// <summary>
        /// When true, inbound calls that end without ever connecting are still saved, and
        /// InsertRecord writes their direction as Aband.
        /// </summary>
        private bool Abands = false;
        public Timer callTimer;
        /// <summary>
        /// Maps each active call Guid to its Monitor slot. The slot is fixed when the call is first
        /// seen and removed on disconnect.
        /// </summary>
        public Dictionary<Guid, Int32> callIndexer;
        public static Startup s1;
        /// <summary>
        /// Shared slot value. CreateOrUpdateIndexer writes it, and ProccessTheCall reads it right
        /// after that call or sets it from the tracked call before using it, so the starting value
        /// of 1 is never read on those paths.
        /// </summary>
        private int CallIndex = 1;
        private static NotifyIcon staticNotify;
        public NotifyIcon notify;
        public ContextMenuStrip ContextMenuStrip;
        public ClipboardMonitor _clipboardMonitor;
        private string version;
        public static bool FirstFire = true;
        public Logger logger;
        /// <summary>
        /// Minute of the hour of the last reminder poll. A matching minute therefore triggers only
        /// one poll, even though the timer ticks many times within that minute.
        /// </summary>
        private int minuteStamp;
        /// <summary>
        /// User id from the connection, passed as SOEXECUSER in the reminder query.
        /// </summary>
        private int loginUser;
        public ExtMonitor extMonitor;

        /// <summary>
        /// Raised from InsertCall when call actions are enabled and a saved call is Connected,
        /// OnHold or Disconnected. Called then carries connected, hold or ended.
        /// </summary>
        public event EventHandler<CallEventsArgs> CallActionChange;

        protected virtual void OnCallActionChange(CallEventsArgs callEventsArgs)
        {
            CallActionChange?.Invoke(this, callEventsArgs);
        }

        public event EventHandler NewCallReport;

        protected virtual void OnNewCallReport()
        {
            NewCallReport?.Invoke(this, new EventArgs());
        }

        /// <summary>
        /// Initializer must run first because it creates pbxConnector, notify and callTimer, which
        /// both branches below use.
        /// </summary>
        public Startup(XSupport xSupport, Int32 _company, string _extention, string _accessCode, int _screenMonitor, bool _abands)
        {
            XSupport = xSupport;
            extention = _extention;
            accessCode = _accessCode;
            Company = _company;
            screenMonitor = _screenMonitor;
            Abands = _abands;
            loginUser = xSupport.ConnectionInfo.UserId;
            Initializer();

      
            // Connect runs before the empty-extension test, so an empty extension still tries to
            // connect but takes the offline branch.
            if (pbxConnector.Connect(extention, accessCode) && extention != "")
            {
                s1 = this;
                notify.Visible = true;
                notify.Icon = Resources.whatsapp_32;
                notify.ShowBalloonTip(200, "PBX Tapier ver " + version, extention, ToolTipIcon.Info);
                Isloaded = true;
                staticNotify = notify;
                // appValues has to exist before CheckLicenceStatus, which reads its licence data
                // and sets callTimer.Enabled from it.
                appValues = new AppValues(XSupport, Company);
                appValues.Version = version;
                CheckLicenceStatus();
                // The extension monitor is created only when online. It receives this object so it
                // can read the shared fields.
                extMonitor = new ExtMonitor(this);
            }
            else
            {
                // Offline branch: a red tray icon, no licence check and no ExtMonitor. The timer
                // is stopped here, so queued call events and reminders are not processed.
                s1 = this;
                notify.Visible = true;
                notify.Icon = Resources.red_phone;
                Isloaded = true;
                staticNotify = notify;
                appValues = new AppValues(XSupport, Company);
                appValues.Version = version;
                callTimer.Stop();
            }
        }

        private void DebugEnable_Click(object sender, EventArgs e)
        {
            formDebug.Show();
        }
        private void extMonitor_Click(object sender, EventArgs e)
        {
            if (!extMonitor.Visible) extMonitor.Show();
        }

        /// <summary>
        /// A single click on the tray icon shows again each monitor window whose call is still
        /// marked active.
        /// </summary>
        private void Notify_Click(object sender, EventArgs e)
        {

            foreach (var _monitor in monitor)
            {
                if (_monitor._sCall != null)
                {
                    if (_monitor._sCall.IsActiveCall) _monitor.Show();
                }

            }
        }

        /// <summary>
        /// A double click on the tray icon opens the call history for this connector, the same as
        /// the Εμφάνιση κλήσεων menu item.
        /// </summary>
        private void Notify_DoubleClick(object sender, EventArgs e)
        {
           CallHistory callHistory = new CallHistory(XSupport, (TapiConnect)pbxConnector);
           callHistory.Show();
        }

        private void ShowCalls_Click(object sender, EventArgs e)
        {
            CallHistory callHistory = new CallHistory(XSupport, (TapiConnect)pbxConnector);
            callHistory.Show();
        }

        private void Properties_Click(object sender, EventArgs e)
        {
            TapiSettings tapiSettings = new TapiSettings(XSupport, (TapiConnect)pbxConnector);
            tapiSettings.Show();
        }
        private void GlobalSettings_Click(object sender, EventArgs e)
        {
            GlobalSettings gblSettings = new GlobalSettings(appValues);
            gblSettings.Show();
        }

        /// <summary>
        /// Digits that a balloon click will dial. The literal error means there is nothing to dial;
        /// a successful dial and each reminder balloon reset it to that value.
        /// </summary>
        private string numToCallFromTheBallun = "error";
        private void Notify_BalloonTipClicked(object sender, EventArgs e)
        {
            try
            {
                if (numToCallFromTheBallun != "error")
                {
                    // Spaces become dashes before dialling. The clipboard path stores digits only,
                    // so numbers set there pass through unchanged.
                    numToCallFromTheBallun = numToCallFromTheBallun.Replace(' ', '-');
                    pbxConnector.MakeCall(numToCallFromTheBallun);
                    numToCallFromTheBallun = "error";
                    Clipboard.Clear();
                    
                }
                else
                {

                }
            }
            catch (Exception ex)
            {
                // Errors are appended only while the debug form is visible; otherwise they are
                // dropped.
                if (formDebug.Visible) formDebug.textBoxDebug.Text += ex.Message + Environment.NewLine + "Timer " + Environment.NewLine + " ----------------------------\r" + Environment.NewLine;
            }

        }

        /// <summary>
        /// Runs on each clipboard change, but acts only when the clipboard holds text and the
        /// user's CliboardDialer setting is on.
        /// </summary>
        private void _clipboardMonitor_OnClipboardContentChanged(object sender, EventArgs e)
        {
            if (Clipboard.ContainsText(TextDataFormat.Text) && appValues.UserSettings.CliboardDialer)
            {
                string result = Clipboard.GetText();
                if (formDebug.Visible) formDebug.textBoxDebug.Text += "---------------------------- " + Environment.NewLine + "Cliboard Listener " + Environment.NewLine + "Message = " + result + " - " + Environment.NewLine + " ----------------------------\r" + Environment.NewLine;
                // Only copied texts of 2 to 19 characters are considered, measured before any
                // characters are stripped.
                if (result.Length > 1 && result.Length < 20)
                {
                    result = result.Replace(".", "");
                    result = result.Replace("-", "");
                    result = result.Replace(",", "");
                    if (formDebug.Visible) formDebug.textBoxDebug.Text += "---------------------------- " + Environment.NewLine + "Pop Up Ballon " + Environment.NewLine + " ----------------------------\r" + Environment.NewLine;
                    // Every remaining non-digit is removed, so a copied "+30 210 123" becomes
                    // 30210123.
                    var pattern = new Regex("[^0-9]+");
                    result = pattern.Replace(result, "");
                    // Stored before any filter is applied, so it is replaced even when no balloon
                    // appears.
                    numToCallFromTheBallun = result;

                    // CliboardDialFilter is a comma-separated list of firstDigit:length pairs. A
                    // balloon appears only when the number's first digit has an entry and its
                    // length equals that entry. With 2:10,6:10, the number 2101234567 (starts with
                    // 2, ten digits) is offered, while 21012345 is not.
                    if (!string.IsNullOrEmpty(appValues.CliboardDialFilter))
                    {
                        try
                        {
                            Dictionary<string, Int32> dict = new Dictionary<string, Int32>();
                            String[] lenghtTestArr = appValues.CliboardDialFilter.Split(',');

                            foreach (var item in lenghtTestArr)
                            {
                                // A repeated first digit makes Add throw, and an item without a
                                // colon makes the index throw. Both end in the catch below, as do
                                // a first digit with no entry (KeyNotFoundException) and a result
                                // left empty after stripping.
                                dict.Add(item.Split(':')[0], item.Split(':')[1].ToInt());
                            }
                            if ((dict[result.Substring(0, 1)]) == result.Length)
                                notify.ShowBalloonTip(100, "Κλήση σε", result, ToolTipIcon.Info);

                        }
                        catch (Exception exception)
                        {
                            this.Log("Υπάρχει πρόβλημα με την φόρμουλα με το φίλτρο κλήσεων απο το cliboard " + exception.Message);
                        }
                    }
                    else
                    {
                        // With no filter configured, any number of 6 to 14 digits is offered.
                        if (result.Length <= 14 && result.Length > 5)
                            notify.ShowBalloonTip(100, "Κλήση σε", result, ToolTipIcon.Info);
                    }

                }


            }
        }

        /// <summary>
        /// Called from the constructor after a successful connect. It decides, through
        /// callTimer.Enabled, whether calls and reminders are processed in this session.
        /// </summary>
        private void CheckLicenceStatus()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // Uses the last write time of the running assembly's file, so replacing or touching
            // that file changes the outcome.
            FileInfo fileInfo = new FileInfo(assembly.Location);
            DateTime lastModified = fileInfo.LastWriteTime;
            // An empty extension skips this test and goes straight to the licence-type switch.
            if (lastModified > appValues.LicenceStatus.ValidUntil && extention != "")
            {
                // client is using a later version than get from dates that they are licensed to use lets ask from then to request an update on license
                MessageBox.Show("Δεν έχετε δικαίωμα χρήσης νεότερης έκδοσης πέρα απο την προηγούμενη που έιχατε ή δεν έχετε βάλει σωστά το κλειδι στις παραμέτρους!!" +
                                 appValues.LicenceStatus.ValidUntil.ToString(), "PbxTapier");
                callTimer.Enabled = false;
                // Opens the global settings form. The timer stays disabled unless CallTimerStatus
                // turns it back on.
                GlobalSettings_Click(this, EventArgs.Empty);
            }
            else
                switch (appValues.LicenceStatus.LicenceType)
                {
                    case LicenceType.Trial:

                        // Warns when expiry is less than five days ahead but not on today's date,
                        // with dates compared as short-date strings. With expiry three days away
                        // it warns and keeps the timer on. An expiry earlier today skips the
                        // warning and reaches the expired test below.
                        if (appValues.ValidUnitill < DateTime.Now.AddDays(5) && appValues.ValidUnitill.ToShortDateString() != DateTime.Now.ToShortDateString())
                        {
                            MessageBox.Show("Η δοκιμαστική αδεια χρήσης θα λήξει στις  " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = true;
                        }
                        // An expiry already passed disables the timer. Otherwise the timer is
                        // enabled, whatever was set above.
                        if (appValues.ValidUnitill < DateTime.Now)
                        {
                            MessageBox.Show("Η Άδεια χρήσης έληξε στις " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = false;
                        }
                        else
                            callTimer.Enabled = true;
                        break;
                    // Same rules as Trial; only the message texts differ.
                    case LicenceType.Ask:
                        
                        if (appValues.ValidUnitill < DateTime.Now.AddDays(5) && appValues.ValidUnitill.ToShortDateString() != DateTime.Now.ToShortDateString())
                        {
                            MessageBox.Show("Η Άδεια χρήσης θα λήξει στις  " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = true;
                        }
                        if (appValues.ValidUnitill < DateTime.Now)
                        {
                            MessageBox.Show("Η Άδεια χρήσης έληξε στις " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = false;
                        }
                        else
                        {
                            callTimer.Enabled = true;
                        }
                           

                        break;
                    // For Full licences the messages concern the right to newer versions.
                    case LicenceType.Full:

                        if (appValues.ValidUnitill < DateTime.Now.AddDays(5) && appValues.ValidUnitill.ToShortDateString() != DateTime.Now.ToShortDateString())
                        {
                            MessageBox.Show("Η Άδεια χρήσης για νέες εκδόσεις θα λήξουνε στις  " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = true;
                        }
                        if (appValues.ValidUnitill < DateTime.Now)
                        {
                            MessageBox.Show("Η Άδεια χρήσης για νέες εκδόσεις λήξανε στις " + appValues.ValidUnitill.ToShortDateString(), "PbxTapier");
                            callTimer.Enabled = false;
                        }
                        callTimer.Enabled = true;
                        break;
                    // Error and WrongSn show a message and disable the timer. Licence types with
                    // no case here leave the timer as Initializer started it.
                    case LicenceType.Error:
                        MessageBox.Show("Η Άδεια χρήσης έχει πρόβλημα", "PbxTapier");
                        callTimer.Enabled = false;
                        break;
                    case LicenceType.WrongSn:
                        MessageBox.Show("Η Άδεια χρήσης έχει πρόβλημα με το s/n", "PbxTapier");
                        callTimer.Enabled = false;
                        break;

                }


        }

        /// <summary>
        /// Returns a list whose first entry is marked TheDefault. That entry is the first match, or
        /// a placeholder for an unknown number when nothing matches, or a placeholder with an empty
        /// phone for inputs of one character or less or the text Anonymous.
        /// </summary>
        public List<Trader> GetTraders(string phoneNumber)
        {
            var newTraderList = new List<Trader>();
            var CallSqlQuery = appValues.CallSqlQuery;
            // The normalized search form from S1Helper.PhoneToSearch fills :phone and the LIKE
            // parameters, while the number as given fills :fphone.
            var phone = S1Helper.PhoneToSearch(phoneNumber);

            if (phoneNumber.Length > 1 && phoneNumber != "Anonymous")
            {
                // Stored numbers must be shorter than the given length plus SeekLevel. For
                // 2101234567 with SeekLevel 2, lph is 12, so an 11-character stored number still
                // matches and a 12-character one does not.
                var lph = phoneNumber.Length + appValues.SeekLevel.ToInt();
                // CallSqlQuery is configured SQL with text placeholders. Values are spliced in
                // with single quotes doubled, and the company number is inserted as text.
                CallSqlQuery = CallSqlQuery.Replace(":phone", (phone ?? "").Replace("'", "''"));
                CallSqlQuery = CallSqlQuery.Replace(":fphone", phoneNumber.Replace("'", "''"));
                CallSqlQuery = CallSqlQuery.Replace(":lenphone", lph.ToString());
                CallSqlQuery = CallSqlQuery.Replace(":X.SYS.COMPANY", Company.ToString());
                thetraders = XSupport.GetSQLDataSet(CallSqlQuery, null);

                // Trader rows are added first, all with TheDefault false, and take sodtype for
                // both their own type and their top type.
                if (thetraders.Count > 0)
                {
                    for (int i = 0; i < thetraders.Count; i++)
                    {


                        // A blank lbal gives a balance of 0. Any other value is parsed as a double
                        // and rounded to two decimals.
                        newTraderList.Add(new Trader
                        {
                            name = thetraders[i, "NAME"].ToString(),
                            tradersSodType = (TradersSodType)int.Parse(thetraders[i, "sodtype"].ToString()),
                            TopSodType = (TradersSodType)int.Parse(thetraders[i, "sodtype"].ToString()),
                            Phone = phoneNumber,
                            Trdr = int.Parse(thetraders[i, "trdr"].ToString()),
                            TheDefault = false,
                            Balance = string.IsNullOrWhiteSpace(thetraders[i, "lbal"].ToString()) ? 0m : (decimal)Math.Round(double.Parse(thetraders[i, "lbal"].ToString()), 2),
                            Warning = thetraders[i, "warning"].ToString(),
                            TrdBranch = thetraders[i, "branch"].ToString(),
                            email = thetraders[i, "email"].ToString(),
                            BranchId = string.IsNullOrWhiteSpace(thetraders[i, "trdbranch"].ToString()) ? 0 : int.Parse(thetraders[i, "trdbranch"].ToString())

                        });
                    }
                }
                // Searches the company's active contact persons on five phone columns, using the
                // same LIKE pattern and length limit for each. The left joins add the linked
                // trader and its type, which are blank when the person has no trader.
                const string sqr2 = "SELECT tr.sodtype as topsodtype,p.sodtype,t.trdr, p.prsn,p.remarks, p.code, p.name2 + ' ' + p.name as names,p.email from PRSN P left join trdprsn t on t.prsn = p.prsn left join trdr tr on tr.trdr=t.trdr" +
                                     " where ( ( (p.phone1 like :1 and len(p.phone1)<:2) or  (p.phone2 like :3 and len(p.phone2)<:4) or  (p.mobilephone like :5 and len(p.mobilephone)<:6) or  " +
                                     " (p.PHONELOCAL like :7 and len(p.phonelocal)<:8) or  (p.fax like :9 and len(p.fax)<:10) ) and p.company =:11 and p.ISACTIVE=:12)";
                // Parameters are positional, :1 to :12, so the pair phone, lph repeats five times
                // in column order, followed by the company and the active flag 1.
                persons = XSupport.GetSQLDataSet(sqr2, new object[] { phone, lph, phone, lph, phone, lph, phone, lph, phone, lph, Company, 1 });

                if (persons.Count > 0)
                {
                    for (int i = 0; i < persons.Count; i++)
                    {
                        // For person rows, Trdr, Prsn and TopSodType fall back to 0 when their
                        // column is blank.
                        newTraderList.Add(new Trader
                        {
                            name = persons[i, "NAMEs"].ToString(),
                            tradersSodType = (TradersSodType)int.Parse(persons[i, "sodtype"].ToString()),
                            Phone = phoneNumber,
                            Trdr = !string.IsNullOrWhiteSpace(persons[i, "trdr"].ToString()) ? int.Parse(persons[i, "trdr"].ToString()) : 0,
                            Prsn = !string.IsNullOrWhiteSpace(persons[i, "prsn"].ToString()) ? int.Parse(persons[i, "prsn"].ToString()) : 0,
                            Warning = persons[i, "remarks"].ToString(),
                            TopSodType = (TradersSodType)(!string.IsNullOrWhiteSpace(persons[i, "topsodtype"].ToString()) ? int.Parse(persons[i, "topsodtype"].ToString()) : 0),
                            email = persons[i, "email"].ToString()
                        });
                    }
                }


                // Trader rows precede person rows, so a trader match becomes the default over a
                // contact with the same number.
                if (newTraderList.Count > 0)
                {
                    newTraderList[0].TheDefault = true;

                }

                else
                {
                    // No match: one placeholder with Trdr 0 and type Άγνωστο.
                    newTraderList.Add(new Trader
                    {
                        name = "Αγνωστος",
                        Phone = phoneNumber,
                        Trdr = 0,
                        tradersSodType = TradersSodType.Άγνωστο,
                        TheDefault = true

                    });
                }
            }
            else
            {
                // The phone stays empty here. ProccessTheCall later recognises this entry by its
                // name and repeats the lookup by called id.
                newTraderList.Add(new Trader { name = "Απόκρυψη αριθμού", Phone = "", Trdr = 0, TheDefault = true });
            }

            // Optional post-processing: reference jobs when EnableRefJobs is on, and call
            // colouring only when at least one CallColorStyle is active.
            if (appValues.EnableRefJobs) S1Helper.FindRefJobs(newTraderList);
            if ((appValues.CallColorStyles != null) && (appValues.CallColorStyles.Count > 0))
            {
                // if color style has been set for this call lets override the basic colors and set our own
                if (appValues.CallColorStyles.FirstOrDefault(c => c.IsActive) != null)
                {
                    S1Helper.ColorTheCall(newTraderList);
                }
            }

            return newTraderList;
        }

        /// <summary>
        /// Builds everything the constructor and the handlers use. Any exception is only shown in a
        /// message box, and the constructor then continues with whatever fields were set before the
        /// failure.
        /// </summary>
        private void Initializer()
        {
            try
            {
                pbxConnector = S1Init.tapiConnect;
                // The queue must exist before subscribing to NotifyOnCallChange, because the
                // handler appends to it.
                callEventList = new List<CallStatus>();
                Assembly assembly = Assembly.GetExecutingAssembly();
                FileVersionInfo fileVersionInfo = FileVersionInfo.GetVersionInfo(assembly.Location);
                version = fileVersionInfo.FileVersion;
                pbxConnector.NotifyOnCallChange += PbxConnector_NotifyOnCallChange;
                monitor = new List<Monitor>();
                // Exactly four slots are created, so at most four calls get a window of their own.
                monitor.Add(new Monitor("Idle", "Idle", this, 0, screenMonitor));
                monitor.Add(new Monitor("Idle", "Idle", this, 1, screenMonitor));
                monitor.Add(new Monitor("Idle", "Idle", this, 2, screenMonitor));
                monitor.Add(new Monitor("Idle", "Idle", this, 3, screenMonitor));

                formDebug = new FormDebug();
                logger = new Logger();
                sCalls = new List<SCall>();
                callIndexer = new Dictionary<Guid, int>();

                // The clipboard listener feeds the balloon-dial flow in
                // _clipboardMonitor_OnClipboardContentChanged.
                _clipboardMonitor = new ClipboardMonitor();
                _clipboardMonitor.OnClipboardContentChanged += _clipboardMonitor_OnClipboardContentChanged;


                notify = new NotifyIcon();
                notify.DoubleClick += Notify_DoubleClick;
                notify.Click += Notify_Click;

                ContextMenuStrip = new ContextMenuStrip();
                ToolStripMenuItem ToolStripMenuItemVer = new ToolStripMenuItem();
                ToolStripMenuItemVer.Image = Resources.incoming_call;
                ToolStripMenuItemVer.BackColor = Color.Blue;
                ToolStripMenuItemVer.ForeColor = Color.Yellow;
                ToolStripMenuItemVer.Text = ("PBX TAPIER Ver " + version);
                ContextMenuStrip.Items.Add(ToolStripMenuItemVer);

                ToolStripMenuItem ShowCalls = new ToolStripMenuItem();
                ShowCalls.Image = Resources.calls;
                ShowCalls.Text = ("Εμφάνιση κλήσεων");
                ShowCalls.Click += ShowCalls_Click;
                ContextMenuStrip.Items.Add(ShowCalls);

                ToolStripMenuItem Properties = new ToolStripMenuItem();
                Properties.Image = Resources.applescript_utility;
                Properties.Text = ("Ρυθμίσεις σταθμού");
                Properties.Click += Properties_Click;
                ContextMenuStrip.Items.Add(Properties);

                ToolStripMenuItem GlobalSettings = new ToolStripMenuItem();
                GlobalSettings.Image = Resources.applescript_utility;
                GlobalSettings.Text = ("Παράμετροι");
                GlobalSettings.Click += GlobalSettings_Click;
                ContextMenuStrip.Items.Add(GlobalSettings);



                ToolStripMenuItem DebugEnable = new ToolStripMenuItem();
                DebugEnable.Image = Resources.applescript_utility;
                DebugEnable.Text = ("Show Debug Form");
                DebugEnable.Click += DebugEnable_Click;
                ContextMenuStrip.Items.Add(DebugEnable);

                ToolStripMenuItem ShowMonitor = new ToolStripMenuItem();
                ShowMonitor.Image = Resources.OnHoldCall;
                ShowMonitor.Text = ("Show Monitor");
                ShowMonitor.Click += extMonitor_Click;
                ContextMenuStrip.Items.Add(ShowMonitor);


                notify.BalloonTipClicked += Notify_BalloonTipClicked;
                notify.ContextMenuStrip = ContextMenuStrip;
                // One 120 ms Windows Forms timer drives both the reminder poll and the call queue,
                // and its ticks run on the window thread.
                callTimer = new Timer();
                callTimer.Interval = 120;
                callTimer.Tick += CallTimer_Tick;
                callTimer.Start();
                FirstFire = false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Initialize init");
            }
        }

        /// <summary>
        /// Appends to the debug form only while it is visible. Any error is swallowed, so logging
        /// cannot interrupt call handling.
        /// </summary>
        public void Log(string msg)
        {
            try
            {
                if (formDebug.Visible) formDebug.textBoxDebug.Text += (msg + "\r" + Environment.NewLine);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Queue of reported call changes. The PBX handler appends at the end and each tick handles
        /// index 0, so events are processed in arrival order, one per tick.
        /// </summary>
        internal List<CallStatus> callEventList;
        /// <summary>
        /// Pauses or resumes both call-event processing and reminder polling, since the timer
        /// drives both.
        /// </summary>
        public void CallTimerStatus(bool stat)
        {
            callTimer.Enabled = stat;

        }

        /// <summary>
        /// A Guid missing from callIndexer leaves the slot at 0. Invoke runs the update on the
        /// monitor window's thread. A Missed call updates the window's SCall but does not show the
        /// window.
        /// </summary>
        private void ShowTheMonitor(SCall sCalltoShow)
        {
            int iCallIndex = 0;
            callIndexer.TryGetValue(sCalltoShow.Guid, out iCallIndex);
            monitor[iCallIndex].Invoke(new MethodInvoker(() =>
           {
               if (monitor[iCallIndex].sCall == null)
                   monitor[iCallIndex].sCall = new SCall();
               monitor[iCallIndex].sCall = sCalltoShow;
               if (!monitor[iCallIndex].Visible && sCalltoShow.CallState != CallState.Missed)
                   monitor[iCallIndex].Show();
           }));
        }

        /// <summary>
        /// Picks the first window whose status label reads Idle or Disconnected, so slot reuse
        /// depends on Monitor keeping that label current. When all four are busy it returns 0, and
        /// the new call shares the first window.
        /// </summary>
        private int GetEmptySlot()
        {
            for (int i = 0; i < monitor.Count; i++)
            {
                if (monitor[i].lblLineStatus.Text == "Idle" || monitor[i].lblLineStatus.Text == "Disconnected")
                    return i;
            }
            return 0;
        }

        /// <summary>
        /// A Guid gets a slot once and keeps it for the rest of the call. The slot is handed back
        /// through the CallIndex field rather than a return value, so callers read CallIndex right
        /// after.
        /// </summary>
        private void CreateOrUpdateIndexer(Guid callId)
        {
            if (!callIndexer.ContainsKey(callId))
                callIndexer.Add(callId, GetEmptySlot());
            callIndexer.TryGetValue(callId, out CallIndex);
        }

        /// <summary>
        /// Upserts one row per call Guid and company into CCCPBXCALLS, so repeated calls for the
        /// same call update the row instead of adding one. Failures are only logged.
        /// </summary>
        public void InsertRecord(SCall sCall)
        {
            try
            {

                // The 28 positional parameters run :1 and :2 for the existence test, :3 to :15 for
                // the insert and :16 to :28 for the update, which is why dat repeats the same
                // values.
                const string sqr = "IF NOT EXISTS(SELECT 1 FROM CCCPBXCALLS WHERE guid = :1 and company=:2) " +
                                   "BEGIN " +
                                   " INSERT INTO [CCCPBXCALLS] ([DIRECTION],[DATE],[PHONE],[CLIP],[EXT],[DURATION],[NOTES],[TRDR],[PRSN],[SOSOURCE],[SODTYPE],[GUID],[COMPANY]) " +
                                   "VALUES(:3,:4,:5,:6,:7,:8,:9,:10,:11,:12,:13,:14,:15) END ELSE " +
                                   "UPDATE [CCCPBXCALLS] SET [DIRECTION]=:16,[DATE]=:17,[PHONE]=:18,[CLIP]=:19,[EXT]=:20,[DURATION]=:21,[NOTES]=:22,[TRDR]=:23,[PRSN]=:24,[SOSOURCE]=:25,[SODTYPE]=:26 WHERE GUID=:27 and company=:28";
                var phoneToSave = sCall.TraderPhone;
                // Strips a leading access code that is a single character. With accessCode 0, the
                // number 02101234567 is saved as 2101234567; a multi-character access code never
                // equals the one-character prefix.
                if (sCall.TraderPhone.Length > 1)
                    phoneToSave = sCall.TraderPhone.Substring(0, 1) == accessCode ? sCall.TraderPhone.Remove(0, 1) : sCall.TraderPhone;
                string DirVal;
                // A call with Dir 0 that never got a StartTime (year 1 is the default DateTime) is
                // saved as Aband when Abands is on. Every other call saves the CallDirection name
                // of Dir.
                if (sCall.Dir == 0 && Abands && sCall.StartTime.Year == 1)
                {
                    DirVal = "Aband";
                }
                else
                {
                    DirVal = ((CallDirection) sCall.Dir).ToString();
                }
                // PRSN is always written as 0 and the Guid is wrapped in braces. Traders[0] must
                // exist, or the indexing throws into the catch.
                object[] dat = {
                    "{" + sCall.Guid + "}",Company,
                    DirVal,
                    sCall.Stamp, phoneToSave, sCall.TraderName, extention,
                    sCall.Duration, sCall.Notes ?? "",
                    sCall.Traders[0].Trdr, 0, sCall.SOSOURCE, sCall.SODTYPE, "{" + sCall.Guid + "}",Company,DirVal,
                    sCall.Stamp, phoneToSave, sCall.TraderName, extention,
                    sCall.Duration, sCall.Notes ?? "",
                    sCall.Traders[0].Trdr, 0, sCall.SOSOURCE, sCall.SODTYPE, "{" + sCall.Guid + "}",Company
                };
                var r = XSupport.ExecuteSQL(sqr, dat);
            }
            catch (Exception e)
            {
                this.Log(e.Message);
            }


        }

        /// <summary>
        /// Creates or updates one CRM action record for the call and returns its id. It returns 0
        /// when the call is not to be stored, and returns the existing SoCallID when posting gives
        /// a negative result or anything throws.
        /// </summary>
        private int InsertCall(SCall sCall)
        {

            if (sCall.TraderType == TradersSodType.Εσωτερικό && appValues.DontStoreInternalCalls)
                return 0;
            if (String.IsNullOrWhiteSpace(appValues.CrmCallObj))
                return 0;
            {
                //GENERIC INSERT FOR CALL OBJECT TYPE
                try
                {
                    this.Log("InsertCall " + sCall.TraderPhone);
                    // don't create any Call Record for calls never answered, but for inbound ones when abandoned calls are kept.
                    if (sCall.StartTime.Year == 1 && !(sCall.Dir == (int)CallDirection.In && Abands))
                        return 0;

                    // Goes through the static s1 to reach XSupport, then sets the module's
                    // WARNINGS and NOMESSAGES parameters before touching any data.
                    var soCrmCall = s1.XSupport.CreateModule(appValues.CrmCallObj);
                    var Packet = s1.XSupport.GetStockObj("ModuleIntf", true);
                    s1.XSupport.CallPublished(Packet, "SetParamValue", new object[] { soCrmCall.Handle, "WARNINGS", "OFF" });
                    s1.XSupport.CallPublished(Packet, "SetParamValue", new object[] { soCrmCall.Handle, "NOMESSAGES", 0x1 });

                    var SOACTION = soCrmCall.GetTable("SOACTION");
                    var VACTRMND = soCrmCall.GetTable("VACTRMND");
                    // A positive SoCallID means an earlier save already created the record. Later
                    // saves during the same call therefore edit that record instead of adding
                    // another.
                    if (sCall.SoCallID > 0)
                    {
                        soCrmCall.LocateData(sCall.SoCallID);
                    }
                    else
                    {
                       // A new record takes its series from CrmCallsSeries and its start date and
                       // action type from the call. These three fields are written only on insert.
                       soCrmCall.InsertData(true);
                       SOACTION.Current["SERIES"] = appValues.CrmCallsSeries.ToInt();
                        SOACTION.Current["FROMDATE"] = sCall.StartTime;
                        SOACTION.Current["ACTTYPE"] = sCall.Dir;

                    }

                    // The fields from here down are rewritten on every save of the call.
                    SOACTION.Current["FINALDATE"] = sCall.FinalTime;
                    SOACTION.Current["COMMENTS"] = sCall.Subject;
                    SOACTION.Current["REMARKS"] = sCall.Remarks;
                    // A positive Actor is written. A null Actor clears the field to 0 only when
                    // SetDefActorOnCall is off; otherwise the module's value stays. A non-null
                    // Actor of zero or less changes nothing.
                    if ((sCall.Actor > 0))
                    {
                        SOACTION.Current["ACTOR"] = sCall.Actor;
                    }
                    else
                    {
                        if ((sCall.Actor == null) && (!appValues.SetDefActorOnCall))
                        {
                            SOACTION.Current["ACTOR"] = 0;
                        }
                    }

                    
                    // CrmCallCustomDefaultValues holds fields, a colon, then values, each list
                    // separated by semicolons and matched by position. There must be at least as
                    // many values as fields, or the indexing throws into the catch.
                    if (!String.IsNullOrWhiteSpace(appValues.CrmCallCustomDefaultValues))
                    {
                        var customValues = appValues.CrmCallCustomDefaultValues.Split(':');
                        var fieldsToFill = customValues[0].Split(';');
                        var Values = customValues[1].Split(';');
                        int i = 0;
                        foreach (var s in fieldsToFill)
                        {
                            int ic = -1;
                            Int32.TryParse(Values[i], out ic);
                            // Positive integers are stored as numbers. Anything else, including 0,
                            // negatives and text, is stored as text with %name% and %clip%
                            // replaced. Example: PRIORITY;COMMENTS:3;From %clip% sets PRIORITY to
                            // 3 and COMMENTS to From 2101234567.
                            if (ic > 0)
                            {
                                if (Values[i].ToString().Contains("'"))
                                {
                                    SOACTION.Current[s] = Values[i].ToString();
                                }
                                else
                                {
                                    SOACTION.Current[s] = Values[i].ToInt();
                                }
                                
                            }
                            else
                            {
                                string parameteredValue = Values[i].Replace("%name%", sCall.TraderName).Replace("%clip%", sCall.TraderPhone);
                                SOACTION.Current[s] = parameteredValue;
                            }
                                
                            i++;
                        }
                        
                    }
                    // Writes CallDescr into ACTSTATES on every save. The read-back below keeps it
                    // in step when ACTSTATES is also the call-action field.
                    SOACTION.Current["ACTSTATES"] = sCall.CallDescr;

                    #region SitAction options

                    // When call actions are on, the configured field records the call's stage, and
                    // listeners are told through CallActionChange. Every event raised here reports
                    // CallDirection.In.
                    if (appValues.CallActionsEnable)
                    {
                        switch (sCall.CallState)
                        {
                            case CallState.Disconnected:
                                SOACTION.Current[appValues.CallActionDefField] = (appValues.CallActionOnClose.ToLanrivoVal());
                                OnCallActionChange(new CallEventsArgs()
                                {
                                    CallDirection = CallDirection.In,
                                    Guid = sCall.Guid,
                                    Caller = sCall.TraderPhone,
                                    Called = "ended"
                                });
                                // With call actions on, the CCCPBXCALLS row is written only on
                                // this Disconnected path.
                                InsertRecord(sCall);
                                break;
                            case CallState.Offering:
                                break;
                            case CallState.Accepted:
                                break;

                            case CallState.Dialing:
                                break;

                            case CallState.ReOrigin:
                                break;

                            case CallState.CallInit:
                                break;

                            case CallState.ConferenceEstablished:
                                break;

                            case CallState.RemoteHold:
                                break;

                            case CallState.Connected:
                                SOACTION.Current[appValues.CallActionDefField] = (appValues.CallActionOnConnect.ToLanrivoVal());
                                OnCallActionChange(new CallEventsArgs()
                                {
                                    CallDirection = CallDirection.In,
                                    Guid = sCall.Guid,
                                    Caller = sCall.TraderPhone,
                                    Called = "connected"
                                });

                                break;

                            case CallState.NumberIdentified:

                                break;

                            case CallState.OnHold:
                                SOACTION.Current[appValues.CallActionDefField] = (appValues.CallActionOnHold.ToLanrivoVal());
                                OnCallActionChange(new CallEventsArgs()
                                {
                                    CallDirection = CallDirection.In,
                                    Guid = sCall.Guid,
                                    Caller = sCall.TraderPhone,
                                    Called = "hold"
                                });

                                break;

                            case CallState.ConferenceHeld:

                                break;

                            case CallState.Conferenced:

                                break;

                            case CallState.ConferenceDropped:

                                break;

                            case CallState.StopTone:

                                break;

                            case CallState.Missed:

                                break;
                            // States with no case of their own get the on-close value. The listed
                            // states leave the field untouched.
                            default:
                                SOACTION.Current[appValues.CallActionDefField] = (appValues.CallActionOnClose.ToLanrivoVal());
                                break;
                        }
                        // When the action field is ACTSTATES, the value just written is copied
                        // back into CallDescr, so the next save's ACTSTATES assignment does not
                        // overwrite it.
                        if (appValues.CallActionDefField.ToUpper() == "ACTSTATES")
                        {
                            sCall.CallDescr = SOACTION.Current[appValues.CallActionDefField].ToString().ToInt();
                        }
                    }
                    else
                    {
                        // Without call actions, the CCCPBXCALLS row is written only when the call
                        // disconnects.
                        if (sCall.CallState == CallState.Disconnected) InsertRecord(sCall);
                    }
                    #endregion

                    // A reminder is attached only to JustCall calls flagged for one, and only when
                    // CallObjSeries is empty.
                    if (sCall.TaskReminder && sCall.LanrivoCallType == LanrivoEnum.LanrivoCallType.JustCall && String.IsNullOrEmpty(appValues.CallObjSeries))
                    {

                        VACTRMND.Current["HASREMIND"] = 1;
                        VACTRMND.Current["RMDATE"] = sCall.RemindDateTime;

                    }
                    // For a contact-type call the default entry's person is linked, along with its
                    // trader and top type when the person has a trader. Otherwise TSODTYPE is
                    // cleared to 0.
                    if (sCall.TraderType == TradersSodType.Επαφές)
                    {
                        var defaultTrader = sCall.Traders.Find(c => c.TheDefault);
                        if (defaultTrader.Trdr > 0)
                        {
                            SOACTION.Current["TSODTYPE"] = defaultTrader.TopSodType;
                            SOACTION.Current["TRDR"] = defaultTrader.Trdr;
                            if (sCall.Branch > 0)
                                SOACTION.Current["TRDBRANCH"] = sCall.Branch;
                        }
                        else
                        {
                            SOACTION.Current["TSODTYPE"] = 0;
                        }

                        SOACTION.Current["TRDPRSN"] = defaultTrader.Prsn;
                    }
                    else if (sCall.Traders.Count > 0)
                    {
                        var defaultTrader = sCall.Traders.Find(tr => tr.TheDefault);
                        // For other calls the default entry links its trader when it has one, else
                        // its person. The branch is added to the record only for positive values.
                        if (defaultTrader.TheDefault)
                        {
                            if (defaultTrader.Trdr > 0)
                            {
                                SOACTION.Current["TSODTYPE"] = defaultTrader.TopSodType;
                                SOACTION.Current["TRDR"] = defaultTrader.Trdr;
                                if (sCall.Branch > 0)
                                    SOACTION.Current["TRDBRANCH"] = sCall.Branch;
                            }
                            else if (defaultTrader.Prsn > 0)
                            {
                                SOACTION.Current["TRDPRSN"] = defaultTrader.Prsn;
                            }
                        }
                    }
                    // The SOACTION row is posted before PostData, which returns the record id. A
                    // negative result keeps the previous SoCallID.
                    SOACTION.Current.Post();

                    var x = soCrmCall.PostData();
                    if (x < 0)
                        return sCall.SoCallID;

                    return x;
                }
                catch (Exception ex)
                {
                    notify.ShowBalloonTip(100, "Error Καταχώρηση κλήσης", ex.Message, ToolTipIcon.Info);
                }
            }
            return sCall.SoCallID;
        }

       
        /// <summary>
        /// Each tick first polls reminders, then handles at most one queued call event.
        /// </summary>
        private void CallTimer_Tick(object sender, EventArgs e)
        {
            try
            {
                int CurrentMinute = DateTime.Now.Minute;
                // With RemindDelay 5, polls run at minutes 0, 5, 10 and so on, once each thanks to
                // minuteStamp. A RemindDelay of 0 makes the modulo throw, and the catch below logs
                // that only to the debug form.
                if (CurrentMinute % appValues.UserSettings.RemindDelay == 0 && CurrentMinute != minuteStamp && appValues.UserSettings.Reminds)
                {
                    minuteStamp = CurrentMinute;
                    var activeReminders = new S1Reminds();
                    // Loads this user's unexecuted commands whose next execution date has passed,
                    // newest first, with the linked trader name and the action's draft name.
                    var listremind = S1DataFill.LoadS1Ds("Select t.name as trader,a.VARCHAR01 as draftname ,s.* from SoCommand s " +
                                                         " left join soaction a on a.soaction=s.soid " +
                                                         " left join trdr t on t.trdr=a.trdr " +
                                                         " where s.soexecuser=:1 and s.soexecuted=:2 and s.nexecdate<:3 order by s.nexecdate desc", new object[]
                                                             {
                                                                 loginUser,
                                                                 0,
                                                                 DateTime.Now
                                                             },
                        XSupport, ref activeReminders);
                    if (listremind.Count > 0)
                    {
                        var r1 = listremind[0];
                        var name = !String.IsNullOrEmpty(r1.draftname) ? r1.draftname : r1.trader;
                        // A single reminder shows just its text. With three, the balloon adds a
                        // line counting 2 more.
                        string moreRemainders = listremind.Count - 1 == 0 ? "" : "\n + " + (listremind.Count - 1) + " υπενθυμίσεις";
                        // The reminder balloon must not dial when clicked, so any pending
                        // clipboard number is discarded.
                        numToCallFromTheBallun = "error";
                        notify.ShowBalloonTip(appValues.UserSettings.BaloonTime, name, r1.SOVal + moreRemainders, ToolTipIcon.Info);

                    }
                }
            }
            catch (Exception ex)
            {
                if (formDebug.Visible) formDebug.textBoxDebug.Text += ex.Message + Environment.NewLine + "Timer " + Environment.NewLine + " ----------------------------\r" + Environment.NewLine;
            }

            // The timer is stopped while an event is handled, so the next interval counts from the
            // end of the work rather than overlapping it.
            callTimer.Stop();
            try
            {
                // Only the oldest event is handled; the rest wait for later ticks, about eight per
                // second at a 120 ms interval.
                if (callEventList.Count > 0)
                    ProccessTheCall(callEventList[0]);
            }
            catch (Exception ex)
            {
                string Err2 = ex.Message + Environment.NewLine + "on new ProccessTheCall(callEventList[0]) " + Environment.NewLine;
                // Unlike the other handlers, this writes to the debug text box even when the form
                // is hidden.
                formDebug.textBoxDebug.Text += Err2 + " ----------------------------\r" + Environment.NewLine;
            }


            callTimer.Start();
        }

        private void PbxConnector_NotifyOnCallChange(object sender, CallStatus e)
        {
            // The change is handled later, on the window thread, as the call was when it was reported.
            e.PhoneCall = e.PhoneCall.Copy();
            // Only queues the change. All handling happens later in ProccessTheCall on a timer
            // tick.
            callEventList.Add(e);
            this.Log("NotifyOnCallChange " + e.CallState.ToString());

        }

        /// <summary>
        /// Applies one queued change to the tracked calls, the windows and the CRM records. Every
        /// path through the try block ends by removing that event from the queue, including after
        /// an exception, so a failing event is not retried.
        /// </summary>
        private void ProccessTheCall(CallStatus callStatus)
        {
            this.Log("ProccessTheCall " + callStatus.CallState.ToString());
            if (formDebug.Visible) formDebug.textBoxDebug.Text += "---------------------------- " + Environment.NewLine + (callStatus.CallState.ToString() + Environment.NewLine) + " ----------------------------\r" + Environment.NewLine;

            //check for parking lot if any match then dont continue only delete the call from waiting list.
            if (!String.IsNullOrEmpty(appValues.ParkingSlotRange))
            {
                var parkingSlotFounded =
                    appValues.ParkingSlots.Exists(c => c == callStatus.CalledId);

                if (parkingSlotFounded)
                {
                    callEventList.Remove(callStatus);
                    return;
                }
            }

            SCall currentCall = null;
            currentCall = new SCall();
            // The SCall just created is replaced by the tracked entry, or by null when this Guid
            // has not been seen.
            currentCall = sCalls.Find(c => c.Guid == callStatus.PhoneCall.Guid
                                   );
            try
            {

                if (currentCall == null)
                {
                    // A call first seen as Disconnected or Missed is dropped without being
                    // tracked.
                    if (callStatus.PhoneCall.CallState == CallState.Disconnected ||
                        callStatus.PhoneCall.CallState == CallState.Missed)
                    {
                        callEventList.Remove(callStatus);
                        return;
                    }
                    var tradera = new List<Trader>();
                    var sCallTemp = new SCall();

                    // Outbound external calls are looked up by the called number. Each branch
                    // below adds the call, assigns a slot and shows its window; any other
                    // direction and type combination is not tracked.
                    if (callStatus.PhoneCall.CallDirection == CallDirection.Out
                        && callStatus.PhoneCall.CallType == CallType.ExternalCall)
                    {
                        sCallTemp.Guid = callStatus.PhoneCall.Guid;
                        tradera = GetTraders(callStatus.CalledId);
                        sCallTemp.Stamp = DateTime.Now;
                        sCallTemp.CallState = callStatus.CallState;
                        sCallTemp.Dir = (int)callStatus.PhoneCall.CallDirection;
                        sCallTemp.TraderName = tradera.Count > 0 ? tradera[0].name : "";
                        sCallTemp.TraderPhone = tradera.Count > 0 ? tradera[0].Phone : "";
                        if (sCallTemp.Traders.Count == 0)
                            sCallTemp.Traders.AddRange(tradera);
                        if (!sCalls.Contains(sCallTemp))
                            sCalls.Add(sCallTemp);
                        CreateOrUpdateIndexer(callStatus.PhoneCall.Guid);
                        sCallTemp.CallIndex = CallIndex;
                        ShowTheMonitor(sCallTemp);
                    }
                    // Inbound external calls are looked up by the caller's number.
                    if (callStatus.PhoneCall.CallDirection == CallDirection.In
                        && callStatus.PhoneCall.CallType == CallType.ExternalCall)
                    {
                        sCallTemp.Guid = callStatus.PhoneCall.Guid;
                        tradera = GetTraders(callStatus.CallerId);
                        sCallTemp.Stamp = DateTime.Now;
                        sCallTemp.CallState = callStatus.CallState;
                        sCallTemp.Dir = (int)callStatus.PhoneCall.CallDirection;
                        sCallTemp.TraderName = tradera.Count > 0 ? tradera[0].name : "";
                        sCallTemp.TraderPhone = tradera.Count > 0 ? tradera[0].Phone : "";
                        if (sCallTemp.Traders.Count == 0)
                            sCallTemp.Traders.AddRange(tradera);
                        if (!sCalls.Contains(sCallTemp))
                            sCalls.Add(sCallTemp);
                        CreateOrUpdateIndexer(callStatus.PhoneCall.Guid);
                        sCallTemp.CallIndex = CallIndex;
                        ShowTheMonitor(sCallTemp);
                    }
                    //for internal calls
                    if (callStatus.PhoneCall.CallDirection == CallDirection.In
                        && callStatus.PhoneCall.CallType == CallType.InternalCall)
                    {
                        sCallTemp.Guid = callStatus.PhoneCall.Guid;
                        tradera.Add(new Trader()
                        {
                            Balance = 0m,
                            name = callStatus.CallerName,
                            Phone = callStatus.CallerId,
                            TheDefault = true,
                            tradersSodType = TradersSodType.Εσωτερικό
                        });
                        sCallTemp.Stamp = DateTime.Now;
                        sCallTemp.CallState = callStatus.CallState;
                        sCallTemp.Dir = (int)callStatus.PhoneCall.CallDirection;
                        sCallTemp.TraderName = tradera.Count > 0 ? tradera[0].name : "";
                        sCallTemp.TraderPhone = tradera.Count > 0 ? tradera[0].Phone : "";
                        if (sCallTemp.Traders.Count == 0)
                            sCallTemp.Traders.AddRange(tradera);
                        if (!sCalls.Contains(sCallTemp))
                            sCalls.Add(sCallTemp);
                        CreateOrUpdateIndexer(callStatus.PhoneCall.Guid);
                        sCallTemp.CallIndex = CallIndex;
                        ShowTheMonitor(sCallTemp);
                    }

                    if (callStatus.PhoneCall.CallDirection == CallDirection.Out
                        && callStatus.PhoneCall.CallType == CallType.InternalCall)
                    {
                        sCallTemp.Guid = callStatus.PhoneCall.Guid;
                        tradera.Add(new Trader()
                        {
                            Balance = 0m,
                            name = callStatus.CalledName,
                            Phone = callStatus.CalledId,
                            TheDefault = true,
                            tradersSodType = TradersSodType.Εσωτερικό
                        });
                        sCallTemp.Stamp = DateTime.Now;
                        sCallTemp.CallState = callStatus.CallState;
                        sCallTemp.Dir = (int)callStatus.PhoneCall.CallDirection;
                        sCallTemp.TraderName = tradera.Count > 0 ? tradera[0].name : "";
                        sCallTemp.TraderPhone = tradera.Count > 0 ? tradera[0].Phone : "";
                        if (sCallTemp.Traders.Count == 0)
                            sCallTemp.Traders.AddRange(tradera);
                        if (!sCalls.Contains(sCallTemp))
                            sCalls.Add(sCallTemp);
                        CreateOrUpdateIndexer(callStatus.PhoneCall.Guid);
                        sCallTemp.CallIndex = CallIndex;
                        ShowTheMonitor(sCallTemp);
                    }

                    //Pass current call to CCC
                    if (sCallTemp.CallState == CallState.Connected &&
                        ((callStatus.PhoneCall.PrevCallState != CallState.OnHold)
                         && callStatus.PhoneCall.PrevCallState != CallState.RemoteHold))
                    {
                        sCallTemp.StartTime = DateTime.Now;
                        if (appValues.CallActionsEnable)
                        {
                            sCallTemp.SoCallID = InsertCall(sCallTemp);
                        }
                    }

                }
                else
                {
                    currentCall.CallState = callStatus.CallState;
                    // Resuming from OnHold or RemoteHold keeps the original StartTime; any other
                    // move to Connected restarts it.
                    if (currentCall.CallState == CallState.Connected &&
                        ((callStatus.PhoneCall.PrevCallState != CallState.OnHold) &&
                         callStatus.PhoneCall.PrevCallState != CallState.RemoteHold))
                    {
                        currentCall.StartTime = DateTime.Now;
                    }
                    if (appValues.CallActionsEnable)
                    {
                        // With call actions on, each Connected, OnHold or RemoteHold change saves
                        // the call again, updating the same record through SoCallID.
                        if (currentCall.CallState == CallState.Connected ||
                            currentCall.CallState == CallState.OnHold ||
                            currentCall.CallState == CallState.RemoteHold)
                        {
                            currentCall.SoCallID = InsertCall(currentCall);
                        }
                    }
                    //if call number has been identified then update list
                    if (callStatus.PhoneCall.CallReasons == CallReasons.NumberIdentified)
                    {

                        // First throws when the connector no longer lists the call, and the catch
                        // reports it. The lookup is redone only when the identified caller id
                        // differs from the one the connector holds.
                        PhoneCall phoneCall = pbxConnector.PhoneCalls.First(c => c.Guid == callStatus.PhoneCall.Guid);
                        if (phoneCall.CallerId != callStatus.CallerId)
                        {
                            phoneCall.CallerId = callStatus.CallerId;
                            var tradera2 = new List<Trader>();
                            currentCall.Traders.Clear();
                            tradera2 = GetTraders(callStatus.CallerId);
                            currentCall.Stamp = DateTime.Now;
                            currentCall.CallState = callStatus.CallState;
                            currentCall.TraderName = tradera2.Count > 0 ? tradera2[0].name : "";
                            currentCall.TraderPhone = tradera2.Count > 0 ? tradera2[0].Phone : "";
                            if (currentCall.Traders.Count == 0)
                                currentCall.Traders.AddRange(tradera2);
                            if (!sCalls.Contains(currentCall))
                                sCalls.Add(currentCall);
                            currentCall.TraderType = tradera2.Count > 0 ? tradera2[0].tradersSodType : 0;
                            if (appValues.CallActionsEnable)
                            {
                                currentCall.SoCallID = InsertCall(currentCall);
                            }
                        }
                    }
                    this.Log("UPDATE FROM ANALOG calledid = " + callStatus.CalledId + " TRADERNAME = " + currentCall.TraderName);
                    // A call that got the withheld-number placeholder but now has a called id is
                    // looked up again by that id. Removing the single placeholder empties the list
                    // so the new matches are added.
                    if (currentCall.TraderName == "Απόκρυψη αριθμού" && callStatus.CalledId != "") // just an unknown number
                    {
                        var tradera2 = new List<Trader>();
                        this.Log("traders count = " + currentCall.Traders.Count.ToString());
                        currentCall.Traders.RemoveAt(0);
                        tradera2 = GetTraders(callStatus.CalledId);
                        currentCall.Stamp = DateTime.Now;
                        currentCall.CallState = callStatus.CallState;
                        currentCall.StartTime = DateTime.Now;
                        currentCall.TraderName = tradera2.Count > 0 ? tradera2[0].name : "";
                        currentCall.TraderPhone = tradera2.Count > 0 ? tradera2[0].Phone : "";
                        if (currentCall.Traders.Count == 0)
                            currentCall.Traders.AddRange(tradera2);
                        if (!sCalls.Contains(currentCall))
                            sCalls.Add(currentCall);

                    }

                    // The window to update at the end is the call's own slot.
                    CallIndex = currentCall.CallIndex;
                    if (currentCall.CallState == CallState.Disconnected)
                    {
                        var sCallCopy = sCalls.Find(
                                c => c.Guid == currentCall.Guid);
                        if (sCallCopy != null)
                        {
                            if (appValues.CallActionsEnable)
                            {
                                // sCallCopy is found by the same Guid as currentCall, which is
                                // already Disconnected, so with call actions on this saves the
                                // call.
                                if (sCallCopy.CallState == CallState.Disconnected ||
                                    currentCall.CallState == CallState.OnHold ||
                                    currentCall.CallState == CallState.RemoteHold)
                                    sCallCopy.SoCallID = InsertCall(sCallCopy);
                            }
                            sCallCopy.FinalTime = DateTime.Now;
                            sCallCopy.Dir = (int)callStatus.PhoneCall.CallDirection;
                            // The duration is taken from the call's monitor window.
                            sCallCopy.Duration = monitor[CallIndex].duration;
                            try
                            {
                                this.Log("Try to Kill the Call & store id " + sCallCopy.Guid.ToString());
                                this.Log("Start Time :" + sCallCopy.StartTime.ToString());
                                this.Log("End Time :" + sCallCopy.FinalTime.ToString());
                                this.Log("Direction :" + callStatus.PhoneCall.CallDirection.ToString());
                            }
                            catch (Exception e)
                            {
                                this.Log(e.Message);

                            }
                            // StartTime of year 1 means the call never connected. Answered calls
                            // whose previous state was Connected are saved, except internal ones
                            // when DontStoreInternalCalls is on.
                            if (sCallCopy.StartTime.Year > 2)
                            {
                                if (callStatus.PhoneCall.PrevCallState == CallState.Connected)
                                {
                                    //InternalCall
                                    if (!appValues.DontStoreInternalCalls &&
                                        callStatus.PhoneCall.CallType == CallType.InternalCall)
                                        sCallCopy.SoCallID = InsertCall(sCallCopy);
                                    else if (callStatus.PhoneCall.CallType != CallType.InternalCall)
                                        sCallCopy.SoCallID = InsertCall(sCallCopy);
                                }
                            }
                            // Unanswered calls with Dir 0 are saved when Abands is on.
                            if (sCallCopy.StartTime.Year == 1 && sCallCopy.Dir == 0 && Abands)
                            {
                                int aid = InsertCall(sCallCopy);
                            }

                            // Unanswered calls with Dir 1 are saved only when KeepAbandOutCalls is
                            // on, the previous state was ConferenceHeld and the call is outbound
                            // and not internal. They take Stamp as their start and
                            // AbandOutCallCaracteristic as their description.
                            if (sCallCopy.StartTime.Year == 1 && sCallCopy.Dir == 1)
                            {
                                if (callStatus.PhoneCall.PrevCallState == CallState.ConferenceHeld &&
                                    callStatus.PhoneCall.CallDirection == CallDirection.Out
                                    && appValues.KeepAbandOutCalls
                                    && callStatus.PhoneCall.CallType != CallType.InternalCall
                                    )
                                {
                                    if (sCallCopy.StartTime.Year == 1) sCallCopy.StartTime = sCallCopy.Stamp;
                                    if (!String.IsNullOrEmpty(appValues.AbandOutCallCaracteristic))
                                        sCallCopy.CallDescr = appValues.AbandOutCallCaracteristic.ToInt();
                                    sCallCopy.SoCallID = InsertCall(sCallCopy);
                                }

                            }

                            // Unanswered inbound calls that came from the IVR straight from
                            // Offering are saved with Stamp as start when Abands is on.
                            if (sCallCopy.StartTime.Year == 1 && sCallCopy.Dir == 0)
                            {
                                if (callStatus.PhoneCall.PrevCallState == CallState.Offering &&
                                    callStatus.PhoneCall.CallDirection == CallDirection.In
                                    && Abands
                                    && callStatus.PhoneCall.CallOrigins == CallOrigins.IVR
                                    )
                                {
                                    sCallCopy.StartTime = sCallCopy.Stamp;
                                    sCallCopy.CallDescr = appValues.AbandOutCallCaracteristic.ToInt();
                                    sCallCopy.SoCallID = InsertCall(sCallCopy);
                                }

                            }

                            // Ends tracking: the call leaves sCalls, frees its slot and drops
                            // every queued event with its Guid.
                            sCallCopy.IsActiveCall = false;
                            sCalls.RemoveAll(c => c.Guid == currentCall.Guid);
                            callIndexer.Remove(callStatus.PhoneCall.Guid);
                            callEventList.RemoveAll(c => c.PhoneCall.Guid == callStatus.PhoneCall.Guid);
                        }
                    }
                    // Hands the window the final state of the call, including after a disconnect.
                    monitor[CallIndex].Invoke(new MethodInvoker(() =>
                   {

                       monitor[CallIndex].sCall = currentCall;
                   }));
                }
            }
            catch (Exception ex)
            {

                // Any failure is shown as a tray balloon, and the event is still removed below.
                notify.ShowBalloonTip(100, "Error Proccess Call", ex.Message, ToolTipIcon.Info);
            }
            callEventList.Remove(callStatus);

        }



    }
}
