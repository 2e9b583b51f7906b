/*
 * Loads and stores per-company parameters in table CCCNCPBXPARAMS, along with per-user settings
 * kept as JSON. The AppValues constructor first gives each property a built-in default. It then
 * reads the company's rows and copies each PVALUE into the string or bool property whose name
 * equals PARAM. If the company has no rows yet, it calls SaveProp to write the defaults instead.
 * SaveProp upserts one row for each string or bool property other than User, plus one "User" row
 * holding the serialized UserSetting, and then re-checks the licence.
 */
using Newtonsoft.Json;
using Lanrivo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using TelsaTo.Domain;
using TelsaTo.Services.Licence;


namespace TelsaTo.Services.Settings
{
    /// <summary>
    /// Per-user options stored as JSON in the EXTRADATA column of that user's "User" row. The
    /// constructor values are what a user gets when no JSON is stored, and they also fill any field
    /// the stored JSON leaves out.
    /// </summary>
    public class UserSetting
    {
        public string UserName { get; set; }
        public bool Reminds { get; set; }
        public int RemindDelay { get; set; }
        public int BaloonTime { get; set; }
        public bool CliboardDialer { get; set; }
        public bool FinalDtEqUserDate { get; set; }

        public UserSetting()
        {
            BaloonTime = 100;
            Reminds = false;
            RemindDelay=3;
            CliboardDialer = false;
            FinalDtEqUserDate = false;
        }
    }
    /// <summary>
    /// Only public string and bool properties are persisted, matched by exact name. Renaming one
    /// leaves its old row unread, and adding one adds a row on the next SaveProp.
    /// </summary>
    public class AppValues
    {
	
		/// <summary>
		/// _xSupport and _company are assigned in the constructor before the table is read.
		/// SaveProp uses both, so it must not run before that point.
		/// </summary>
		private XSupport _xSupport;
		private XTable xTable = null;
		private int _company = 0;
		/// <summary>
		/// Copied from LicenceStatus.ValidUntil after each licence check. Its type is DateTime, so
		/// it is never written to the table.
		/// </summary>
		public DateTime ValidUnitill { get; private set; }

        /// <summary>
        /// Rebuilt in the constructor with the loaded key and re-checked by SaveProp. It is not
        /// persisted.
        /// </summary>
        public LicStatus LicenceStatus { get; private set; }

        public string Version { set; get; }
        public string CrmEnabled { set; get; }
        public string SalesOrdersSeries { set; get; }

        public string PuracaseOrdersSeries { set; get; }
        public string CrmCallsSeries { set; get; }
        public string CrmCallObj { set; get; }
        public string CallObjSeries { set; get; }

        public string SalesDocList { set; get; }
        /// <summary>
        /// Saved like any string. SaveProp hands it to LicenceStatus and re-runs the check, so
        /// saving a new key updates LicenceType and ValidUnitill at once.
        /// </summary>
        public string LicenceKey { set; get; }
        public string CrmTaskIncomingSeries { set; get; }
        public string CrmTaskOutgoingSeries { set; get; }
        public string OfferSeries { set; get; }
        public string TmpOfferTrader { set; get; }

        public string CrmCallCustomDefaultValues { set; get; }

        public string tmpOfferPRSNField { set; get; }
        public string tmpOfferView { set; get; }
        public bool SetDefActorOnCall { set; get; }
        public bool EnableReminds { set; get; }

        public string RemindTimer { set; get; }

        public string SeekLevel { set; get; }
        public string InsideObj { get; set; }
        public string OutsideObj { get; set; }
        public string CallObj { get; set; }
        public string CallActionDefField { get; set; }
        public string CallActionOnConnect { get; set; }
        public string CallActionOnClose { get; set; }
        public string CallActionOnHold { get; set; }
        public string CliboardDialFilter { get; set; }


        public bool CallActionsEnable { set; get; }
        public bool KeepAbandOutCalls { set; get; }
        public bool DontStoreInternalCalls { set; get; }
        public string AbandOutCallCaracteristic { set; get; }

        //refjobs
        public bool EnableRefJobs { get; set; }
        public string RefJobsQueriesTraders { set; get; }
        public string RefJobQueriesPrsns { set; get; }

