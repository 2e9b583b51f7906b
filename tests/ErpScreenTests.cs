/*
 * Opens ERP screens through ErpHost and checks the UserCallControl the add-in inserts into each.
 * The control's cms menu holds the phone slots of the record located on the screen. Its callButton
 * or a menu item dials through Erp.Line(), and each placed call shows the dialled number with a
 * leading 0 as CalledId.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using JulMar.Atapi;
using Lanrivo;
using LanrivoErp;
using TelsaTo;
using TelsaTo.Forms;
using Xunit;

namespace Tests
{
    public class ErpScreenTests
    {
        /// <summary>
        /// The texts of the control's menu items, empty slots included.
        /// </summary>
        private static string[] Menu(UserCallControl control)
        {
            return control.cms.Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();
        }

        /// <summary>
        /// The customer screen gets exactly one control, inserted under the panel key shown. Its
        /// menu lists PHONE01, PHONE02 and an empty third slot, and the button dials PHONE01. A
        /// trader without phones dials nothing, so one call remains.
        /// </summary>
        [Fact]
        public void ACustomerScreenGetsTheCallControlWhoseButtonDialsTheFirstPhone()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Erp.Licensed();
                int alpha = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01, PHONE02", 1000, 13, "Alpha SA", "2101234567", "2107654321");
                int beta = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME", 1000, 13, "Beta SA");

                int screen = ErpHost.OpenScreen(support.Handle, "CUSTOMER", out int attached);
                var inserted = ErpHost.InsertedControls(screen).Single();
                Assert.Equal("+PANEL(pg2pl2pg1pl1,make a call)", inserted.Key);
                var control = (UserCallControl)inserted.Value;

                ErpHost.Locate(screen, alpha);
                Assert.Equal(new[] { "2101234567", "2107654321", "" }, Menu(control));
                control.callButton.PerformClick();
                Assert.Equal("02101234567", Erp.Line().Addresses[0].Calls.Single().CalledId);

                ErpHost.Locate(screen, beta);
                control.callButton.PerformClick();
                Assert.Single(Erp.Line().Addresses[0].Calls);
            });
        }

        /// <summary>
        /// An action's VARCHAR02 holds comma-separated numbers. A blank action places no call. Two
        /// numbers fill two slots plus an empty one. The second item dials 06971234567, and the
        /// button adds a second call.
        /// </summary>
        [Fact]
        public void AnActionScreenDialsTheNumbersOfItsActionButNotABlankOne()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Erp.Licensed();
                int action = Erp.Insert(support, "SOACTION", "COMPANY, VARCHAR02", 1000, "2101234567,6971234567");
                int blank = Erp.Insert(support, "SOACTION", "COMPANY", 1000);
                int four = Erp.Insert(support, "SOACTION", "COMPANY, VARCHAR02", 1000, "21,22,23,24");

                int screen = ErpHost.OpenScreen(support.Handle, "SOCALL", out int attached);
                var control = (UserCallControl)ErpHost.InsertedControls(screen).Single().Value;

                ErpHost.Locate(screen, blank);
                control.callButton.PerformClick();
                Assert.Empty(Erp.Line().Addresses[0].Calls);

                ErpHost.Locate(screen, action);
                Assert.Equal(new[] { "2101234567", "6971234567", "" }, Menu(control));
                control.cms.Items[1].PerformClick();
                Assert.Equal("06971234567", Erp.Line().Addresses[0].Calls.Single().CalledId);
                control.callButton.PerformClick();
                Assert.Equal(2, Erp.Line().Addresses[0].Calls.Length);

                // Four numbers fill only three slots, the fourth dropped. The SOTASK screen shows
                // the same three for that action.
                ErpHost.Locate(screen, four);
                Assert.Equal(new[] { "21", "22", "23" }, Menu(control));
                screen = ErpHost.OpenScreen(support.Handle, "SOTASK", out attached);
                control = (UserCallControl)ErpHost.InsertedControls(screen).Single().Value;
                ErpHost.Locate(screen, four);
                Assert.Equal(new[] { "21", "22", "23" }, Menu(control));
            });
        }

        /// <summary>
        /// With the service-card option on and its panel set, a card shows its trader's PHONE01, an
        /// empty slot and FAX. A card whose TRDR, alpha + 100, matches no seeded trader gets three
        /// empty slots.
        /// </summary>
        [Fact]
        public void AServiceCardShowsTheNumbersOfItsTraderAndBlanksThemWithoutOne()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                startup.appValues.EnableCallBtnOnSrvCard = true;
                startup.appValues.CallBtnPanelSrvCard = "Panel1";
                int alpha = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01, FAX", 1000, 13, "Alpha SA", "2101234567", "2101234568");
                int card = Erp.Insert(support, "SRVCARD", "COMPANY, TRDR", 1000, alpha);
                int orphan = Erp.Insert(support, "SRVCARD", "COMPANY, TRDR", 1000, alpha + 100);

                int screen = ErpHost.OpenScreen(support.Handle, "SRVCARD", out int attached);
                var control = (UserCallControl)ErpHost.InsertedControls(screen).Single().Value;

                ErpHost.Locate(screen, card);
                Assert.Equal(new[] { "2101234567", "", "2101234568" }, Menu(control));
                ErpHost.Locate(screen, orphan);
                Assert.Equal(new[] { "", "", "" }, Menu(control));
            });
        }

        /// <summary>
        /// The form is opened for the unknown caller's number, the trader and the caller's popup.
        /// Pressing OK with no names shows a message, saves nothing and leaves the form open. Once
        /// the names are filled in, the contact is saved as NAME2 (given name), NAME (surname),
        /// PHONE1 (the caller's number) and MOBILEPHONE, and linked to the trader through TRDPRSN.
        /// It is then opened in the ERP, the popup label is updated and the form is disposed.
        /// </summary>
        [Fact]
        public void AddContactSavesAContactLinkedToTheTraderAndRefusesEmptyNames()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Startup startup = Erp.Licensed();
                int alpha = Erp.Insert(support, "TRDR", "COMPANY, SODTYPE, NAME, PHONE01", 1000, 13, "Alpha SA", "2101234567");
                Erp.Line().Offer("2109999999", "");
                Harness.WaitUntil(() => startup.monitor[0].Visible);

                var form = new FrmAddContact(startup, "2109999999", alpha, startup.monitor[0]);
                form.Show();
                // Clears earlier messages so the check below sees only what this click shows.
                Harness.Messages.Clear();
                ((Button)form.Controls["buttonΟΚ"]).PerformClick();
                Assert.Contains("Δεν υπάρχουνε περιγραφές στα ονόματα", Harness.Messages);
                Assert.Equal(0, support.GetSQLDataSet("SELECT * FROM PRSN").Count);
                Assert.True(form.Visible);

                form.Controls["textBoxName"].Text = "Nikos";
                form.Controls["textBoxSurName"].Text = "Papas";
                form.Controls["textBoxMobile"].Text = "6971234567";
                ((Button)form.Controls["buttonΟΚ"]).PerformClick();

                XTable person = support.GetSQLDataSet("SELECT * FROM PRSN");
                Assert.Equal(1, person.Count);
                Assert.Equal(new object[] { "Nikos", "Papas", "2109999999", "6971234567" },
                    new[] { person[0, "NAME2"], person[0, "NAME"], person[0, "PHONE1"], person[0, "MOBILEPHONE"] });
                int prsn = Convert.ToInt32(person[0, "PRSN"]);
                Assert.Equal(alpha, Convert.ToInt32(support.SQL("SELECT TRDR FROM TRDPRSN WHERE PRSN = :1", prsn)));
                Assert.Equal("PRSNOUT[AUTOLOCATE=" + prsn + ",STYLE=MODELESS]", ErpHost.Commands.Last());
                Assert.Equal("2109999999\nNikos Papas", startup.monitor[0].lblTrader.Text);
                Assert.True(form.IsDisposed);
            });
        }
    }
}
