using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using Lanrivo;
using TelsaTo;
using TelsaTo.Forms.CallMonitor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// What the tests share: the TAPI stand-in's lines, one UI thread for every WinForms test (with a
    /// helper that answers the add-in's message boxes), and the ERP stand-in loading the add-in.
    /// </summary>
    public static class Harness
    {
        private static Control uiHost;
        private static Thread uiThread;

        /// <summary>
        /// The texts of the message boxes shown so far.
        /// </summary>
        public static readonly List<string> Messages = new List<string>();

        /// <summary>
        /// How the helper answers the next message boxes.
        /// </summary>
        public static DialogResult Answer = DialogResult.OK;

        private static readonly List<object> timed = new List<object>();

        static Harness()
        {
            // At the end, the connectors' timers stop and the tray icons go, so that neither is cut off
            // while the process shuts down.
            AppDomain.CurrentDomain.ProcessExit += (s, e) =>
            {
                foreach (object owner in timed)
                    foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance))
                        (field.GetValue(owner) as System.Timers.Timer)?.Stop();
                OnUiThread(() =>
                {
                    timed.OfType<Startup>().ToList().ForEach(startup => startup.notify.Dispose());
                    // The UI thread then leaves its message loop, so that no window is painting while the process ends.
                    Application.OpenForms.Cast<Form>().ToList().ForEach(form => form.Dispose());
                    Application.ExitThread();
                });
                uiThread.Join(5000);
            };
        }

        /// <summary>
        /// Keeps an object whose timers are stopped when the tests end.
        /// </summary>
        public static T Track<T>(T owner)
        {
            timed.Add(owner);
            return owner;
        }

        public static void UseTapiLines()
        {
            Environment.SetEnvironmentVariable("TAPI_LINES", "201,202");
        }

        public static void WaitUntil(Func<bool> done, int milliseconds = 10000)
        {
            var clock = Stopwatch.StartNew();
            while (!done())
            {
                if (clock.ElapsedMilliseconds > milliseconds) throw new TimeoutException("The wait timed out");
                if (uiHost != null && !uiHost.InvokeRequired) Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>
        /// Lets the UI thread work for a while.
        /// </summary>
        public static void Pump(int milliseconds)
        {
            var clock = Stopwatch.StartNew();
            WaitUntil(() => clock.ElapsedMilliseconds >= milliseconds, milliseconds + 1000);
        }

        public static void CloseBalloon()
        {
            Balloon()?.Close();
        }

        /// <summary>
        /// Runs the test's body on the UI thread, where the add-in's forms and timers live.
        /// </summary>
        public static void OnUiThread(Action body)
        {
            if (uiHost == null) StartUiThread();
            Exception error = null;
            uiHost.Invoke((MethodInvoker)(() =>
            {
                try { Answer = DialogResult.OK; body(); }
                catch (Exception e) { error = e; }
            }));
            if (error != null) ExceptionDispatchInfo.Capture(error).Throw();
        }

        private static void StartUiThread()
        {
            UseTapiLines();
            var ready = new ManualResetEvent(false);
            var thread = uiThread = new Thread(() =>
            {
                var host = new Control();
                host.CreateControl();
                var answerer = new System.Windows.Forms.Timer { Interval = 50 };
                answerer.Tick += (s, e) => AnswerMessageBoxes();
                answerer.Start();
                uiHost = host;
                ready.Set();
                Application.Run();
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            ready.WaitOne();
        }

        private static void AnswerMessageBoxes()
        {
            foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToList())
            {
                Messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                box.DialogResult = Answer;
            }
        }

        public static T OpenForm<T>() where T : Form
        {
            return Application.OpenForms.OfType<T>().LastOrDefault();
        }

        /// <summary>
        /// The balloon that the tray icon shows now, if any.
        /// </summary>
        public static Form Balloon()
        {
            return Application.OpenForms.Cast<Form>().LastOrDefault(f => f.GetType().Name == "BalloonWindow" && f.Visible);
        }

        /// <summary>
        /// Clicks on a form's own handler, for events that no public member can raise.
        /// </summary>
        public static void Raise(object target, string handler, params object[] args)
        {
            target.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, args);
        }
    }

    /// <summary>
    /// The ERP stand-in as the host of the add-in: a new company database, log-in, and loading TelsaTo.dll,
    /// which runs S1Init as the ERP does.
    /// </summary>
    public static class Erp
    {
        private static readonly string folder = Path.GetDirectoryName(typeof(Erp).Assembly.Location);

        static Erp()
        {
            XSupport.InitInterop(0, Path.Combine(folder, "LanrivoErp.dll"));
        }

        /// <summary>
        /// A connection file for a new, empty database.
        /// </summary>
        public static string NewCompany()
        {
            string dir = Path.Combine(Path.GetTempPath(), "erp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            string xco = Path.Combine(dir, "erp.xco");
            File.WriteAllText(xco, "DATABASE=erp.db\nUSERID=7\nUSERNAME=tester\nCOMPANY=1000\nSERIALNUM=01102030405060\n");
            return xco;
        }

        public static XSupport LogIn(string xco)
        {
            XSupport support = XSupport.GetSupport(xco, "", "");
            support.LoadAssembly(Path.Combine(folder, "TelsaTo.dll"));
            Harness.Track(Startup.s1);
            Harness.Track(S1Init.tapiConnect);
            return support;
        }

        /// <summary>
        /// The TAPI stand-in's line of the connector that S1Init created.
        /// </summary>
        public static JulMar.Atapi.TapiLine Line(string name = "201")
        {
            return S1Init.tapiConnect.AvailableLines.Single(l => l.Name == name);
        }

        /// <summary>
        /// Adds an ERP record and returns its id (the key column is named as the table).
        /// </summary>
        public static int Insert(XSupport support, string table, string columns, params object[] values)
        {
            support.ExecuteSQL("INSERT INTO " + table + "(" + columns + ") VALUES(" +
                string.Join(", ", values.Select((v, i) => ":" + (i + 1))) + ")", values);
            return Convert.ToInt32(support.SQL("SELECT MAX(" + table + ") FROM " + table));
        }

        /// <summary>
        /// A company whose PC has a station on the line given, started; the tables come from a first start.
        /// </summary>
        public static XSupport Start(string line = "201", string accessCode = "0", int abands = 0)
        {
            string xco = NewCompany();
            XSupport support = LogIn(xco);
            support.ExecuteSQL("INSERT INTO CCCPBXEXT(PC, EXT, ACCESSCODE, ABANDS, MONITOR) VALUES(:1, :2, :3, :4, :5)",
                Environment.MachineName, line, accessCode, abands, 0);
            return LogIn(xco);
        }

        /// <summary>
        /// What a licensed start leaves: the call timer on, S1Init.startup set and the extension monitor.
        /// </summary>
        public static Startup Licensed()
        {
            Startup startup = Startup.s1;
            startup.CallTimerStatus(true);
            S1Init.startup = startup;
            startup.extMonitor = new ExtMonitor(startup);
            return startup;
        }
    }
}