        //urlcmd
        public bool EnableCallBtnOnCustomers { get; set; }
        public string CallBtnPanelCustomers { get; set; }

        public bool EnableCallBtnOnPersons { get; set; }
        public string CallBtnPanelPersons { get; set; }
        public bool EnableCallBtnOnActions { get; set; }
        public string CallBtnPanelActions { get; set; }
        public bool EnableCallBtnOnSrvCard { get; set; }
        public string CallBtnPanelSrvCard { get; set; }

        public string CallSqlQuery { set; get; }

        

        public List<S1Module> S1Modules { set; get; }

        private string _parkingSlotsRange;
        /// <summary>
        /// Setting this rebuilds ParkingSlots from "first-last" text with both ends included, so
        /// "700-705" yields six entries, "700" to "705". A span of 100 or more, such as "700-800",
        /// adds nothing. So does any text that does not split into exactly two parts on '-',
        /// including the empty string the constructor sets. Loading from the table also goes
        /// through this setter, so the list follows the stored value.
        /// </summary>
        public string ParkingSlotRange { 
			get { return _parkingSlotsRange; } 
			set { _parkingSlotsRange = value;


                // The list is created only when null and otherwise cleared, so the same list
                // instance is reused across assignments.
                if (ParkingSlots == null)
                {
                    ParkingSlots = new List<string>();
                }

                ParkingSlots.Clear();
                 
                var ranges = ParkingSlotRange.Split('-');

                if (ranges.Length == 2)
                {
                    if (ranges[1].ToInt() - ranges[0].ToInt() < 100)
                    {
                        for (int i = ranges[0].ToInt(); i < (ranges[1].ToInt()  + 1); i++)                        
                        {
                            ParkingSlots.Add(i.ToString());
                        }
                    }
                }



            } 
		}

        /// <summary>
        /// Derived only from ParkingSlotRange. Being a list, it is not saved itself.
        /// </summary>
        public List<string> ParkingSlots { set; get; }

        /// <summary>
        /// Name of the signed-in user, taken from xSupport.Info. It is kept out of the generic load
        /// and save and serves instead as the PVALUE that keys this user's settings row.
        /// </summary>
        public string User { set; get; }



        /// <summary>
        /// JSON text of the colour rules, persisted as a string. CallColorStyles holds its parsed
        /// form and is filled only in the constructor.
        /// </summary>
        public string CallColorStyle { set; get; }
        public List<CallColorStyle> CallColorStyles { set; get; }
        public UserSetting UserSettings { set; get; }

