using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Lanrivo
{
    /// <summary>
    /// The function codes with which the bridge reaches the host. The host reads the three arguments by
    /// code: a number, a pointer to a UTF-16 string, a pointer to an output cell, or the handle of a .NET
    /// value (see XInterop.ToHandle).
    /// </summary>
    public enum XFunctions
    {
        XSupport_Login = 1,
        XSupport_ConnectionInfo,
        XSupport_FreeObject,
        XSupport_CreateModule,
        XSupport_GetSQLDataSet,
        XSupport_ExecuteSQL,
        XSupport_SQL,
        XSupport_GetStockObj,
        XSupport_ExecS1Command,
        XSupport_GetUserMenu,
        XSupport_GetEditorData,
        CompareEncoded,
        XSupport_GetYearPeriod,
        XSupport_SetLoginDate,
        XSupport_XError,
        XSupport_GetMemoryTable,
        XSupport_GetResource,
        XSupport_WebRequest,
        XSupport_CallWebService,
        XSupport_CallWebServiceExt,
        XSupport_Operations,
        XSupport_CreateEmbeddedForm,
        XSupport_DestroyEmbeddedForm,
        XSupport_GetAgentInfo,
        XModule_GetTable,
        XModule_InsertData,
        XModule_LocateData,
        XModule_PostData,
        XModule_InsertControl,
        XModule_CallPublished,
        /// <summary>
        /// Record operations, chosen by the first argument: 1 record number (1-based) into the cell of the
        /// second, 2 move to the record number of the second, 3 edit, 4 insert, 5 post, 6 delete, 7 append,
        /// 8 record count (returned), 9 field count (returned), 10 name of the field numbered by the second
        /// (from 1) into the string cell of the third.
        /// </summary>
        TDataSet_Ops,
        /// <summary>
        /// Field value of the record numbered by the first argument (-99: the current one), by the field
        /// name of the second; the third is the output cell for the value's handle.
        /// </summary>
        TDataSet_GetField,
        TDataSet_SetField
    }
}

namespace Lanrivo.Interop
{
    /// <summary>
    /// The host's entry: a handle, a function code and three pointer-sized arguments.
    /// </summary>
    public delegate int XInvokeProc(nint handle, int func, nint prm1, nint prm2, nint prm3);

    public static unsafe class XInterop
    {
        private static XInvokeProc invokeProc;

        /// <summary>
        /// The folder of the program that hosts the bridge.
        /// </summary>
        public static string PrgPath = AppDomain.CurrentDomain.BaseDirectory;

        /// <summary>
        /// Loads the host library from its folder (the program's folder when none is given) and binds its
        /// public static Invoke entry.
        /// </summary>
        public static void LoadLanrivo(int winhandle, string path, string libname)
        {
            Assembly lib = Assembly.LoadFrom(Path.Combine(path ?? PrgPath, libname));
            Type[] signature = { typeof(nint), typeof(int), typeof(nint), typeof(nint), typeof(nint) };
            foreach (Type type in lib.GetExportedTypes())
            {
                MethodInfo entry = type.GetMethod("Invoke", BindingFlags.Public | BindingFlags.Static, null, signature, null);
                if (entry != null && entry.ReturnType == typeof(int))
                {
                    invokeProc = (XInvokeProc)Delegate.CreateDelegate(typeof(XInvokeProc), entry);
                    return;
                }
            }
            throw new EntryPointNotFoundException("No host entry in " + libname);
        }

        public static void UnloadLanrivo()
        {
            invokeProc = null;
        }

        /// <summary>
        /// Binds the host through the address of its entry; without replace, a host already bound stays.
        /// </summary>
        public static void SetInvokePointer(nint funcptr, bool replace)
        {
            if (replace || invokeProc == null)
                invokeProc = funcptr == 0 ? null : Marshal.GetDelegateForFunctionPointer<XInvokeProc>(funcptr);
        }

        public static int Invoke(nint handle, XFunctions func, nint prm1, nint prm2, nint prm3)
        {
            if (invokeProc == null)
                throw new InvalidOperationException("The Lanrivo host is not loaded");
            return invokeProc(handle, (int)func, prm1, prm2, prm3);
        }

        /// <summary>
        /// Passes the arguments as an array (its address and length) and takes the host's string result.
        /// </summary>
        public static string StrResultCall(int handle, XFunctions func, nint[] iparams)
        {
            char* result = null;
            fixed (nint* p = iparams)
            {
                Invoke(handle, func, (nint)p, iparams.Length, (nint)(&result));
            }
            return GetAndReleaseString(result);
        }

        public static string GetDelphiString(nint p)
        {
            return p == 0 ? null : new string((char*)p);
        }

        /// <summary>
        /// Writes a string allocated for the host into the string cell at p.
        /// </summary>
        public static void SetDelphiString(nint p, string value)
        {
            *(nint*)p = value == null ? 0 : Marshal.StringToHGlobalUni(value);
        }

        public static string GetAndReleaseString(char* p)
        {
            string s = p == null ? null : new string(p);
            FreeMem(p);
            return s;
        }

        /// <summary>
        /// Frees a string that the host allocated.
        /// </summary>
        public static void FreeMem(void* p)
        {
            if (p != null)
                Marshal.FreeHGlobal((IntPtr)p);
        }

        /// <summary>
        /// A .NET value crosses to the host as a handle; the side that gets one frees it with TakeHandle.
        /// </summary>
        public static nint ToHandle(object value)
        {
            return value == null ? 0 : GCHandle.ToIntPtr(GCHandle.Alloc(value));
        }

        public static object TakeHandle(nint handle)
        {
            if (handle == 0)
                return null;
            GCHandle h = GCHandle.FromIntPtr(handle);
            object value = h.Target;
            h.Free();
            return value;
        }
    }
}
