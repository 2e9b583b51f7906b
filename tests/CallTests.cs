/*
 * Drives the add-in end to end on the window thread against the ERP host that Erp.Start brings up.
 * Each test seeds rows through XSupport, plays telephony events on Erp.Line() (Offer, Answer,
 * Hold, Transfer, HangUp), then waits with Harness.WaitUntil until the add-in's reaction is
 * visible. Popups are the Monitor forms in startup.monitor, told apart by visibility and the text
 * of lblLineStatus. Live calls sit in startup.sCalls, and an empty list is the signal that a call
 * has been closed. Outcomes are read from controls, ErpHost.Commands, the clipboard, Harness
 * balloons and tables such as CCCPBXCALLS and SOACTION.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using JulMar.Atapi;
using Lanrivo;
using LanrivoErp;
using TelsaTo;
using TelsaTo.Forms.CallMonitor;
using TelsaTo.Services.Helpers;
using Xunit;

namespace Tests
{
    public class CallTests
    {
        /// <summary>
        /// Waits for a visible popup whose status label reads status and returns the first such
        /// popup. First runs only after the wait has seen a match.
        /// </summary>
        private static Monitor PopupShowing(Startup startup, string status)
        {
            Harness.WaitUntil(() => startup.monitor.Any(m => m.Visible && m.lblLineStatus.Text == status));
            return startup.monitor.First(m => m.Visible && m.lblLineStatus.Text == status);
        }

        /// <summary>
        /// A trader and a contact share one number, so the popup lists both. The label joins the
        /// number and the trader's name with a newline. The contact is shown as NAME2 followed by
        /// NAME.
        /// </summary>
        [Fact]
        public void AnOfferedCallPopsUpWithTheTradersAndContactsThatHoldTheNumber()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");
                // The :1 to :4 placeholders bind the values in the order given.
                support.ExecuteSQL("INSERT INTO PRSN(COMPANY, NAME, NAME2, PHONE1) VALUES(:1, :2, :3, :4)", 1000, "Papas", "Nikos", "2101234567");

                Erp.Line().Offer("2101234567", "Alpha");

                Monitor popup = PopupShowing(startup, "Offering");
                Assert.Equal("2101234567\nAlpha SA", popup.lblTrader.Text);
                Assert.Equal(new[] { "Alpha SA", "Nikos Papas" },
                    popup.dataGridViewTraders.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value.ToString()).ToArray());
            });
        }

        /// <summary>
        /// Two traders are seeded, due 45 and 10 days, with numbers built as "21012345" plus the
        /// day count (2101234545 and 2101234510). Only the 45-day trader should take the active
        /// style's colours and notes. The 10-day trader keeps 0, 0 and null.
        /// </summary>
        [Fact]
        public void AnActiveColourStyleMarksTheCustomerWhoseBalanceIsDueOverThirtyDays()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                // Switches on the first configured colour style. The test name gives its rule as a
                // balance due over thirty days.
                var style = startup.appValues.CallColorStyles[0];
                style.IsActive = true;
                foreach (int daysDue in new[] { 45, 10 })
                {
                    int trdr = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Due " + daysDue, "21012345" + daysDue);
                    support.ExecuteSQL("INSERT INTO TRDFINDATA(TRDR, COMPANY, LBAL, DEBDATEV) VALUES(:1, :2, :3, :4)",
                        trdr, 1000, 99.50, DateTime.Now.AddDays(-daysDue));
                    Erp.Line().Offer("21012345" + daysDue, "");
                }

                // Both popups must be up before their traders are read. monitor[0] and monitor[1]
                // are taken to follow the order of the two offers.
                Harness.WaitUntil(() => startup.monitor.Count(m => m.Visible) == 2);
                Trader overdue = startup.monitor[0].sCall.Traders.Single(), recent = startup.monitor[1].sCall.Traders.Single();
                Assert.Equal("Due 45", overdue.name);
                Assert.Equal((style.BackColorNum, style.ForeColorNum, style.Notes), (overdue.BackColorVal, overdue.ForeColorVal, overdue.TranderNotes));
                Assert.Equal((0, 0, null), (recent.BackColorVal, recent.ForeColorVal, recent.TranderNotes));
            });
        }

        /// <summary>
        /// Offers three calls: an unknown number, an empty caller id, and an internal caller. Each
        /// wait lets one popup appear before the next offer, so the popups stay in offer order.
        /// </summary>
        [Fact]
        public void AnUnknownAHiddenAndAnInternalCallerAreNamedSo()
        {
            Harness.OnUiThread(() =>
            {
                Erp.Start();
                Startup startup = Erp.Licensed();

                Erp.Line().Offer("2109999999", "");
                Harness.WaitUntil(() => startup.monitor.Count(m => m.Visible) == 1);
                Erp.Line().Offer("", "");
                Harness.WaitUntil(() => startup.monitor.Count(m => m.Visible) == 2);
                Erp.Line().Offer("21", "Reception", CallOrigins.Internal);
                Harness.WaitUntil(() => startup.monitor.Count(m => m.Visible) == 3);

                // Each label is the number, a newline, then a name. An empty number leaves the
                // label starting with the newline. The internal call shows the caller name passed
                // to Offer rather than a looked-up trader.
                Assert.Equal(new[] { "2109999999\nΑγνωστος", "\nΑπόκρυψη αριθμού", "21\nReception" },
                    startup.monitor.Take(3).Select(m => m.lblTrader.Text).ToArray());
            });
        }

        /// <summary>
        /// Start(abands: 1) turns on the keeping of abandoned calls that the second half of the
        /// test checks.
        /// </summary>
        [Fact]
        public void HangingUpAnAnsweredCallLogsItAndWritesItsCrmAction()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start(abands: 1);
                Startup startup = Erp.Licensed();
                int trdr = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");

                TapiCall call = Erp.Line().Offer("2101234567", "Alpha");
                PopupShowing(startup, "Offering");
                call.Answer();
                PopupShowing(startup, "Connected");
                call.HangUp();
                // The call is closed once startup.sCalls is empty; only then are the log and the
                // action read.
                Harness.WaitUntil(() => startup.sCalls.Count == 0);

                // The answered inbound call should give one log row. It carries direction "In",
                // the number, the trader name as CLIP, extension "201", the trader id and company
                // 1000.
                XTable logged = support.GetSQLDataSet("SELECT * FROM CCCPBXCALLS");
                Assert.Equal(1, logged.Count);
                Assert.Equal("In", logged[0, "DIRECTION"]);
                Assert.Equal("2101234567", logged[0, "PHONE"]);
                Assert.Equal("Alpha SA", logged[0, "CLIP"]);
                Assert.Equal("201", logged[0, "EXT"]);
                Assert.Equal(trdr, Convert.ToInt32(logged[0, "TRDR"]));
                Assert.Equal(1000, Convert.ToInt32(logged[0, "COMPANY"]));
                // Closing the call also writes one SOACTION in series 1001, tied to the trader,
                // with the caller's number in VARCHAR02.
                XTable action = support.GetSQLDataSet("SELECT * FROM SOACTION");
                Assert.Equal(1, action.Count);
                Assert.Equal(1001, Convert.ToInt32(action[0, "SERIES"]));
                Assert.Equal(trdr, Convert.ToInt32(action[0, "TRDR"]));
                Assert.Equal("2101234567", action[0, "VARCHAR02"]);

                // The station keeps abandoned calls: one that is never answered is logged as such.
                Erp.Line().Offer("2101234567", "Alpha").HangUp();
                // The call that was never answered becomes the second log row, at index 1.
                Harness.WaitUntil(() => support.GetSQLDataSet("SELECT * FROM CCCPBXCALLS").Count == 2);
                Assert.Equal("Aband", support.GetSQLDataSet("SELECT * FROM CCCPBXCALLS")[1, "DIRECTION"]);
            });
        }

        /// <summary>
        /// Hangs up while the window thread is kept busy, so the connector finishes the call before
        /// any window message is handled. The call must still be logged exactly once.
        /// </summary>
        [Fact]
        public void AnAnsweredCallIsLoggedWhenTheWindowThreadIsBusyAsItEnds()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");
                TapiCall call = Erp.Line().Offer("2101234567", "Alpha");
                call.Answer();
                PopupShowing(startup, "Connected");

                // SpinUntil blocks the window thread for up to 10 s. The assertion fails if the
                // connector's only call never reaches Idle in that time.
                call.HangUp();
                // The window thread pumps no messages until the connector has merged the call's Idle.
                Assert.True(System.Threading.SpinWait.SpinUntil(
                    () => S1Init.tapiConnect.PhoneCalls.Single().CallState == PbxConnector.Connector.CallState.Idle, 10000));

                // Once messages flow again, the add-in catches up on the ended call and writes a
                // single row.
                Harness.WaitUntil(() => startup.sCalls.Count == 0);
                Assert.Equal(1, support.GetSQLDataSet("SELECT * FROM CCCPBXCALLS").Count);
            });
        }

        /// <summary>
        /// Two traders share one number, and only the first has an open SOACTION (series 1004,
        /// ACTSTATUS 1). EnableRefJobs lets the popup list related jobs.
        /// </summary>
        [Fact]
        public void ThePopupsCommandsReachTheErpAndTheKillButtonEndsAStuckCall()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                int trdr = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");
                Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Beta SA", "2101234567");
                Erp.Insert(support, "SOACTION", "COMPANY, SERIES, SOACTIONCODE, TRNDATE, TRDR, ACTSTATUS", 1000, 1004, "T1", DateTime.Today, trdr, 1);
                startup.appValues.EnableRefJobs = true;
                Erp.Line().Offer("2101234567", "Alpha").Answer();
                Monitor popup = PopupShowing(startup, "Connected");

                // The OpenContact menu item sends the ERP a CUSTOMER command that auto-locates the
                // selected trader in a modeless window.
                popup.dataGridViewTraders.ContextMenuStrip.Items["OpenContact"].PerformClick();
                Assert.Equal("CUSTOMER[AUTOLOCATE=" + trdr + ",STYLE=MODELESS]", ErpHost.Commands.Last());

                // A trader's related jobs are listed when its row is clicked, and none for a trader without jobs.
                Func<string, int> clickRow = name =>
                {
                    DataGridViewRow row = popup.dataGridViewTraders.Rows.Cast<DataGridViewRow>().Single(r => r.Cells[0].Value.ToString() == name);
                    var cell = popup.dataGridViewTraders.GetCellDisplayRectangle(0, row.Index, false);
                    // Raises the grid's private mouse-click handler at a point 2 px inside the
                    // row's first cell. The count of items under toolStripMenuRefJobs is then that
                    // trader's job list.
                    Harness.Raise(popup, "dataGridViewTraders_MouseClick", popup.dataGridViewTraders, new MouseEventArgs(MouseButtons.Left, 1, cell.X + 2, cell.Y + 2, 0));
                    return ((ToolStripMenuItem)popup.dataGridViewTraders.ContextMenuStrip.Items["toolStripMenuRefJobs"]).DropDownItems.Count;
                };
                Assert.Equal(1, clickRow("Alpha SA"));
                Assert.Equal(0, clickRow("Beta SA"));

                // Double-clicking the status label copies a dump of the call's fields to the
                // clipboard.
                Harness.Raise(popup, "lblLineStatus_DoubleClick", popup.lblLineStatus, EventArgs.Empty);
                Assert.Contains("CallState  :Connected", Clipboard.GetText());

                // Harness.Answer is set before the click, so any dialog the kill button raises
                // gets Yes.
                Harness.Answer = DialogResult.Yes;
                ((Button)popup.Controls["btnKillCall"]).PerformClick();
                // The killed call leaves sCalls and is logged once.
                Harness.WaitUntil(() => startup.sCalls.Count == 0);
                Assert.Equal(1, support.GetSQLDataSet("SELECT * FROM CCCPBXCALLS").Count);
            });
        }

        [Fact]
        public void ATransferredCallReachesTheAddInAndThePopupsHistoryShowsTheTransfer()
        {
            Harness.OnUiThread(() =>
            {
                Erp.Start();
                Startup startup = Erp.Licensed();
                var reported = new List<PbxConnector.Connector.CallStatus>();
                // Records every status the connector reports. The list is locked when added to
                // because the handler may run off the window thread.
                S1Init.tapiConnect.NotifyOnCallChange += (s, e) => { lock (reported) reported.Add(e); };
                TapiCall call = Erp.Line().Offer("2101234567", "Alpha");
                call.Answer();
                Monitor popup = PopupShowing(startup, "Connected");
                // The call's start time before the transfer; a later start time on the same single
                // call shows the transfer was taken in.
                DateTime connectedAt = startup.sCalls.Single().StartTime;

                call.Transfer("2109876543", "Beta");

                Harness.WaitUntil(() => startup.sCalls.Single().StartTime > connectedAt);
                // The last reported status carries the new caller id and the reason Transfer.
                Assert.Equal(("2109876543", "Transfer"), (reported.Last().CallerId, reported.Last().PhoneCall.CallReasons.ToString()));
                Harness.Raise(popup, "lblLineStatus_DoubleClick", popup.lblLineStatus, EventArgs.Empty);
                Assert.Contains("CallerId   :2109876543\nCallerName :Beta\n", Clipboard.GetText());
                Assert.Contains("CallReasons:Transfer\nCallState  :Connected", Clipboard.GetText());
            });
        }

        /// <summary>
        /// With the clipboard dialer on, copied text is filtered into a number and offered in a
        /// balloon. Clicking the balloon dials that number with a leading 0.
        /// </summary>
        [Fact]
        public void ACopiedNumberThatPassesTheFilterIsOfferedAndDialledFromTheBalloon()
        {
            Harness.OnUiThread(() =>
            {
                Erp.Start();
                Startup startup = Erp.Licensed();
                startup.appValues.UserSettings.CliboardDialer = true;
                // Clears any earlier balloon so that it cannot satisfy the checks below.
                Harness.CloseBalloon();

                Clipboard.SetText("210-123");
                // Pumps for 1.5 s rather than waiting, because the check is that "210-123" yields
                // no balloon.
                Harness.Pump(1500);
                Assert.Null(Harness.Balloon());

                // Separators are dropped: "210-123.4567" becomes 2101234567, which is dialled as
                // 02101234567.
                Clipboard.SetText("210-123.4567");
                Harness.WaitUntil(() => Harness.Balloon()?.Text == "2101234567");
                Harness.Raise(Harness.Balloon(), "HandleMouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));

                Harness.WaitUntil(() => Erp.Line().Addresses[0].Calls.Length == 1);
                Assert.Equal("02101234567", Erp.Line().Addresses[0].Calls[0].CalledId);

                // Words and spaces are dropped too: "Tel 210 765 4321" becomes 2107654321, which
                // becomes the second call, 02107654321.
                Clipboard.SetText("Tel 210 765 4321");
                Harness.WaitUntil(() => Harness.Balloon()?.Text == "2107654321");
                Harness.Raise(Harness.Balloon(), "HandleMouseDown", null, new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                Harness.WaitUntil(() => Erp.Line().Addresses[0].Calls.Length == 2);
                Assert.Equal("02107654321", Erp.Line().Addresses[0].Calls[1].CalledId);
            });
        }

        /// <summary>
        /// Three actions are seeded, where ACTTYPE 0 is inbound and 1 is outbound. The first has
        /// the direction but not the number, and the second the number but not the direction. Only
        /// the third matches, and its COMMENTS come back as Subject.
        /// </summary>
        [Fact]
        public void TheLastCallOfANumberIsFoundByItsNumberAndDirection()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                foreach (var (phone, direction, comments) in new[] { ("2109999999", 0, "Other"), ("2101234567", 1, "Out"), ("2101234567", 0, "In") })
                    Erp.Insert(support, "SOACTION", "COMPANY, VARCHAR02, ACTTYPE, COMMENTS", 1000, phone, direction, comments);

                SCall found = new CallHistoryService().FindLastCallByPhoneAndDirection("2101234567", PbxConnector.Connector.CallDirection.In);

                Assert.Equal(("In", "2101234567"), (found.Subject, found.TraderPhone));
            });
        }

        [Fact]
        public void ADueReminderOfTheUserShowsItsBalloon()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                // An unexecuted reminder for user 7, due five minutes ago. The test name treats it
                // as the current user's.
                support.ExecuteSQL("INSERT INTO SOCOMMAND(SOEXECUSER, SOEXECUTED, NEXECDATE, SOVAL) VALUES(:1, :2, :3, :4)",
                    7, 0, DateTime.Now.AddMinutes(-5), "Call Alpha back");
                startup.appValues.UserSettings.Reminds = true;
                startup.appValues.UserSettings.RemindDelay = 1;
                Harness.CloseBalloon();

                // Allows up to 65000 ms for the reminder check, set with RemindDelay 1, to raise
                // the balloon.
                Harness.WaitUntil(() => Harness.Balloon()?.Text == "Call Alpha back", 65000);
            });
        }

        /// <summary>
        /// Opens the extension monitor from the tray menu and follows each call's line text:
        /// "connected", then "hold", then gone on hang-up. A second call that is never held must
        /// also leave no line once sCalls is empty.
        /// </summary>
        [Fact]
        public void TheExtensionMonitorListsConnectedAndHeldCallsUntilTheyEnd()
        {
            Harness.OnUiThread(() =>
            {
                Erp.Start();
                Startup startup = Erp.Licensed();
                startup.appValues.CallActionsEnable = true;
                startup.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Show Monitor").PerformClick();
                // Reads the lblCalled text of every MonitorLine now on the extension monitor.
                Func<string[]> lines = () => startup.extMonitor.Controls.OfType<MonitorLine>().Select(m => m.lblCalled.Text).ToArray();

                TapiCall call = Erp.Line().Offer("2101234567", "Alpha");
                call.Answer();
                Harness.WaitUntil(() => lines().SequenceEqual(new[] { "connected" }));
                call.Hold();
                Harness.WaitUntil(() => lines().SequenceEqual(new[] { "hold" }));
                call.HangUp();
                Harness.WaitUntil(() => lines().Length == 0);

                TapiCall unheld = Erp.Line().Offer("2101234567", "Alpha");
                unheld.Answer();
                Harness.WaitUntil(() => lines().SequenceEqual(new[] { "connected" }));
                unheld.HangUp();
                Harness.WaitUntil(() => startup.sCalls.Count == 0);
                Assert.Empty(lines());
            });
        }
    }
}