		/// <summary>
		/// Writes the current values back for _company. An exception is shown in a message box and
		/// swallowed, so rows written before the failure stay written and the licence is not
		/// re-checked.
		/// </summary>
		public void SaveProp()
		{

            try
            {

                Type t = typeof(AppValues);
                PropertyInfo[] pi = t.GetProperties();
 
                 foreach (var prop in pi)
                {
                    // Lists, DateTime and object-typed properties are skipped. A bool is saved
                    // through ToString as "True" or "False", the form bool.Parse reads back in the
                    // constructor.
                    if (prop.PropertyType == typeof(string) || prop.PropertyType == typeof(bool))
                    {
                        // User is skipped here because its row holds the user name plus JSON and
                        // is written separately below.
                        if (prop.Name != "User")
                        {
                            // A null string is stored as empty, so it loads back as an empty
                            // string, not null.
                            var val = prop.GetValue(this, null) ?? string.Empty;

                            // Upserts on PARAM and COMPANY: it inserts the row when missing and
                            // otherwise updates PVALUE. Each positional placeholder, :1 to :8,
                            // takes its own argument, which is why name, company and value repeat
                            // in this order.
                            var rs = _xSupport.ExecuteSQL("IF NOT EXISTS(SELECT 1 FROM CCCNCPBXPARAMS WHERE PARAM = :1 and company=:2) " +
                                                            "BEGIN INSERT INTO[CCCNCPBXPARAMS](PARAM, PVALUE, COMPANY) VALUES(:3, :4, :5) END " +
                                                            "ELSE UPDATE[CCCNCPBXPARAMS] SET PVALUE = :6 WHERE COMPANY = :7 and PARAM = :8",
                                                             prop.Name, _company,
                                                             prop.Name, val.ToString(), _company,
                                                             val.ToString(), _company, prop.Name);

                        }
                    }

                }


                // This upsert is also keyed on PVALUE, which here holds the user name. Each user
                // of the company therefore gets a separate "User" row whose EXTRADATA holds that
                // user's JSON.
                var sqlSaveExtraData = "IF NOT EXISTS(SELECT 1 FROM CCCNCPBXPARAMS WHERE PARAM = :1 and company=:2 and PVALUE=:3) " +
                                                           "BEGIN INSERT INTO[CCCNCPBXPARAMS](PARAM, PVALUE,EXTRADATA ,COMPANY) VALUES(:4, :5, :6, :7) END " +
                                                           "ELSE UPDATE[CCCNCPBXPARAMS] SET extradata = :8 WHERE COMPANY = :9 and PVALUE =:10 and PARAM=:11";


                // A null UserSettings serializes as the text "null", which the constructor skips
                // when loading.
                var oo = JsonConvert.SerializeObject(this.UserSettings);

                // The argument order follows placeholders :1 to :11. The select takes PARAM,
                // company and user. The insert takes PARAM, user, JSON and company. The update
                // takes JSON, company, user and PARAM.
                object[] ooo = new object[]
                {
                     "User", _company, User,
                      "User", User, oo, _company
                     , oo, _company, User, "User"
                };



                var rets = _xSupport.ExecuteSQL(sqlSaveExtraData, ooo);

                // LicenceStatus must already exist here, so the constructor creates it before it
                // can call this method.
                LicenceStatus.LicenceKey = LicenceKey;
 
                // Re-checking right after the save lets a newly entered key take effect. A bad key
                // yields Error or WrongSn rather than an exception.
                LicenceStatus.LicenceType = LicenceStatus.ChekLicence();
                ValidUnitill = LicenceStatus.ValidUntil;
            }
            catch (Exception eee)
            {
                MessageBox.Show(eee.Message);
            }
		}

