using System;
using Lanrivo.Interop;

namespace Lanrivo
{
    public partial class XSupport
    {
        /// <summary>
        /// Logs in to the host with the connection (XCO) file and reads the session's connection info.
        /// </summary>
        public unsafe XSupport(string xconame, string serialno, string extraprm)
        {
            int ahandle = 0;
            fixed (char* a = xconame, b = serialno, c = extraprm)
            {
                nint[] iparams = { (nint)a, (nint)b, (nint)c };
                fixed (nint* p = iparams)
                {
                    XInterop.Invoke(0, XFunctions.XSupport_Login, (nint)p, iparams.Length, (nint)(&ahandle));
                }
            }
            Init(ahandle);
            nint info = 0;
            Invoke(XFunctions.XSupport_ConnectionInfo, 0, 0, (nint)(&info));
            Info = new XConnectionInfo((object[])XInterop.TakeHandle(info));
        }

        /// <summary>
        /// Runs a query; :1, :2 ... in the text take the values in order, as parameters.
        /// </summary>
        public unsafe XTable GetSQLDataSet(string sql, params object[] args)
        {
            long sft = 0;
            SqlCall(XFunctions.XSupport_GetSQLDataSet, sql, args, &sft);
            return new XTable(sft, true, enc);
        }

        /// <summary>
        /// Runs a statement with its parameters and returns the number of rows it changed.
        /// </summary>
        public unsafe int ExecuteSQL(string sql, params object[] args)
        {
            return SqlCall(XFunctions.XSupport_ExecuteSQL, sql, args, null);
        }

        /// <summary>
        /// The first field of the query's first record, DBNull when there is none.
        /// </summary>
        public unsafe object SQL(string sql, params object[] args)
        {
            nint value = 0;
            SqlCall(XFunctions.XSupport_SQL, sql, args, &value);
            return XInterop.TakeHandle(value);
        }

        private unsafe int SqlCall(XFunctions func, string sql, object[] args, void* result)
        {
            nint prms = XInterop.ToHandle(args);
            try
            {
                fixed (char* ps = sql)
                {
                    return Invoke(func, (nint)ps, prms, (nint)result);
                }
            }
            finally
            {
                XInterop.TakeHandle(prms);
            }
        }

        // The host's way in: it calls these with its program handle and the handle of the module (screen).

        /// <summary>
        /// A screen opens: the code classes that work on it are created, joined to it and initialised.
        /// codes lists further class names, separated by commas. Returns how many classes were attached.
        /// </summary>
        public static int XLoadModule(int prghandle, string modulename, bool createforce, string codes, int ptr)
        {
            string[] acodes = codes?.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            return FindPrg(prghandle).LoadModule(modulename, createforce, acodes, ptr);
        }

        /// <summary>
        /// The screen has located a record.
        /// </summary>
        public static void XAfterLocate(int prghandle, int ptr)
        {
            FindPrg(prghandle).GetModuleFromHandle(ptr, false)?.AfterLocate();
        }

        /// <summary>
        /// A field of the screen changed: the event named "ON_table_field" reaches what SetEvent registered.
        /// </summary>
        public static void XModuleEvent(int prghandle, int ptr, string eventname)
        {
            FindPrg(prghandle).GetModuleFromHandle(ptr, false)?.FireEvent(eventname);
        }

        /// <summary>
        /// The screen closes.
        /// </summary>
        public static void XUnloadModule(int prghandle, int ptr)
        {
            FindPrg(prghandle).UnloadModule(ptr);
        }
    }
}
