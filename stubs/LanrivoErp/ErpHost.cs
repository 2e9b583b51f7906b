// Stand-in for the Lanrivo ERP program: the host that loads the add-in and answers the .NET bridge.
// XInterop.LoadLanrivo binds ErpHost.Invoke, and the bridge reaches it with the XFunctions codes. Data is
// kept in SQLite (Mono.Data.Sqlite), in the database file that the connection (XCO) file names; the ERP
// tables the add-in uses are made from schema.sql. Modules are records of those tables; ExecS1Command is
// recorded in Commands and printed. Other functions (GetStockObj's published calls among them) answer
// plainly (0, nothing). A test or try plays the ERP's screens with OpenScreen, Locate, SetField and
// CloseScreen, which go through the bridge's entry points.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Lanrivo;
using Lanrivo.Interop;
using Mono.Data.Sqlite;

namespace LanrivoErp
{
    public static unsafe class ErpHost
    {
        private static readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        private static int lastHandle;

        /// <summary>
        /// The commands that the add-in ran with ExecS1Command, in order.
        /// </summary>
        public static readonly List<string> Commands = new List<string>();

        public static int Invoke(nint handle, int func, nint prm1, nint prm2, nint prm3)
        {
            switch ((XFunctions)func)
            {
                case XFunctions.XSupport_Login:
                    nint* login = (nint*)prm1;
                    *(int*)prm3 = Add(new Session(XInterop.GetDelphiString(login[0]), XInterop.GetDelphiString(login[1])));
                    return 0;
                case XFunctions.XSupport_ConnectionInfo:
                    *(nint*)prm3 = XInterop.ToHandle(Get<Session>(handle).Info());
                    return 0;
                case XFunctions.XSupport_FreeObject:
                    lock (objects) objects.Remove((int)handle);
                    return 0;
                case XFunctions.XSupport_CreateModule:
                case XFunctions.XSupport_GetStockObj:
                    *(int*)((XFunctions)func == XFunctions.XSupport_CreateModule ? prm2 : prm3) =
                        Add(new Module(Get<Session>(handle), XInterop.GetDelphiString(prm1)));
                    return 0;
                case XFunctions.XSupport_GetSQLDataSet:
                    *(long*)prm3 = (long)TableHandle(Get<Session>(handle).Query(XInterop.GetDelphiString(prm1), Arg(prm2))) << 32;
                    return 0;
                case XFunctions.XSupport_ExecuteSQL:
                    Table ignored;
                    return TSql.Run(Get<Session>(handle).Db, XInterop.GetDelphiString(prm1), (object[])Arg(prm2), out ignored);
                case XFunctions.XSupport_SQL:
                    Table first = Get<Session>(handle).Query(XInterop.GetDelphiString(prm1), Arg(prm2));
                    *(nint*)prm3 = XInterop.ToHandle(first.GetField(0, first.Columns[0]));
                    return 0;
                case XFunctions.XSupport_ExecS1Command:
                    string command = XInterop.GetDelphiString(prm1);
                    lock (Commands) Commands.Add(command);
                    Console.WriteLine("ExecS1Command: " + command);
                    *(int*)prm3 = 1;
                    return 1;
                case XFunctions.XModule_GetTable:
                    *(long*)prm2 = (long)TableHandle(Get<Module>(handle).GetTable(XInterop.GetDelphiString(prm1))) << 32;
                    return 0;
                case XFunctions.XModule_InsertData:
                    Get<Module>(handle).InsertData();
                    return 0;
                case XFunctions.XModule_LocateData:
                    return Get<Module>(handle).Locate((int)prm1) ? 1 : 0;
                case XFunctions.XModule_PostData:
                    return Get<Module>(handle).Post();
                case XFunctions.XModule_InsertControl:
                    Get<Module>(handle).Controls.Add(new KeyValuePair<string, Control>(XInterop.GetDelphiString(prm2), Control.FromHandle((IntPtr)prm1)));
                    return 0;
                case XFunctions.TDataSet_Ops:
                    return Get<Table>(handle).Op((int)prm1, prm2, prm3);
                case XFunctions.TDataSet_GetField:
                    *(nint*)prm3 = XInterop.ToHandle(Get<Table>(handle).GetField((int)prm1, XInterop.GetDelphiString(prm2)));
                    return 0;
                case XFunctions.TDataSet_SetField:
                    Get<Table>(handle).SetField((int)prm1, XInterop.GetDelphiString(prm2), Arg(prm3));
                    return 0;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Opens a screen of the module named: the bridge attaches the add-in's code classes that work on
        /// it, or whose names codes lists (comma-separated). Returns the screen's handle.
        /// </summary>
        public static int OpenScreen(int prghandle, string modulename, out int attached, string codes = null, bool createForce = false)
        {
            var module = new Module(Get<Session>(prghandle), modulename) { Program = prghandle };
            int screen = Add(module);
            attached = XSupport.XLoadModule(prghandle, modulename, createForce, codes, screen);
            return screen;
        }

        /// <summary>
        /// The screen shows the record with this id; the add-in hears AfterLocate.
        /// </summary>
        public static bool Locate(int screen, int id)
        {
            Module module = Get<Module>(screen);
            bool found = module.Locate(id);
            XSupport.XAfterLocate(module.Program, screen);
            return found;
        }

        /// <summary>
        /// The user changes a field on the screen; the add-in hears ON_table_field.
        /// </summary>
        public static void SetField(int screen, string table, string field, object value)
        {
            Module module = Get<Module>(screen);
            module.GetTable(table).SetField(-99, field, value);
            XSupport.XModuleEvent(module.Program, screen, "ON_" + table + "_" + field);
        }

        public static void CloseScreen(int screen)
        {
            XSupport.XUnloadModule(Get<Module>(screen).Program, screen);
            lock (objects) objects.Remove(screen);
        }

        /// <summary>
        /// The controls that the add-in put on the screen, with the place each was put.
        /// </summary>
        public static List<KeyValuePair<string, Control>> InsertedControls(int screen)
        {
            return Get<Module>(screen).Controls;
        }

        private static int Add(object value)
        {
            lock (objects)
            {
                objects[++lastHandle] = value;
                return lastHandle;
            }
        }

        private static int TableHandle(Table table)
        {
            if (table.Handle == 0)
                table.Handle = Add(table);
            return table.Handle;
        }

        private static T Get<T>(nint handle)
        {
            lock (objects)
                return (T)objects[(int)handle];
        }

        private static object Arg(nint handle)
        {
            return handle == 0 ? null : GCHandle.FromIntPtr(handle).Target;
        }
    }

    /// <summary>
    /// One log-in: the user, company and serial number from the connection file, and the database.
    /// </summary>
    internal class Session
    {
        public readonly SqliteConnection Db;
        public readonly int Company;
        private readonly int userId;
        private readonly string userName;
        private readonly string serialNum;

        /// <summary>
        /// The connection file holds KEY=value lines: DATABASE (a path from the file's folder), USERID,
        /// USERNAME, COMPANY, SERIALNUM.
        /// </summary>
        public Session(string xconame, string serialno)
        {
            Dictionary<string, string> values = File.ReadAllLines(xconame)
                .Select(line => line.Split(new[] { '=' }, 2)).Where(pair => pair.Length == 2)
                .ToDictionary(pair => pair[0].Trim().ToUpperInvariant(), pair => pair[1].Trim());
            string folder = Path.GetDirectoryName(Path.GetFullPath(xconame));
            Db = new SqliteConnection("Data Source=" + Path.Combine(folder, values["DATABASE"]));
            Db.Open();
            string schema = Path.Combine(Path.GetDirectoryName(typeof(Session).Assembly.Location), "schema.sql");
            TSql.Execute(Db, File.ReadAllText(schema), null);
            userId = int.Parse(values["USERID"]);
            userName = values["USERNAME"];
            Company = int.Parse(values["COMPANY"]);
            serialNum = values.TryGetValue("SERIALNUM", out string serial) ? serial : serialno;
        }

        public object[] Info()
        {
            return new object[] { userId, userName, Company, serialNum };
        }

        public Table Query(string sql, object args)
        {
            Table result;
            TSql.Run(Db, sql, (object[])args, out result);
            return result;
        }

        /// <summary>
        /// An empty dataset shaped like the database table.
        /// </summary>
        public Table NewTable(string name)
        {
            Table info = Query("PRAGMA table_info(" + name + ")", null);
            if (info == null || info.Rows.Count == 0)
                throw new Exception("No table " + name);
            return new Table(name, info.Rows.Select(r => (string)r.Values["name"]).ToList());
        }
    }

    internal class Row
    {
        public readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        public readonly HashSet<string> Changed = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public Row(IEnumerable<KeyValuePair<string, object>> values)
        {
            foreach (var value in values)
                Values[value.Key] = value.Value;
        }
    }

    /// <summary>
    /// A dataset: a query's result, or a table of a module.
    /// </summary>
    internal class Table
    {
        public readonly string Name;
        public readonly List<string> Columns;
        public readonly List<Row> Rows = new List<Row>();
        public int Pos = -1;
        public int Handle;

        public Table(string name, List<string> columns)
        {
            Name = name;
            Columns = columns;
        }

        public Row Current
        {
            get { return Pos >= 0 && Pos < Rows.Count ? Rows[Pos] : null; }
        }

        private string Column(string field)
        {
            return Columns.FirstOrDefault(c => string.Equals(c, field, StringComparison.OrdinalIgnoreCase))
                ?? throw new Exception("No field " + field + " in " + (Name ?? "the query"));
        }

        private Row RowAt(int row)
        {
            return row == -99 ? Current : row >= 0 && row < Rows.Count ? Rows[row] : null;
        }

        public object GetField(int row, string field)
        {
            string column = Column(field);
            Row at = RowAt(row);
            return at != null && at.Values.TryGetValue(column, out object value) ? value : DBNull.Value;
        }

        /// <summary>
        /// A value written where there is no record yet starts one.
        /// </summary>
        public void SetField(int row, string field, object value)
        {
            string column = Column(field);
            Row at = RowAt(row);
            if (at == null)
                Pos = Add(Rows.Count);
            at = at ?? Current;
            at.Values[column] = TSql.Value(value);
            at.Changed.Add(column);
        }

        private int Add(int index)
        {
            Rows.Insert(index, new Row(Enumerable.Empty<KeyValuePair<string, object>>()));
            return index;
        }

        public unsafe int Op(int op, nint prm2, nint prm3)
        {
            switch (op)
            {
                case 1:
                    *(int*)prm2 = Pos + 1;
                    return 0;
                case 2:
                    Pos = (int)prm2 - 1;
                    return 0;
                case 4:
                    Pos = Add(Math.Max(Pos, 0));
                    return 0;
                case 6:
                    if (Current != null) Rows.RemoveAt(Pos);
                    Pos = Math.Min(Pos, Rows.Count - 1);
                    return 0;
                case 7:
                    Pos = Add(Rows.Count);
                    return 0;
                case 8:
                    return Rows.Count;
                case 9:
                    return Columns.Count;
                case 10:
                    *(nint*)prm3 = Marshal.StringToHGlobalUni(Columns[(int)prm2 - 1]);
                    return 0;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// An ERP module: one record of its main table, whose key column is named as the table (TRDR.TRDR),
    /// and the rows of other tables that link to that key.
    /// </summary>
    internal class Module
    {
        private static readonly Dictionary<string, string> MainTables = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "CUSTOMER", "TRDR" }, { "SUPPLIER", "TRDR" }, { "DEBTOR", "TRDR" }, { "CREDITOR", "TRDR" },
            { "PRSNOUT", "PRSN" }, { "SOCALL", "SOACTION" }, { "SOTASK", "SOACTION" }, { "SRVCARD", "SRVCARD" }
        };

        private static readonly Dictionary<string, string> TableNames = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "PRSNOUT", "PRSN" }, { "TRDPRSNOUT", "TRDPRSN" }
        };

        private readonly Session session;
        private readonly string main;
        private readonly Dictionary<string, Table> tables = new Dictionary<string, Table>(StringComparer.OrdinalIgnoreCase);
        private int id;
        public int Program;
        public readonly List<KeyValuePair<string, Control>> Controls = new List<KeyValuePair<string, Control>>();

        public Module(Session session, string name)
        {
            this.session = session;
            main = MainTables.TryGetValue(name, out string table) ? table : name;
        }

        public Table GetTable(string name)
        {
            string dbname = TableNames.TryGetValue(name, out string mapped) ? mapped : name;
            if (!tables.TryGetValue(dbname, out Table table))
            {
                tables[dbname] = table = session.NewTable(dbname);
                Load(table);
            }
            return table;
        }

        private void Load(Table table)
        {
            table.Rows.Clear();
            if (id > 0 && table.Columns.Contains(main, StringComparer.OrdinalIgnoreCase))
                table.Rows.AddRange(session.Query("SELECT * FROM " + table.Name + " WHERE " + main + " = :1", new object[] { id }).Rows);
            table.Pos = table.Rows.Count > 0 ? 0 : -1;
        }

        public void InsertData()
        {
            id = 0;
            foreach (Table table in tables.Values)
                Load(table);
            GetTable(main).Op(7, 0, 0);
        }

        public bool Locate(int newid)
        {
            id = newid;
            foreach (Table table in tables.Values)
                Load(table);
            return GetTable(main).Rows.Count > 0;
        }

        /// <summary>
        /// Saves the main record, then the changed linked rows, and returns the record's id.
        /// </summary>
        public int Post()
        {
            Table mainTable = GetTable(main);
            if (mainTable.Current != null)
                id = Save(mainTable, mainTable.Current);
            foreach (Table table in tables.Values.Where(t => t != mainTable))
            {
                foreach (Row row in table.Rows.Where(r => r.Changed.Count > 0))
                {
                    if (table.Columns.Contains(main, StringComparer.OrdinalIgnoreCase))
                        table.SetField(table.Rows.IndexOf(row), main, id);
                    Save(table, row);
                }
            }
            return id;
        }

        private int Save(Table table, Row row)
        {
            string key = table.Name;
            if (row.Values.TryGetValue(key, out object keyValue) && keyValue != DBNull.Value)
            {
                if (row.Changed.Count > 0)
                {
                    List<string> set = row.Changed.ToList();
                    TSql.Execute(session.Db, "UPDATE " + table.Name + " SET " + string.Join(", ", set.Select((c, i) => c + " = :" + (i + 1))) +
                        " WHERE " + key + " = :" + (set.Count + 1), set.Select(c => row.Values[c]).Concat(new[] { keyValue }).ToArray());
                }
            }
            else
            {
                if (table.Columns.Contains("COMPANY", StringComparer.OrdinalIgnoreCase) && !row.Values.ContainsKey("COMPANY"))
                    row.Values["COMPANY"] = session.Company;
                List<string> columns = row.Values.Keys.ToList();
                TSql.Execute(session.Db, "INSERT INTO " + table.Name + " (" + string.Join(", ", columns) + ") VALUES (" +
                    string.Join(", ", columns.Select((c, i) => ":" + (i + 1))) + ")", columns.Select(c => row.Values[c]).ToArray());
                row.Values[key] = keyValue = session.Query("SELECT last_insert_rowid()", null).GetField(0, "last_insert_rowid()");
            }
            row.Changed.Clear();
            return Convert.ToInt32(keyValue);
        }
    }
}
