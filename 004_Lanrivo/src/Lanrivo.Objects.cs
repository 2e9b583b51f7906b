/*
 * Wraps objects that live in the host, such as modules and datasets, as .NET classes that hold an
 * int handle and send every request through XInterop.Invoke with a function code and three
 * pointer-sized arguments. Names go to the host as pinned UTF-16 pointers, and .NET values cross
 * as GCHandles that the receiving side frees with TakeHandle. XDisposable frees the host object on
 * dispose only when the wrapper owns it: XModule decides this from its destroy flag and XTable
 * from its owned flag. XModule also holds the code classes joined to it and the field events the
 * host fires by name.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Lanrivo.Interop;

namespace Lanrivo
{
    public delegate void XEventDlg(object Sender, XEventArgs e);

    public delegate AppRights AccessDelegate(string jobname);

    public enum AppRights
    {
        ar_Fullaccess = 2
    }

    public enum XResType
    {
    }

    public class XEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Names the module (screen) on which a code class works, e.g. [WorksOn("CUSTOMER")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class WorksOnAttribute : Attribute
    {
        public string ModuleNames { get; }

        public WorksOnAttribute(string moduleNames)
        {
            ModuleNames = moduleNames;
        }
    }

    /// <summary>
    /// The logged-in session as the host reports it.
    /// </summary>
    public class XConnectionInfo
    {
        public int UserId { get; }
        public string UserName { get; }
        public int CompanyId { get; }
        public string SerialNum { get; }

        /// <summary>
        /// info needs at least four entries, in the order user id, user name, company id and
        /// serial. Convert.ToInt32 accepts any convertible number, but the string casts throw if
        /// those entries hold other types.
        /// </summary>
        internal XConnectionInfo(object[] info)
        {
            UserId = Convert.ToInt32(info[0]);
            UserName = (string)info[1];
            CompanyId = Convert.ToInt32(info[2]);
            SerialNum = (string)info[3];
        }
    }

    internal class FormInfo
    {
        public object form;
        public int Handle;

        public FormInfo(object acontrol)
        {
            form = acontrol;
            // Reading Control.Handle creates the window handle if the control has none yet.
            Handle = ((Control)acontrol).Handle.ToInt32();
        }
    }

    /// <summary>
    /// An object that lives in the host, known by its handle.
    /// </summary>
    public class XDisposable : IDisposable
    {
        /// <summary>
        /// A value of 0 means that no host object is held.
        /// </summary>
        protected int handle;

        public int Handle
        {
            get { return handle; }
        }

        public int Invoke(XFunctions func, nint prm1, nint prm2, nint prm3)
        {
            return XInterop.Invoke(handle, func, prm1, prm2, prm3);
        }

        /// <summary>
        /// Releases the host object when this wrapper owns it.
        /// </summary>
        protected void Release(bool owned)
        {
            // The handle is zeroed in both cases, so a second Dispose cannot free the object again
            // and later Invoke calls pass 0.
            if (owned && handle != 0)
                XSupport.FreeObject(handle);
            handle = 0;
        }

        public virtual void Dispose()
        {
            // A plain XDisposable is treated as borrowed, so disposing it never frees the host
            // object.
            Release(false);
        }
    }

    /// <summary>
    /// A code class of the add-in, joined to the ERP module (screen) it works on.
    /// </summary>
    public class TXCode
    {
        public XSupport XSupport { get; set; }
        public XModule XModule { get; set; }

        public virtual void Initialize()
        {
        }

        public virtual void AfterLocate()
        {
        }
    }

    public class XModule : XDisposable
    {
        private readonly XSupport support;
        private readonly List<TXCode> xcodes = new List<TXCode>();
        /// <summary>
        /// Keys ignore case, so "on_trdr_phone01" and "ON_TRDR_PHONE01" share one entry.
        /// </summary>
        private readonly Dictionary<string, XEventDlg> events = new Dictionary<string, XEventDlg>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Non-zero when disposing this wrapper also frees the host module.
        /// </summary>
        public int Destroy;

        public XModule(int ahandle, XSupport asupport, bool destroy)
        {
            handle = ahandle;
            support = asupport;
            Destroy = destroy ? 1 : 0;
        }

        /// <summary>
        /// XSupport and XModule are set before Initialize is called, so Initialize can already use
        /// them.
        /// </summary>
        internal void AddXCode(TXCode xcode)
        {
            xcode.XSupport = support;
            xcode.XModule = this;
            xcodes.Add(xcode);
            xcode.Initialize();
        }

        internal void AfterLocate()
        {
            // Code classes run in the order in which they were added.
            foreach (TXCode xcode in xcodes)
                xcode.AfterLocate();
        }

        internal void FireEvent(string eventname)
        {
            XEventDlg dlg;
            // A name with no registered handler is ignored. Each firing gets a fresh XEventArgs.
            if (events.TryGetValue(eventname, out dlg))
                dlg(this, new XEventArgs());
        }

        public override void Dispose()
        {
            Release(Destroy != 0);
        }

        public unsafe XTable GetTable(string tablename)
        {
            // The host fills this 64-bit cell. A value of 0 means there is no such table, and null
            // is returned. The returned table is borrowed, so disposing it leaves the host table
            // alive.
            long sft = 0;
            fixed (char* pt = tablename)
            {
                Invoke(XFunctions.XModule_GetTable, (nint)pt, (nint)(&sft), 0);
            }
            return sft == 0 ? null : new XTable(sft, false, support.enc);
        }

        /// <summary>
        /// Registers a field event such as "ON_TRDR_PHONE01"; the host fires it when that field changes.
        /// </summary>
        public void SetEvent(string eventname, XEventDlg dlg)
        {
            XEventDlg registered;
            // Handlers are combined with +, so registering twice for one name runs both, and the
            // same delegate added twice runs twice.
            events[eventname] = events.TryGetValue(eventname, out registered) ? registered + dlg : dlg;
        }

        /// <summary>
        /// Puts the control on the module's screen at the place named, e.g. "+PANEL(Panel1,caption)".
        /// </summary>
        public unsafe void InsertControl(Control control, string place)
        {
            fixed (char* pp = place)
            {
                Invoke(XFunctions.XModule_InsertControl, control.Handle.ToInt32(), (nint)pp, 0);
            }
        }

        public void InsertData(bool defaults)
        {
            // The flag crosses as 1 or 0 in the first argument.
            Invoke(XFunctions.XModule_InsertData, defaults ? 1 : 0, 0, 0);
        }

        public bool LocateData(int id)
        {
            // Any non-zero host result counts as found.
            return Invoke(XFunctions.XModule_LocateData, id, 0, 0) != 0;
        }

        /// <summary>
        /// Saves the module's record and returns its id.
        /// </summary>
        public int PostData()
        {
            return Invoke(XFunctions.XModule_PostData, 0, 0, 0);
        }

        public unsafe object CallPublished(string aname, object[] prm)
        {
            nint result = 0;
            // The argument array crosses as one GCHandle. The finally block frees it even when
            // Invoke throws. The host's result handle is taken and freed after the call, and 0
            // gives null.
            nint prms = XInterop.ToHandle(prm);
            try
            {
                fixed (char* pn = aname)
                {
                    Invoke(XFunctions.XModule_CallPublished, (nint)pn, prms, (nint)(&result));
                }
            }
            finally
            {
                XInterop.TakeHandle(prms);
            }
            return XInterop.TakeHandle(result);
        }
    }

    /// <summary>
    /// A host dataset. The 64-bit reference carries the table's handle in its upper half.
    /// </summary>
    public class XTable : XDisposable
    {
        private readonly bool owned;

        public XTable(long sft, bool owned, Encoding enc)
        {
            // Only the upper 32 bits are kept. For example, sft 0x0000000500000000 gives handle 5,
            // and the lower half is dropped.
            handle = (int)(sft >> 32);
            this.owned = owned;
        }

        public override void Dispose()
        {
            Release(owned);
        }

        public int Count
        {
            // Op 8 returns the record count directly, so each read of Count is a host call.
            get { return Invoke(XFunctions.TDataSet_Ops, 8, 0, 0); }
        }

        public XRow Current
        {
            get { return new XRow(this); }
        }

        /// <summary>
        /// The field counted from 1 in the record counted from 0.
        /// </summary>
        public object this[int row, int column]
        {
            // Resolves the field name first with one more host call, then reads or writes by name.
            get { return this[row, FieldName(column)]; }
            set { this[row, FieldName(column)] = value; }
        }

        /// <summary>
        /// The field by name, case ignored; NULL reads as DBNull.
        /// </summary>
        public unsafe object this[int row, string field]
        {
            get
            {
                nint value = 0;
                fixed (char* pf = field)
                {
                    Invoke(XFunctions.TDataSet_GetField, row, (nint)pf, (nint)(&value));
                }
                // The host allocates the value's handle, and TakeHandle frees it once the object
                // is read. A zero handle reads as null.
                return XInterop.TakeHandle(value);
            }
            set
            {
                // The handle is freed in finally, so it is valid only for the length of the
                // SetField call.
                nint pv = XInterop.ToHandle(value);
                try
                {
                    fixed (char* pf = field)
                    {
                        Invoke(XFunctions.TDataSet_SetField, row, (nint)pf, pv);
                    }
                }
                finally
                {
                    XInterop.TakeHandle(pv);
                }
            }
        }

        private unsafe string FieldName(int column)
        {
            char* name = null;
            // Op 10 writes a host-allocated string pointer into name. GetAndReleaseString copies
            // that string and frees the memory.
            Invoke(XFunctions.TDataSet_Ops, 10, column, (nint)(&name));
            return XInterop.GetAndReleaseString(name);
        }

        public DataTable CreateDataTable(bool withdata)
        {
            DataTable table = new DataTable();
            int fields = Invoke(XFunctions.TDataSet_Ops, 9, 0, 0);
            for (int column = 1; column <= fields; column++)
                table.Columns.Add(FieldName(column), typeof(object));
            if (withdata)
            {
                // Count is read once before the loop. Each cell costs a name lookup and a value
                // read, so 3 fields by 10 rows make 60 host calls for the data, plus 4 for the
                // field count and column names.
                for (int row = 0, count = Count; row < count; row++)
                    table.Rows.Add(Enumerable.Range(1, fields).Select(column => this[row, column]).ToArray());
            }
            return table;
        }
    }
}
