/*
 * Tests of what log-in does to a fresh company database. The first start creates the three CCC…PBX
 * tables and stores the core version, the company defaults and the user defaults. A repeated
 * log-in neither alters them nor repeats the upgrade message. Values changed in the database are
 * read at the next log-in. A line is connected only when CCCPBXEXT has a row for this machine, and
 * a start without a licence key reports an error and keeps the call timer off.
 */
using System;
using System.Linq;
using Lanrivo;
using TelsaTo;
using TelsaTo.Services.Licence;
using Xunit;

namespace Tests
{
    public class StartTests
    {
        /// <summary>
        /// Joins each row's values with "|" into one string, so whole results can be compared as
        /// arrays.
        /// </summary>
        private static string[] Rows(XSupport support, string sql, params object[] args)
        {
            XTable table = support.GetSQLDataSet(sql, args);
            return Enumerable.Range(0, table.Count).Select(i => string.Join("|", table.CreateDataTable(true).Rows[i].ItemArray)).ToArray();
        }

        [Fact]
        public void TheFirstLogInCreatesTheTablesAndStoresTheVersionAndASecondChangesNothing()
        {
            Harness.OnUiThread(() =>
            {
                string xco = Erp.NewCompany();
                // Clearing Messages first ties the upgrade message to this log-in alone.
                Harness.Messages.Clear();
                XSupport support = Erp.LogIn(xco);

                // The pattern CCC%PBX% matches the three add-in tables, listed in name order.
                Assert.Equal(new[] { "CCCNCPBXPARAMS", "CCCPBXCALLS", "CCCPBXEXT" },
                    Rows(support, "SELECT name FROM sysobjects WHERE name LIKE :1 ORDER BY name", "CCC%PBX%"));
                // The core version is kept under COMPANY 0, apart from the per-company rows.
                Assert.Equal("1.4.0.3", support.SQL("SELECT PVALUE FROM CCCNCPBXPARAMS WHERE PARAM = :1 AND COMPANY = :2", "CORE VERSION", 0));
                Assert.Contains("Upgrade to Ver 1.4.0.0 success", Harness.Messages);
                // Table definitions and all settings rows are kept for comparison after the second
                // log-in.
                string[] tables = Rows(support, "SELECT sql FROM sysobjects WHERE name LIKE :1 ORDER BY name", "CCC%PBX%");
                string[] settings = Rows(support, "SELECT * FROM CCCNCPBXPARAMS ORDER BY COMPANY, PARAM");

                Harness.Messages.Clear();
                Erp.LogIn(xco);

                Assert.Equal(tables, Rows(support, "SELECT sql FROM sysobjects WHERE name LIKE :1 ORDER BY name", "CCC%PBX%"));
                Assert.Equal(settings, Rows(support, "SELECT * FROM CCCNCPBXPARAMS ORDER BY COMPANY, PARAM"));
                Assert.DoesNotContain("Upgrade to Ver 1.4.0.0 success", Harness.Messages);
            });
        }

        [Fact]
        public void TheFirstStartSavesTheCompanyDefaultsAndTheNextReadsAChangedValue()
        {
            Harness.OnUiThread(() =>
            {
                string xco = Erp.NewCompany();
                XSupport support = Erp.LogIn(xco);
                // The series default is stored for company 1000, the COMPANY of the connection
                // file. User settings are JSON in ExtraData, in the row whose PVALUE is the user
                // name.
                Assert.Equal("1001", support.SQL("SELECT PVALUE FROM CCCNCPBXPARAMS WHERE PARAM = :1 AND COMPANY = :2", "CrmCallsSeries", 1000));
                Assert.Contains("\"RemindDelay\":3", (string)support.SQL("SELECT ExtraData FROM CCCNCPBXPARAMS WHERE PARAM = :1 AND PVALUE = :2", "User", "tester"));

                // The values are changed directly in the database; only the next log-in can bring
                // them into appValues.
                support.ExecuteSQL("UPDATE CCCNCPBXPARAMS SET PVALUE = :1 WHERE PARAM = :2 AND COMPANY = :3", "9009", "CrmCallsSeries", 1000);
                support.ExecuteSQL("UPDATE CCCNCPBXPARAMS SET ExtraData = :1 WHERE PARAM = :2", "{\"Reminds\":true,\"RemindDelay\":5}", "User");
                Erp.LogIn(xco);

                Assert.Equal("9009", Startup.s1.appValues.CrmCallsSeries);
                Assert.True(Startup.s1.appValues.UserSettings.Reminds);
                Assert.Equal(5, Startup.s1.appValues.UserSettings.RemindDelay);
            });
        }

        [Fact]
        public void OnlyAPcWithAStationRowConnectsItsLine()
        {
            Harness.OnUiThread(() =>
            {
                string xco = Erp.NewCompany();
                XSupport support = Erp.LogIn(xco);
                // Without a station row for this machine the extension stays empty and no call
                // list exists, so no line was connected.
                Assert.Equal("", Startup.s1.extention);
                Assert.Null(S1Init.tapiConnect.PhoneCalls);

                // The row is keyed by Environment.MachineName; ABANDS 1 comes back as
                // S1Init.Abands true.
                support.ExecuteSQL("INSERT INTO CCCPBXEXT(PC, EXT, ACCESSCODE, ABANDS, MONITOR) VALUES(:1, :2, :3, :4, :5)",
                    Environment.MachineName, "202", "0", 1, 0);
                Erp.LogIn(xco);

                Assert.Equal("202", Startup.s1.extention);
                Assert.Equal("0", Startup.s1.accessCode);
                Assert.True(S1Init.Abands);
                Assert.True(Erp.Line("202").IsMonitored);
            });
        }

        [Fact]
        public void WithoutALicenceKeyTheLicenceIsAnErrorAndTheCallTimerStaysOff()
        {
            Harness.OnUiThread(() =>
            {
                Harness.Messages.Clear();
                // Erp.Start stores no licence key, so the check fails; the assert matches only the
                // start of the message.
                Erp.Start();

                Assert.Equal(LicenceType.Error, Startup.s1.appValues.LicenceStatus.LicenceType);
                Assert.False(Startup.s1.callTimer.Enabled);
                Assert.Contains(Harness.Messages, m => m.StartsWith("Δεν έχετε δικαίωμα χρήσης"));
            });
        }
    }
}
