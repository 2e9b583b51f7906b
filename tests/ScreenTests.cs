/*
 * Tests that drive the add-in's forms as a user would. Tray menu items are clicked by their text,
 * and controls are found by name in the form's Controls. Harness.OpenForm picks up the form just
 * opened. The tests cover station settings saved to CCCPBXEXT and connected at the next log-in,
 * and the call history listing stored calls newest first and dialing on a double click. They also
 * check that call details are saved as one SOACTION record, which a second save updates.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using JulMar.Atapi;
using Lanrivo;
using TelsaTo;
using TelsaTo.Forms;
using Xunit;

namespace Tests
{
    public class ScreenTests
    {
        /// <summary>
        /// Single throws if the tray menu has no item with this exact text, or more than one.
        /// </summary>
        private static void ChooseFromTray(string text)
        {
            Startup.s1.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == text).PerformClick();
        }

        [Fact]
        public void StationSettingsAreSavedAndTheNextStartConnectsTheirLine()
        {
            Harness.OnUiThread(() =>
            {
                string xco = Erp.NewCompany();
                XSupport support = Erp.LogIn(xco);

                ChooseFromTray("Ρυθμίσεις σταθμού");
                TapiSettings settings = Harness.OpenForm<TapiSettings>();
                ((ComboBox)settings.Controls["cboLine"]).SelectedItem = "202";
                settings.Controls["txtAccessCode"].Text = "9";
                ((Button)settings.Controls["btnSave"]).PerformClick();
                Erp.LogIn(xco);

                Assert.Equal("202", S1Init.extention);
                Assert.Equal("9", S1Init.accessCode);
                Assert.True(Erp.Line("202").IsMonitored);

                ChooseFromTray("Ρυθμίσεις σταθμού");
                settings = Harness.OpenForm<TapiSettings>();
                // The form reopens with the saved line selected.
                Assert.Equal("202", ((ComboBox)settings.Controls["cboLine"]).SelectedItem);
                ((ComboBox)settings.Controls["cboLine"]).SelectedItem = "201";
                ((Button)settings.Controls["btnSave"]).PerformClick();
                // After the second save the table holds a single station row, now with EXT 201,
                // not one row per save.
                Assert.Equal(new object[] { "201" }, support.GetSQLDataSet("SELECT EXT FROM CCCPBXEXT").CreateDataTable(true).Rows.Cast<System.Data.DataRow>().Select(r => r[0]).ToArray());
            });
        }

        [Fact]
        public void CallHistoryListsTheStoredCallsNewestFirstAndADoubleClickDials()
        {
            Harness.OnUiThread(() =>
            {
                Erp.Start();
                // Each stored call gets an empty Trader in its Traders list before InsertRecord.
                foreach (var phone in new[] { "2101111111", "2102222222" })
                {
                    var call = new SCall { Guid = Guid.NewGuid(), Stamp = DateTime.Now, TraderPhone = phone, TraderName = "Alpha SA", Duration = 42 };
                    call.Traders.Add(new Trader());
                    Startup.s1.InsertRecord(call);
                }

                ChooseFromTray("Εμφάνιση κλήσεων");
                CallHistory history = Harness.OpenForm<CallHistory>();
                var grid = (DataGridView)history.Controls["gridCalls"];
                // The second stored number leads the grid, so row 1 is the first call, 2101111111.
                Assert.Equal(new[] { "2102222222", "2101111111" },
                    grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells["PHONE"].Value.ToString()).ToArray());

                // The handler is private, so it is invoked through reflection with the grid as
                // sender, on column 0 of row 1.
                Harness.Raise(history, "gridCalls_CellDoubleClick", grid, new DataGridViewCellEventArgs(0, 1));

                TapiAddress address = Erp.Line().Addresses[0];
                // The line's first address holds one outgoing call: access code 0, which Erp.Start
                // stores, followed by 2101111111.
                Assert.Equal("02101111111", address.Calls.Single().CalledId);
            });
        }

        [Fact]
        public void CallDetailsSavesTheCallAsAnActionAndASecondSaveUpdatesIt()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                // A customer whose PHONE01 equals the caller's number gives the monitor a trader
                // for the call.
                Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");
                Erp.Line().Offer("2101234567", "Alpha");
                // Offering the call opens the call monitor; the test waits until its first window
                // is visible.
                Harness.WaitUntil(() => startup.monitor[0].Visible);

                // Two saves with different subjects are made. After each there is exactly one
                // SOACTION row holding the latest subject, so the second save updates the first
                // row instead of adding one.
                foreach (var subject in new[] { "Asks for an offer", "Offer sent" })
                {
                    startup.monitor[0].dataGridViewTraders.ContextMenuStrip.Items["EditCallToolStripMenuItem"].PerformClick();
                    CallDetails details = Harness.OpenForm<CallDetails>();
                    details.Controls["txtSubject"].Text = subject;
                    ((Button)details.Controls["btnSave"]).PerformClick();

                    XTable actions = support.GetSQLDataSet("SELECT * FROM SOACTION");
                    Assert.Equal(1, actions.Count);
                    Assert.Equal(subject, actions[0, "COMMENTS"]);
                    // SERIES 1001 matches the CrmCallsSeries default that a first start stores for
                    // company 1000.
                    Assert.Equal(1001, Convert.ToInt32(actions[0, "SERIES"]));
                }
            });
        }
    }
}
