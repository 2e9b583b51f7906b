/*
 * Bridges a host program, reached through native handles and XInterop calls, to managed code
 * loaded at run time. XSupport keeps a static registry of instances keyed by handle. Each instance
 * holds the modules and hosted forms it created, and most members pack strings and pointers into
 * an Invoke call and read results back through out pointers. Code classes are found by reflection
 * in assemblies that LoadAssembly or CallFunction loads, using a static search-path list and an
 * assembly cache that all instances share. XRow forwards field access and record operations to the
 * XTable it wraps.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.Text;
using System.Reflection;
using System.IO;
using System.Data;
using System.Windows.Interop;
using Lanrivo.Interop;

namespace Lanrivo
{
    public partial class XSupport : XDisposable
    {
        /// <summary>
        /// Modules owned by this instance; UnloadModule disposes and removes them by handle.
        /// </summary>
        private List<XModule> XModules;
        public AccessDelegate AccessDlg;
        public XConnectionInfo Info;
        public System.Text.Encoding enc;
        /// <summary>
        /// Hosted forms and controls, created on the first AddControlForm call, so null means none
        /// were added yet.
        /// </summary>
        private List<FormInfo> Forms;
        /// <summary>
        /// Registry of live instances that FindPrg searches; Init adds each new instance and DelPrg
        /// removes it.
        /// </summary>
        internal static List<XSupport> Programs = new List<XSupport>();
        /// <summary>
        /// Cache of assemblies loaded by CallFunction, keyed by module name, so each one is loaded
        /// once per process.
        /// </summary>
        private static System.Collections.Specialized.ListDictionary extasm
            = new System.Collections.Specialized.ListDictionary();
        /// <summary>
        /// Ordered folders that LoadExtended and TryLoad probe; the first folder holding the file
        /// wins.
        /// </summary>
        private static List<string> SearchPaths = new List<string>();
        /// <summary>
        /// Stays null until the first CallFunction, so it also marks that resolution setup has been
        /// done.
        /// </summary>
        private static AppDomain currentDomain;
        private const string netpathfile = @"X:\sites\netpath.txt";

        public XConnectionInfo ConnectionInfo
        {
            get
            {
                return Info;
            }
        }

        /// <summary>
        /// Registers the instance in Programs, so FindPrg will return it for the same handle later.
        /// </summary>
        private void Init(int ahandle)
        {
            handle = ahandle;
            XModules = new List<XModule>();
            Programs.Add(this);
        }

        /// <summary>
        /// Closes and disposes every hosted item before the list is emptied, so no window outlives
        /// the instance's list.
        /// </summary>
        internal void ClearAll()
        {
            if (Forms != null)
            {
                foreach (FormInfo finfo in Forms) {
                    ClearItem(finfo.form);
                }
                Forms.Clear();
            }
        }

        internal void DelPrg()
        {
            Programs.Remove(this);
        }

        static void ThrowError(string error, string prm = "")
        {
            throw new Exception(string.Format(error, prm));
        }

        static Assembly LoadExtended(Object sender, ResolveEventArgs args)
        {
            string alibname = new AssemblyName(args.Name).Name;
            if (!alibname.EndsWith(".dll", StringComparison.OrdinalIgnoreCase))
                alibname += ".dll";
            foreach (string apath in SearchPaths)
            {
                string asite = Path.Combine(apath, alibname);
                if (File.Exists(asite))
                    return Assembly.LoadFile(asite);
            }
            return null;
        }

        /// <summary>
        /// Probes the search paths first; if no folder holds the file, it falls back to
        /// Assembly.LoadFrom with the name as given, which is resolved against the current
        /// directory.
        /// </summary>
        public Assembly TryLoad(string modulename)
        {
            foreach (string apath in SearchPaths)
            {
                string asite = Path.Combine(apath, modulename);
                if (File.Exists(asite))
                    return Assembly.LoadFile(asite);
            }
            return Assembly.LoadFrom(modulename);
        }

        /// <summary>
        /// Adds each trimmed, non-empty line as a path, skipping duplicates. Any read error, such
        /// as a missing file, is swallowed, so it then adds nothing.
        /// </summary>
        static void AddPaths(string afilename)
        {
            try
            {
                foreach (string aline in File.ReadAllLines(afilename))
                {
                    string apath = aline.Trim();
                    if (!String.IsNullOrEmpty(apath) && SearchPaths.IndexOf(apath) < 0)
                        SearchPaths.Add(apath);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Runs a static method named "Type.Method" in a named assembly, passing this instance and
        /// prm. For example, "Tools.Calc.Run" splits at the last dot into type "Tools.Calc" and
        /// method "Run".
        /// </summary>
        public string CallFunction(string modulename, string functionname, string prm)
        {
            // The first call of any instance hooks assembly resolution and fills the shared search
            // path list: the folder of this library first, then paths listed in netpath.txt and in
            // the file named by netpathfile. Paths are tried in that order.
            if (currentDomain == null)
            {
                currentDomain = AppDomain.CurrentDomain;
                currentDomain.AssemblyResolve += new ResolveEventHandler(LoadExtended);
                SearchPaths.Add(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                AddPaths("netpath.txt");
                AddPaths(netpathfile);
            }
            Assembly aasm = null;
            object result = null;
            try
            {
                // A ListDictionary lookup of an absent key gives null, which leads to a load and a
                // cache entry below.
                aasm = (Assembly)extasm[modulename];
            }
            catch
            {
            }
            if (aasm == null)
            {
                aasm = Assembly.Load(modulename);
                extasm.Add(modulename, aasm);
            }
            int lastSpace = functionname.LastIndexOf('.');
            // The type name is the part of functionname before the last dot.
            string atype = functionname.Substring(0, lastSpace);
            Type type = aasm.GetType(atype);
            if (type != null)
            {
                atype = functionname.Substring(lastSpace + 1);
                MethodInfo methodInfo = type.GetMethod(atype);
                if (methodInfo != null)
                {
                    try
                    {
                        // The target must be static (the first Invoke argument is null) and must
                        // accept an XSupport and a string.
                        result = methodInfo.Invoke(null, new object[] { this, prm });
                    }
                    catch (Exception ex)
                    {
                        // A failure inside the called method comes back as a result string rather
                        // than an exception; the inner exception is used because Invoke wraps the
                        // real one.
                        result = "Exception: " + (ex.InnerException ?? ex).Message;
                    }
                }
                else
                {
                    ThrowError("No such method [{0}].", atype);
                }
            }
            else
            {
                ThrowError("No such type [{0}].", atype);
            }
            return result.ToString();
        }

        /// <summary>
        /// Reads three host strings from p[0], p[1] and p[2], writes the result string into the
        /// slot at p[3], and returns 0 to the host.
        /// </summary>
        public unsafe int DoCallFunction(int* p)
        {
            string RetVal = null;
            RetVal = CallFunction(XInterop.GetDelphiString(p[0]), XInterop.GetDelphiString(p[1]), XInterop.GetDelphiString(p[2]));
            XInterop.SetDelphiString(p[3], RetVal);
            return 0;
        }

        /// <summary>
        /// Sorts the TXCode subclasses of an assembly. A class named S1Init (any case) is created,
        /// bound to this instance and initialized at once; every other one is stored for
        /// LoadModule, so this must run before LoadModule.
        /// </summary>
        public void LoadAssembly(string modulename)
        {
            Assembly amodule = Assembly.LoadFrom(modulename);
            if (amodule != null)
            {
                Type[] attrs;
                try
                {
                    attrs = amodule.GetTypes();
                }
                catch (ReflectionTypeLoadException ex)
                {
                    // Types whose base lives in an assembly that this runtime lacks (WPF windows under
                    // Mono) cannot load; the others still can.
                    attrs = Array.FindAll(ex.Types, t => t != null);
                }
                for (int cnt = 0; cnt < attrs.Length; cnt++)
                {
                    if (attrs[cnt].IsSubclassOf(typeof(TXCode)))
                    {
                        if (attrs[cnt].Name.Equals("S1Init", StringComparison.OrdinalIgnoreCase))
                        {
                            TXCode xcode = (TXCode)Activator.CreateInstance(attrs[cnt]);
                            xcode.XSupport = this;
                            xcode.Initialize();
                        }
                        else
                        {
                            S1types.Add(attrs[cnt]);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Code classes collected by LoadAssembly, from which LoadModule creates instances.
        /// </summary>
        List<Type> S1types = new List<Type>();
        public XSupport(int handle)
        {
            Init(handle);
        }

        public static void FreeObject(int handle)
        {
            XInterop.Invoke(handle, XFunctions.XSupport_FreeObject, 0, 0, 0);
        }

        /// <summary>
        /// A type matches when its name equals one of codes (case-insensitive). Failing that, it
        /// matches when its WorksOnAttribute's ModuleNames equals the whole module name, so the
        /// attribute is only consulted when no code name matched.
        /// </summary>
        private bool WorksOn(Type type, string ModuleName, string[] codes)
        {
            WorksOnAttribute atr;
            if (codes != null)
            {
                foreach (string acode in codes)
                {
                    if (acode.Equals(type.Name, StringComparison.OrdinalIgnoreCase))
                        return true;
                }
            }
            atr = (WorksOnAttribute)Attribute.GetCustomAttribute(type, typeof(WorksOnAttribute));
            return (atr != null) && ModuleName.Equals(atr.ModuleNames, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// All code objects matching one call share a single new XModule for Ptr. For example, two
        /// matching types give one module and a return of 2. With CreateForce and no match, an
        /// empty module is still added and 1 is returned.
        /// </summary>
        internal int LoadModule(string ModuleName, bool CreateForce, string[] codes, int Ptr)
        {
            XModule module = null;
            int Count = 0;
            foreach (Type type in S1types)
            {
                if (WorksOn(type, ModuleName, codes))
                {
                    TXCode xcode = (TXCode)Activator.CreateInstance(type);
                    if (xcode != null)
                    {
                        if (module == null)
                        {
                            XModules.Add(module = new XModule(Ptr, this, false));
                        }
                        module.AddXCode(xcode);
                        Count++;
                    }
                }
            }
            if (CreateForce && (Count == 0))
            {
                XModules.Add(new XModule(Ptr, this, false));
                Count = 1;
            }
            return Count;
        }

        /// <summary>
        /// Walks backwards so RemoveAt does not shift an unvisited entry; each module with the
        /// handle is disposed and removed.
        /// </summary>
        internal void UnloadModule(int Ptr)
        {
            for (int cnt = XModules.Count - 1; cnt >= 0; cnt--)
            {
                if (XModules[cnt].Handle == Ptr)
                {
                    XModules[cnt].Dispose();
                    XModules.RemoveAt(cnt);
                }
            }
        }

        /// <summary>
        /// Returns the registered instance for the handle, or a new one, which its constructor adds
        /// to Programs.
        /// </summary>
        internal static XSupport FindPrg(int handle)
        {
            if (Programs != null)
            {
                foreach (XSupport aprg in Programs)
                {
                    if (aprg.Handle == handle)
                        return aprg;
                }
            }
            return new XSupport(handle);
        }

        /// <summary>
        /// Handle 0 always gives null. A found module is flagged with Destroy = 1 when dispose is
        /// set. A module created here on a miss is not added to XModules.
        /// </summary>
        internal XModule GetModuleFromHandle(int handle, bool create, bool dispose = false)
        {
            if (handle != 0)
            {
                foreach(XModule afit in XModules)
                {
                    if (afit.Handle == handle)
                    {
                        if (dispose)
                            afit.Destroy = 1;
                        return afit;
                    }
                }
                if (create)
                    return new XModule(handle, this, dispose);
            }
            return null;
        }

        /// <summary>
        /// The host writes the new module's handle into xo, which is then wrapped with dispose set.
        /// </summary>
        public unsafe XModule CreateModule(string modulename)
        {
            int xo;
            fixed (char* pm = modulename)
            {
                Invoke(XFunctions.XSupport_CreateModule, (nint)pm, (nint)(&xo), 0);
            }
            return GetModuleFromHandle(xo, true, true);
        }

        /// <summary>
        /// Fills four consecutive ints starting at prm; the caller must supply room for four.
        /// </summary>
        static unsafe void SetParamValues(int* prm, int value0, int value1, int value2 = 0, int value3 = 0)
        {
            *prm = value0;
            prm[1] = value1;
            prm[2] = value2;
            prm[3] = value3;
        }

        /// <summary>
        /// Packs the four values in order and lets XInterop return the string result for this
        /// instance's handle.
        /// </summary>
        string StrResultCall(XFunctions disp, nint prm0, nint prm1, nint prm2 = 0, nint prm3 = 0)
        {
            nint[] iparams = { prm0, prm1, prm2, prm3 };
            return XInterop.StrResultCall(Handle, disp, iparams);
        }

        public string GetUserMenu(int UserId, int AppId, int mode)
        {
            return StrResultCall(XFunctions.XSupport_GetUserMenu, UserId, AppId, mode);
        }

        public unsafe string GetEditorData(string editor, string text)
        {
            fixed (char* ptre = editor)
            fixed (char* ptrt = text)
            {
                return StrResultCall(XFunctions.XSupport_GetEditorData, (nint)ptre, (nint)ptrt);
            }
        }

        /// <summary>
        /// Static, so there is no instance handle: the first string's pointer goes in the handle
        /// argument, and ret receives the host's answer.
        /// </summary>
        public static unsafe bool CompareEncoded(string a, string b)
        {
            int ret;
            fixed (char* pa = a, pb = b)
            {
                XInterop.Invoke((nint)pa, XFunctions.CompareEncoded, (nint)pb, (nint)(&ret), 0);
            }
            return ret != 0;
        }

        /// <summary>
        /// autocreate travels as 1 or 0; a zero handle back from the host means no object, so null
        /// is returned.
        /// </summary>
        public unsafe object GetStockObj(string aname, bool autocreate)
        {
            int objptr = 0;
            fixed (char* pm = aname)
            {
                Invoke(XFunctions.XSupport_GetStockObj, (nint)pm, autocreate ? 1 : 0, (nint)(&objptr));
            }
            return objptr == 0 ? null : new XModule(objptr, this, false);
        }

        /// <summary>
        /// The date crosses as an OLE Automation double by pointer. A zero year from the host means
        /// no period was found; both outs are then 0 and the result is false.
        /// </summary>
        public unsafe bool GetYearPeriod(DateTime adate, out int year, out int period)
        {
            int adt, sDt;
            Double sDouble = adate.ToOADate();
            Invoke(XFunctions.XSupport_GetYearPeriod, (nint)(&sDouble), (nint)(&adt), (nint)(&sDt));
            if (adt != 0)
            {
                year = adt;
                period = sDt;
            }
            else
            {
                year = 0;
                period = 0;
            }
            return adt != 0;
        }

        public unsafe void SetLoginDate(DateTime date, int mode)
        {
            Double sDouble = date.ToOADate();
            Invoke(XFunctions.XSupport_SetLoginDate, (nint)(&sDouble), mode, 0);
        }

        public void XError(int listno, int err, int errtype)
        {
            Invoke(XFunctions.XSupport_XError, listno, err, errtype);
        }

        /// <summary>
        /// The host fills a 64-bit table handle; 0 yields null, and any table found is built with
        /// this instance's encoding.
        /// </summary>
        public unsafe XTable GetMemoryTable(string tablename, bool forced = false)
        {
            long sft;
            fixed (char* pt = tablename)
            {
                Invoke(XFunctions.XSupport_GetMemoryTable, (nint)pt, forced ? 1 : 0, (nint)(&sft));
            }
            return sft == 0 ? null : new XTable(sft, false, enc);
        }

        /// <summary>
        /// A control without a window handle gets one created first, so a real handle is passed; a
        /// null control passes 0.
        /// </summary>
        public unsafe int ExecS1Command(string command, Control acontrol)
        {
            int result;
            int handleval;
            if (acontrol != null)
            {
                if (!acontrol.IsHandleCreated)
                    acontrol.CreateControl();
                handleval = acontrol.Handle.ToInt32();
            }
            else
                handleval = 0;
            fixed (char* pm = command)
            {
                Invoke(XFunctions.XSupport_ExecS1Command, (nint)pm, handleval, (nint)(&result));
            }
            return result;
        }

        public object CallPublished(object module, string aname, params object[] prm)
        {
            return ((XModule)module).CallPublished(aname, prm);
        }

        /// <summary>
        /// The host writes a 32-bit item value, which is returned widened to an IntPtr.
        /// </summary>
        public unsafe IntPtr GetResourceItem(XResType restype, string itemname)
        {
            int item;
            fixed (char* pm = itemname)
            {
                Invoke(XFunctions.XSupport_GetResource, (int)restype, (nint)pm, (nint)(&item));
            }
            return new IntPtr(item);
        }

        /// <summary>
        /// Static call with handle 0. The finally block reads and releases the host-allocated
        /// output string even when the call throws.
        /// </summary>
        public static unsafe string s1WebRequest(string context, string op, string prms, out string chcontext)
        {
            char* outbuff = (char*)0;
            string result;
            try
            {
                fixed (char* a = context, b = op, c = prms)
                {
                    nint[] iparams = { (nint)a, (nint)b, (nint)c, (nint)(&outbuff) };
                    result = XInterop.StrResultCall(0, XFunctions.XSupport_WebRequest, iparams);
                }
            }
            finally
            {
                chcontext = XInterop.GetAndReleaseString(outbuff);
            }
            return result;
        }

        /// <summary>
        /// The host allocates the content-type string in outbuff, which is copied and released
        /// after the call.
        /// </summary>
        public unsafe string CallWebService(string request, out string contenttype)
        {
            char* outbuff = (char*)0;
            string result;
            fixed (char* a = request)
            {
                nint[] iparams = { (nint)a, (nint)(&outbuff) };
                result = XInterop.StrResultCall(handle, XFunctions.XSupport_CallWebService, iparams);
            }
            contenttype = XInterop.GetAndReleaseString(outbuff);
            return result;
        }

        /// <summary>
        /// Sets a public or non-public instance field, with case ignored; a type without that field
        /// is left unchanged.
        /// </summary>
        void SetFieldValue(Type type, Object obj, string fieldname, Object value)
        {
            FieldInfo fInfo = type.GetField(fieldname,
                BindingFlags.IgnoreCase | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (fInfo != null)
            {
                fInfo.SetValue(obj, value);
            }
        }

        /// <summary>
        /// FormName holds "assembly;TypeName". Ext first points to a byte string of call
        /// parameters, and the new form's window handle is later written back through it. Fewer
        /// than two parts returns -3; otherwise 0 is returned.
        /// </summary>
        internal unsafe int OpenForm(string FormName, int Ext)
        {
            int result = 0;
            string extstr = new string((sbyte*)Ext);
            string[] arrnames = FormName.Split(';');
            if (arrnames.Length >= 2)
            {
                Assembly amodule = Assembly.LoadFrom(arrnames[0]);
                if (amodule != null)
                {
                    Type aformclass = null;
                    foreach (Type atype in amodule.GetTypes())
                    {
                        if (atype.Name.Equals(arrnames[1], StringComparison.OrdinalIgnoreCase))
                        {
                            aformclass = atype;
                            break;
                        }
                    }
                    if (aformclass != null && aformclass.IsSubclassOf(typeof(Form)))
                    {
                        // The form's XSupport and XCallParams fields, when present, are set by
                        // name through reflection.
                        Form aform = (Form)Activator.CreateInstance(aformclass);
                        if (aform != null)
                        {
                            SetFieldValue(aformclass, aform, "XSupport", this);
                            if (extstr != null)
                                SetFieldValue(aformclass, aform, "XCallParams", extstr);
                            // A non-top-level form can be embedded in the host window whose handle
                            // is returned through Ext.
                            aform.TopLevel = false;
                            aform.CreateControl();
                            aform.Visible = true;
                            *((int*)Ext) = aform.Handle.ToInt32();
                            // Registered so ClearForm and ClearAll can close and dispose it later.
                            AddControlForm(aform);
                        }
                    }
                }
                else
                    result = -2;
            }
            else
                result = -3;
            return result;
        }

        /// <summary>
        /// Ext[0] is the table count, Ext[1] selects whether the schema is written, Ext[2] points
        /// to the file name and Ext[3] to an optional dataset name, all as byte strings. Data holds
        /// one 32-bit table value per table.
        /// </summary>
        internal unsafe void WriteXmlData(int* Data, int* Ext)
        {
            long sft = 0;
            string datasetname = "";
            if (Ext[3] != 0)
            {
                datasetname = new string((sbyte*)Ext[3]);
            }
            DataSet ds = new DataSet(datasetname);
            for (int cnt = 0; cnt < Ext[0]; cnt++)
            {
                ((int*)(&sft))[1] = Data[cnt];
                // Each table handle is built from the host value placed in the second int of sft,
                // with the first left zero.
                XTable atable = new XTable(sft, false, enc);
                DataTable dt = atable.CreateDataTable(true);
                ds.Tables.Add(dt);
                ds.WriteXml(new string((sbyte*)Ext[2]),
                    Ext[1] != 0 ? XmlWriteMode.WriteSchema : XmlWriteMode.IgnoreSchema);
            }
        }

        /// <summary>
        /// Data points to a string that is passed to AccessDlg; the rights it returns are written
        /// into *Ext.
        /// </summary>
        internal unsafe void AccessRigths(int* Data, int* Ext)
        {
            int value = (int)AppRights.ar_Fullaccess;
            if (AccessDlg != null)
            {
                AppRights adir = AccessDlg(new string((char*)Data));
                value = (int)adir;
                *Ext = value;
            }
        }

        /// <summary>
        /// Methods down to XGetText all call XSupport_Operations; the code passed in the last
        /// argument selects the operation, and results come back through the second argument's
        /// pointer.
        /// </summary>
        public unsafe int Locale()
        {
            int objptr = 0;
            Invoke(XFunctions.XSupport_Operations, 0, (nint)(&objptr), 0);
            return objptr;
        }

        public unsafe void Warning(string message)
        {
            fixed (char* pm = message)
            {
                Invoke(XFunctions.XSupport_Operations, (nint)pm, 0, 1);
            }
        }

        /// <summary>
        /// If the host call throws, the message is raised again here as a plain Exception.
        /// </summary>
        public unsafe void Exception(string message)
        {
            fixed (char* pm = message)
                try
                {
                    Invoke(XFunctions.XSupport_Operations, (nint)pm, 0, 2);
                }
                catch
                {
                    throw new Exception(message);
                }
        }

        public void CloseApplication()
        {
            Invoke(XFunctions.XSupport_Operations, 0, 0, 6);
        }

        public unsafe int ConnectionStatus()
        {
            int objptr = 0;
            Invoke(XFunctions.XSupport_Operations, 0, (nint)(&objptr), 11);
            return objptr;
        }

        public unsafe bool CheckModule(int module)
        {
            int retval = 0;
            Invoke(XFunctions.XSupport_Operations, (nint)(&module), (nint)(&retval), 14);
            return retval == 1;
        }

        public unsafe bool CheckAccess(string jobname)
        {
            int retval = 0;
            fixed (char* pm = jobname)
            {
                Invoke(XFunctions.XSupport_Operations, (nint)pm, (nint)(&retval), 18);
            }
            return retval == 1;
        }

        /// <summary>
        /// The host allocates the returned text; it is copied into a managed string and then freed
        /// in the finally block, even on failure.
        /// </summary>
        public unsafe string XGetText(string name)
        {
            string s;
            char* text = (char*)0;
            try
            {
                fixed (char* pm = name)
                {
                    Invoke(XFunctions.XSupport_Operations, (nint)pm, (nint)(&text), 21);
                    s = new string(text);
                    return s;
                }
            }
            finally
            {
                XInterop.FreeMem(text);
            }
        }

        /// <summary>
        /// Wraps the control in a FormInfo, which ClearForm later matches by Handle.
        /// </summary>
        internal void AddControlForm(object acontrol)
        {
            if (Forms == null)
                Forms = new List<FormInfo>();
            Forms.Add(new FormInfo(acontrol));
        }

        /// <summary>
        /// Forms are closed first. Every item except an HwndSource is then disposed as a Control.
        /// </summary>
        private static void ClearItem(object aform)
        {
            Type atype = aform.GetType();
            if (atype.IsSubclassOf(typeof(Form)))
                ((Form)aform).Close();
            if (atype != typeof(HwndSource))
                ((Control)aform).Dispose();
        }

        /// <summary>
        /// Only the first entry with a matching handle is cleared; the break is needed because the
        /// list has just been changed inside the foreach.
        /// </summary>
        internal void ClearForm(int AHandle)
        {
            if (Forms != null)
            {
                foreach (FormInfo finfo in Forms)
                {
                    if (finfo.Handle == AHandle)
                    {
                        ClearItem(finfo.form);
                        Forms.Remove(finfo);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// When the host returns a positive form handle, it is wrapped in a module, registered for
        /// UnloadModule and handed back through module.
        /// </summary>
        public unsafe int CreateEmbeddedForm(string command, Control control, ref XModule module)
        {
            int hform = 0;
            int result;
            fixed (char* pm = command)
            {
                result = Invoke(XFunctions.XSupport_CreateEmbeddedForm, (nint)pm, control.Handle.ToInt32(), (nint)(&hform));
            }
            if (hform > 0)
            {
                module = new XModule(hform, this, false);
                XModules.Add(module);
            }
            return result;
        }

        /// <summary>
        /// Passes 0 as the output pointer, so no module is created for the embedded form.
        /// </summary>
        public unsafe int CreateEmbeddedForm(string command, Control control)
        {
            int result;
            fixed (char* pm = command)
            {
                result = Invoke(XFunctions.XSupport_CreateEmbeddedForm, (nint)pm, control.Handle.ToInt32(), 0);
            }
            return result;
        }

        public int DestroyEmbeddedForm(int handle)
        {
            return Invoke(XFunctions.XSupport_DestroyEmbeddedForm, handle, 0, 0);
        }

        /// <summary>
        /// Sends the url before the request, which is the reverse of their parameter order; the
        /// content type comes back in a host buffer that is released after copying.
        /// </summary>
        public unsafe string CallWebService(string url, string request, out string contenttype)
        {
            char* outbuff = (char*)0;
            string result;
            fixed (char* a=request, b=url)
            {
                nint[] iparams = { (nint)b, (nint)a, (nint)(&outbuff) };
                result = XInterop.StrResultCall(handle, XFunctions.XSupport_CallWebServiceExt, iparams);
            }
            contenttype = XInterop.GetAndReleaseString(outbuff);
            return result;
        }

        public string GetAgentInfo()
        {
            nint[]iparams = { 0, 0, 0 };
            return XInterop.StrResultCall(handle, XFunctions.XSupport_GetAgentInfo, iparams);
        }

        public static XSupport GetSupport(string xconame, string serialno, string extraprm)
        {
            return new XSupport(xconame, serialno, extraprm);
        }

        /// <summary>
        /// The file in the program folder is a format template, so literal braces in it must be
        /// written as {{ and }}.
        /// </summary>
        public static string PrepareXCO(string xconame, params Object[] args)
        {
            return string.Format(System.IO.File.ReadAllText(System.IO.Path.Combine(XInterop.PrgPath, xconame)), args);
        }

        public static void InitCallBack(int funcptr)
        {
            XInterop.SetInvokePointer(funcptr, true);
        }

        /// <summary>
        /// A library path such as "dir\name.dll" is split into folder "dir" and file "name.dll"
        /// before loading; with no path both stay null.
        /// </summary>
        public static void InitInterop(int winhandle=0, string libname=null)
        {
            string pathname=null;
            if(libname!=null)
            {
                pathname = Path.GetDirectoryName(libname);
                libname = Path.GetFileName(libname);
            }
            XInterop.LoadLanrivo(winhandle, pathname, libname);
        }

        public static void EndInterop()
        {
            XInterop.UnloadLanrivo();
        }
    }

    /// <summary>
    /// A row view over an XTable. Every field access passes the same row selector -99 to the
    /// table's indexers, and the record operations send TDataSet_Ops codes through the table.
    /// </summary>
    public class XRow
    {
        private XTable databuf;
        internal XRow(XTable XTable)
        {
            databuf = XTable;
        }

        public object this[int fieldno]
        {
            get
            {
                return databuf[-99, fieldno];
            }
            set
            {
                databuf[-99, fieldno] = value;
            }
        }

        public object this[string fieldname]
        {
            get
            {
                return databuf[-99, fieldname];
            }
            set
            {
                databuf[-99, fieldname] = value;
            }
        }

        /// <summary>
        /// recno is passed to the host unchanged, unlike RecNo's setter, which adds 1.
        /// </summary>
        public void Edit(int recno)
        {
            databuf.Invoke(XFunctions.TDataSet_Ops, 3, recno, 0);
        }

        public void Insert()
        {
            databuf.Invoke(XFunctions.TDataSet_Ops, 4, 0, 0);
        }

        public void Post()
        {
            databuf.Invoke(XFunctions.TDataSet_Ops, 5, 0, 0);
        }

        public void Delete()
        {
            databuf.Invoke(XFunctions.TDataSet_Ops, 6, 0, 0);
        }

        public void Append()
        {
            databuf.Invoke(XFunctions.TDataSet_Ops, 7, 0, 0);
        }

        /// <summary>
        /// Converts between the host's 1-based position and a 0-based one. A host value of 5 reads
        /// as 4, and a value of 0 stays 0. Setting 4 sends 5.
        /// </summary>
        public unsafe Int32 RecNo
        {
            get
            {
                int objptr;
                databuf.Invoke(XFunctions.TDataSet_Ops, 1, (nint)(&objptr), 0);
                if (objptr > 0)
                    objptr--;
                return objptr;
            }

            set
            {
                databuf.Invoke(XFunctions.TDataSet_Ops, 2, value + 1, 0);
            }
        }
    }
}
