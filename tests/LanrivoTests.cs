/*
 * Tests of the Lanrivo host layer that loads the add-in. ErpHost screens get the add-in's screen
 * classes attached, counted through the out value. A field change on an open screen reaches the
 * delegate set for it. XSupport.CallFunction finds static methods by their full names, and RecNo
 * counts from zero. The screen tests run through Harness.OnUiThread. The CallFunction and RecNo
 * tests use a bare XSupport without loading TelsaTo.dll.
 */
using System;
using Lanrivo;
using LanrivoErp;
using TelsaTo;
using Xunit;

namespace Tests
{
    public class LanrivoTests
    {
        /// <summary>
        /// Has the (XSupport, string) shape that CallFunction calls with; the prefix shows that the
        /// returned text comes from the method, not from the argument.
        /// </summary>
        public static string Echo(XSupport support, string prm)
        {
            return "echo " + prm;
        }

        /// <summary>
        /// Throws with the argument as message, so the test sees CallFunction return "Exception: "
        /// plus that message instead of letting the exception escape.
        /// </summary>
        public static string Fails(XSupport support, string prm)
        {
            throw new InvalidOperationException(prm);
        }

        [Fact]
        public void LoadAssemblyInitialisesS1InitAndKeepsTheScreenClassesForTheirModules()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.LogIn(Erp.NewCompany());
                Assert.Same(support, S1Init.xSupport);

                int attached;
                ErpHost.OpenScreen(support.Handle, "CUSTOMER", out attached);
                Assert.Equal(1, attached);
                // Passing the list of two class names makes two classes attach to SALDOC.
                ErpHost.OpenScreen(support.Handle, "SALDOC", out attached, "Customer,SoCall");
                Assert.Equal(2, attached);
                ErpHost.OpenScreen(support.Handle, "ITEM", out attached);
                Assert.Equal(0, attached);
                // With the last flag set, ITEM gets one class although the plain open got none;
                // the screen is closed again so it does not stay open.
                int screen = ErpHost.OpenScreen(support.Handle, "ITEM", out attached, null, true);
                Assert.Equal(1, attached);
                ErpHost.CloseScreen(screen);
            });
        }

        [Fact]
        public void AFieldEventRegisteredWithSetEventReachesItsDelegate()
        {
            Harness.OnUiThread(() =>
            {
                XSupport support = Erp.Start();
                Erp.Licensed();
                int attached;
                int screen = ErpHost.OpenScreen(support.Handle, "SOCALL", out attached);

                // Changing VARCHAR02 of SOACTION fires the event that SoCall registered, which
                // puts the number into its button's text.
                ErpHost.SetField(screen, "SOACTION", "VARCHAR02", "2101234567");

                Assert.Equal("Κάλεσε στο 2101234567", SoCall.button.Text);
            });
        }

        [Fact]
        public void CallFunctionRunsAStaticMethodReportsAMissingOneAndAFailureInside()
        {
            XSupport support = XSupport.GetSupport(Erp.NewCompany(), "", "");

            Assert.Equal("echo x", support.CallFunction("Tests", "Tests.LanrivoTests.Echo", "x"));
            // A missing method surfaces as an exception, while one thrown inside the method comes
            // back as text.
            Assert.Throws<Exception>(() => support.CallFunction("Tests", "Tests.LanrivoTests.Missing", "x"));
            Assert.Equal("Exception: x", support.CallFunction("Tests", "Tests.LanrivoTests.Fails", "x"));
        }

        [Fact]
        public void RecNoCountsFromZeroOverTheHostsOneBasedRecords()
        {
            XSupport support = XSupport.GetSupport(Erp.NewCompany(), "", "");
            XTable table = support.GetSQLDataSet("SELECT :1 AS N UNION ALL SELECT :2 UNION ALL SELECT :3", "a", "b", "c");

            Assert.Equal(0, table.Current.RecNo);
            // Setting 2 moves to the third row, the host's record 3, which the read of N as "c"
            // confirms.
            table.Current.RecNo = 2;

            Assert.Equal("c", table.Current["N"]);
            Assert.Equal(2, table.Current.RecNo);
        }
    }
}