        /// <summary>
        /// Builds the settings for one company in three stages: defaults, then stored values, then
        /// the licence and derived lists. Any exception is shown in a message box and swallowed,
        /// keeping whatever was set up to that point, so later members such as CallColorStyles or
        /// S1Modules can stay null.
        /// </summary>
        public AppValues(XSupport xSupport, int company)
        {
            try
            {
	 
		        // Version comes from the file version of the executing assembly. Because it is a
		        // string, a stored Version row overwrites this value during loading.
		        System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
		        System.Diagnostics.FileVersionInfo fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(assembly.Location);
		        string version = fileVersionInfo.FileVersion;

		        Version = version;
		        CrmEnabled = "1";
		        SalesOrdersSeries = "7021";
		        PuracaseOrdersSeries = "2021";
		        CrmCallsSeries = "1001";
		        CrmCallObj = "SOCALL";
		        TmpOfferTrader = "0";
		        OfferSeries = "7006";

		        CrmTaskIncomingSeries = "1004";
		        CrmTaskOutgoingSeries = "1005";

		        CrmCallCustomDefaultValues = "ACTSTATES;VARCHAR01;VARCHAR02;PRIORITY:101;%name%;%clip%;101";
		        tmpOfferPRSNField = "SALDOC.INT02";
		        tmpOfferView = "Παραστατικά πωλήσεων";
		        SetDefActorOnCall = false;
		        EnableReminds = false;
		        RemindTimer = "3";
		        SeekLevel = "4";
		        InsideObj = "SOTASK";
		        OutsideObj = "SOTASK";
		        CallActionDefField = "ACTSTATUS";
		        CallActionOnConnect = "2";
		        CallActionOnClose = "3";
		        CallActionOnHold = "5";
		        CallActionsEnable = false;
		        CallObj = "";
		        CallObjSeries = "";
		        CliboardDialFilter = "1:5,2:10,6:10,0:13";
		        DontStoreInternalCalls = true;
		        KeepAbandOutCalls = true;

		        //refjobs
		        EnableRefJobs = false;
		        // The :X.SYS.COMPANY, :TRDR and :PRSN markers stay in the text, since nothing in
		        // this class binds them.
		        RefJobsQueriesTraders = "SELECT top 10 (CASE WHEN SERIES=1010 THEN 'SOTASK'  WHEN SERIES IN (1004,1005) THEN 'SOTASK' END) AS OBJ, SOACTION as id,SOACTIONCODE as FCODE,COMMENTS,TRNDATE FROM  SOACTION WHERE COMPANY=:X.SYS.COMPANY AND TRDR=:TRDR AND ACTSTATUS=1 AND SERIES IN (1004,1005) order by trndate,series";
		        RefJobQueriesPrsns = "SELECT top 10 (CASE WHEN SERIES=1010 THEN 'SOTASK'  WHEN SERIES IN (1004,1005) THEN 'SOTASK' END) AS OBJ, SOACTION as id,SOACTIONCODE as FCODE,COMMENTS,TRNDATE FROM  SOACTION WHERE COMPANY=:X.SYS.COMPANY AND TRDPRSN=:PRSN AND ACTSTATUS=1 AND SERIES IN (1004,1005) order by trndate,series";

		        
                //urlcmd

		        EnableCallBtnOnActions = true;
		        CallBtnPanelActions = "Panel0121";
		        EnableCallBtnOnCustomers = true;
		        CallBtnPanelCustomers = "pg2pl2pg1pl1";
		        EnableCallBtnOnPersons = true;
		        CallBtnPanelPersons = "Panel123";
		        EnableCallBtnOnSrvCard = false;
		        CallBtnPanelSrvCard = "";

		        // Default lookup query. Its :phone, :lenphone and :fphone markers sit inside the
		        // text, some within quotes, and are not bound here. A copy is kept in
		        // CallSqlQuerySave so an empty stored value can be undone.
		        CallSqlQuery = "SELECT DISTINCT trdr.SODTYPE,trdr.TRDR,trdr.NAME,trdr.warning,trdfindata.lbal,null as branch,null as trdbranch,trdr.email\r\n" +
				                   " FROM TRDR  \r\n" +
				                   " left join trdfindata on trdfindata.trdr=trdr.trdr \r\n" +
				                   " left join trdextra on trdextra.trdr=trdr.trdr \r\n" +
				                   " left join trdprsn on trdprsn.trdr=trdr.trdr  \r\n" +
				                   " WHERE (\r\n" +
				                   " (\r\n" +
				                   " (trdr.PHONE01 like ':phone' and len(trdr.PHONE01)<:lenphone) OR \r\n" +
				                   " (trdr.PHONE02 like ':phone' and len(trdr.PHONE02)<:lenphone) OR \r\n" +
				                   " (trdr.FAX like ':phone' and len(trdr.fax)<:lenphone) OR \r\n" +
				                   " (trdextra.varchar05 like '%:fphone%' or trdextra.varchar04 like '%:fphone%' or trdextra.varchar03 like '%:fphone%' or trdextra.varchar02 like '%:fphone%' or trdextra.varchar01 like '%:fphone%')\r\n" +
				                   " )\r\n" +
				                   " and trdr.company=:X.SYS.COMPANY and TRDR.ISACTIVE=1)\r\n" +
				                   " union all \r\n" +
				                   " select TRDBRANCH.sodtype,TRDBRANCH.trdr,TRDBRANCH.name,TRDBRANCH.remarks as warning,trdfindata.lbal,TRDBRANCH.code as branch,trdbranch.trdbranch,trdbranch.email  \r\n" +
				                   " from TRDBRANCH TRDBRANCH \r\n" +
				                   " inner join trdfindata on trdfindata.trdr=TRDBRANCH.trdr  \r\n" +
				                   " where \r\n" +
				                   " (\r\n" +
				                   " (TRDBRANCH.fax like ':phone' and len(TRDBRANCH.fax)<:lenphone) or \r\n" +
				                   " (TRDBRANCH.phone1 like ':phone' and len(TRDBRANCH.phone1)<:lenphone) or \r\n" +
				                   " (TRDBRANCH.phone2 like ':phone' and len(TRDBRANCH.phone2)<:lenphone)\r\n" +
				                   " )";

		        // Going through the setter creates ParkingSlots, so the list is non-null even when
		        // no range is stored.
		        ParkingSlotRange = string.Empty;
		        // User comes from xSupport.Info.UserName, while UserSettings.UserName below comes
		        // from xSupport.ConnectionInfo.UserName. Only User is compared with stored rows.
		        User = xSupport.Info.UserName;

		        UserSettings = new UserSetting();
		        UserSettings.UserName = xSupport.ConnectionInfo.UserName;

 

                var uss = JsonConvert.SerializeObject(this.UserSettings);


                var CallSqlQuerySave = this.CallSqlQuery;

		        SalesDocList = "Λίστα Πωλήσεων";
		        LicenceKey = "";

		        // These must be set before SaveProp can run in the empty-table branch below.
		        _xSupport = xSupport;
		        _company = company;



		
		        // Reads every parameter row of this company, including the "User" rows of all its
		        // users.
		        xTable = _xSupport.GetSQLDataSet("SELECT param,pvalue,ExtraData FROM cccncpbxparams where company=:1", new object[] { company });


		        // A first status with an empty key, created so that SaveProp has an object to
		        // update. It is replaced after loading.
		        LicenceStatus = new LicStatus(xSupport.Info.SerialNum, "");

		        if (xTable.Count > 0)
		        {
			        for (int i = 0; i < xTable.Count; i++)
			        {
				        // Columns are read by name and turned into text with ToString, which is
				        // why bool rows need parsing.
				        var val = xTable[i, "PVALUE"].ToString();
				        var prop = xTable[i, "PARAM"].ToString();
                        var extraData = xTable[i, "extradata"].ToString();

				        // GetProperty matches the exact, case-sensitive name, so rows for unknown
				        // or renamed names are ignored.
				        if (GetType().GetProperty(prop) != null)
				        {
					        if (GetType().GetProperty(prop).PropertyType == typeof(string))
					        {
						       if (prop!="User")
						        {
							        // Assigning ParkingSlotRange here runs its setter and rebuilds
							        // ParkingSlots.
							        GetType().GetProperty(prop).SetValue(this, val, null);
						        }

					        }
					        if (GetType().GetProperty(prop).PropertyType == typeof(bool))
					        {
						        if (prop != "User")
						        {
							        // bool.Parse accepts "True" or "False" in any letter case, the
							        // form SaveProp writes.
							        GetType().GetProperty(prop).SetValue(this, (bool)bool.Parse(val), null);
						        }

					        }
					        
					        // User is a string property, so its rows reach this branch. Only the
					        // row whose PVALUE equals the current user name supplies UserSettings.
					        if (GetType().GetProperty(prop).PropertyType == typeof(string))
					        {
						        if (prop == "User")
						        {
							        if (val == User)
							        {
								        // "null" is the text SaveProp stores for a null
								        // UserSettings. Skipping it keeps the defaults.
								        if (extraData != "null")
								        {
                                            // Null JSON values and unknown JSON members are
                                            // ignored, so fields that are missing or null in the
                                            // stored text keep the UserSetting constructor
                                            // defaults.
                                            var aaa = new JsonSerializerSettings()
                                            {
                                                NullValueHandling = NullValueHandling.Ignore,
                                                MissingMemberHandling = MissingMemberHandling.Ignore,
                                                DefaultValueHandling = DefaultValueHandling.Ignore
                                            };

                                            UserSettings = JsonConvert.DeserializeObject<UserSetting>(extraData, aaa);
                                        }
							        }
						        }
					        }
				        }


			        }

			        // Restores the default query when the stored CallSqlQuery is empty. Every
			        // other string keeps an empty stored value as it is.
			        if (string.IsNullOrEmpty(this.CallSqlQuery))
			        {
				        this.CallSqlQuery = CallSqlQuerySave;
			        }

			        if (string.IsNullOrWhiteSpace(LicenceKey))
			        {
				        // This query has no company filter, so it takes a non-null LicenceKey row
				        // from any company.
				        var r = _xSupport.GetSQLDataSet("SELECT top 1 pvalue FROM cccncpbxparams where param=:1 and pvalue is not null", new object[] { "LicenceKey" });
				        if (r.Count > 0) LicenceKey = r[0, "PVALUE"].ToString();

			        }

		        }
		        else
		        {
                    //Save
			        SaveProp();
		        }

                // Rebuilding runs the licence check with the final key. ValidUntil keeps its
                // default DateTime when the key fails to decrypt or names another serial.
                LicenceStatus = new LicStatus(xSupport.Info.SerialNum, LicenceKey);
                ValidUnitill = LicenceStatus.ValidUntil;

                // When nothing is stored, a JSON array of two default rules is used. Being a
                // string, it is saved on the next SaveProp.
                if (string.IsNullOrWhiteSpace(CallColorStyle)) CallColorStyle = "[{\"BackColorNum\":-128,\"ForeColorNum\":-16777216,\"Column\":0,\"MatchValue\":1,\"StringSql\":\"SELECT 1 FROM TRDR A \r\nLEFT OUTER JOIN TRDFINDATA B ON B.COMPANY=:X.SYS.COMPANY AND B.TRDR=A.TRDR \r\nWHERE A.COMPANY=:X.SYS.COMPANY AND A.SODTYPE=13 and A.TRDR=:TRDR AND\r\nDATEDIFF(day, B.DEBDATEV ,GETDATE() ) >30 AND\r\nISNULL(B.LBAL,0)>=0.01\",\"Notes\":\"Ανοιχτό Υπόλοιπο >30 Ημέρες\",\"IsActive\":false},{\"BackColorNum\":-32704,\"ForeColorNum\":-16777216,\"Column\":0,\"MatchValue\":1,\"StringSql\":\"SELECT 1 FROM TRDR A \r\nLEFT OUTER JOIN TRDFINDATA B ON B.COMPANY=:X.SYS.COMPANY AND B.TRDR=A.TRDR \r\nWHERE A.COMPANY=:X.SYS.COMPANY AND A.SODTYPE=13 and A.TRDR=:TRDR AND\r\nDATEDIFF(day, B.DEBDATEV ,GETDATE() ) >60 AND\r\nISNULL(B.LBAL,0)>=0.01\",\"Notes\":\"Ανοιχτό Υπόλοιπο >60 Ημέρες\",\"IsActive\":false}]";
                if (!string.IsNullOrWhiteSpace(CallColorStyle))
                {
                    CallColorStyles = JsonConvert.DeserializeObject<List<CallColorStyle>>(CallColorStyle);

                }

                // A fixed list of six modules, rebuilt on each construction and never persisted.
                // GetS1ModuleId searches it.
                S1Modules = new List<S1Module>() {
                    new S1Module() {ObjId=0, Name="Ενέργεια", S1Object="SOACTION" },
                    new S1Module() {ObjId=1, Name="Κλήση", S1Object="SOCALL" },
                    new S1Module() {ObjId=2, Name="Συνάντηση", S1Object="SOMEETING" },
                    new S1Module() {ObjId=3, Name="Task", S1Object="SOTASK" },
                    new S1Module() {ObjId=4, Name="Email", S1Object="SOEMAIL" },
                    new S1Module() {ObjId=11, Name="Service Ticket", S1Object="SOTICKET" }};
                 
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }
        /// <summary>
        /// Finds a module by S1Object, ignoring case, so "sotask" gives the entry with ObjId 3. An
        /// unknown name falls back to the ObjId 1 entry, "SOCALL".
        /// </summary>
        public S1Module GetS1ModuleId(string module)
        {
            var fl = S1Modules.Find(c => c.S1Object.Equals(module, StringComparison.OrdinalIgnoreCase));

            return (fl ?? S1Modules.First(c => c.ObjId == 1));
        }

    }

    /// <summary>
    /// Links an S1Object name to a numeric ObjId and a display Name.
    /// </summary>
    public class S1Module
    {
        public int ObjId { set; get; }
        public string Name { set; get; }
        public string S1Object { set; get; }

      
    }
}
