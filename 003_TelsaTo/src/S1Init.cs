/*
 * Starts the telephony side: it tears down any earlier session, ensures the call log, station and
 * parameter tables exist, runs migrations and reads this PC's station row to build a new Startup.
 * The results live in static fields that the form handlers read later. S1Init.startup.appValues
 * decides whether they insert a call control, and Srvcard queries through S1Init.xSupport. Any
 * exception shows its message in a box and leaves the remaining steps undone.
 */
using System;
using System.Linq;
using Lanrivo;
using System.Windows.Forms;
using TapiConnector;
using TelsaTo.Forms;
using TelsaTo.Migrations;

namespace TelsaTo
{
    public class S1Init : TXCode
    {
        public static int LastLoginCompany;
        private const string VERSION = "1.4.0.3";
        public static XSupport xSupport;
        public static Startup startup;
        public static int Company;
        public XTable thetraders;
        public XTable persons;
        public XTable xTable;
        public static TapiConnect tapiConnect = null;
        public static string extention;
        public static string accessCode;
        public static int screenMonitor = 0;
        public static bool Abands = false;

        public override void Initialize()
        {
            base.Initialize();
            try
            {
                // A repeated Initialize first stops the old session's call timer, hides its
                // notification icon and closes its four monitor windows, so they do not stay
                // active beside the new session.
                if (startup != null)
                {
                    startup.CallTimerStatus(false);
                    startup.notify.Visible = false;
                    startup.monitor[0].Close();
                    startup.monitor[1].Close();
                    startup.monitor[2].Close();
                    startup.monitor[3].Close();

                    startup = null;
                    tapiConnect = null;
                }
                //SQL Statements for tables
                String callSqlStatement = @"if not exists(select * from sysobjects where name = 'CCCPBXCALLS') CREATE TABLE [CCCPBXCALLS]([Id][int] IDENTITY(1, 1) NOT NULL,[DIRECTION] [varchar] (15) NOT NULL,[DATE] [datetime]  NOT NULL,[PHONE] [varchar] (15) NULL,[CLIP] [varchar] (50) NULL,[EXT] [varchar] (150) NULL,[DURATION] [int] NULL,[NOTES] [varchar] (250) NULL,[TRDR] [int] NULL,[PRSN] [int] NULL,[SOSOURCE] [int] NULL,[SODTYPE] [int] NULL,CONSTRAINT[PK_CCCPBXCALLS] PRIMARY KEY CLUSTERED ([Id] ASC)WITH(PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON[PRIMARY]) ON[PRIMARY]";
                // Each statement is guarded by "if not exists" on sysobjects, so rerunning it
                // leaves an existing table and its rows untouched.
                int callSqlResult = XSupport.ExecuteSQL(callSqlStatement);
                String callSqlStatement1 = @"if not exists(select * from sysobjects where name = 'CCCPBXEXT') CREATE TABLE [CCCPBXEXT]([Id][int] IDENTITY(1, 1) NOT NULL,[PC] [varchar] (90) NOT NULL,[EXT] [varchar] (150) NULL,[ABANDS] [smallint]  NULL,[USERS] [smallint]  NULL,[ACCESSCODE] [varchar] (10)  NULL,CONSTRAINT[PK_CCCPBXEXT] PRIMARY KEY CLUSTERED ([Id] ASC)WITH(PAD_INDEX = OFF, STATISTICS_NORECOMPUTE = OFF, IGNORE_DUP_KEY = OFF, ALLOW_ROW_LOCKS = ON, ALLOW_PAGE_LOCKS = ON) ON[PRIMARY]) ON[PRIMARY]";
                int callSqlResult1 = XSupport.ExecuteSQL(callSqlStatement1);
                String callSqlStatement2 = @"if not exists(select * from sysobjects where name = 'CCCNCPBXPARAMS') CREATE TABLE [CCCNCPBXPARAMS]([PARAM] [varchar] (90) NOT NULL,[PVALUE] [varchar] (8000) NULL,[COMPANY] [int] NOT NULL)";
                int callSqlResult2 = XSupport.ExecuteSQL(callSqlStatement2);
                // Receives VERSION and the connection support object, and is built only after the
                // three tables are ensured.
                Migration migration = new Migration(VERSION, XSupport);

                // This PC's station row names the line; a PC without one starts with no extension.
                xSupport = XSupport;
                Company = XSupport.ConnectionInfo.CompanyId;
                XTable station = TapiSettings.ReadStation(XSupport);
                bool hasStation = station.Count > 0;
                extention = hasStation ? station[0, "EXT"].ToString() : "";
                accessCode = hasStation ? station[0, "ACCESSCODE"].ToString() : "";
                Abands = hasStation && station[0, "ABANDS"].ToString().ToInt() == 1;
                screenMonitor = hasStation ? station[0, "MONITOR"].ToString().ToInt() : 0;
                // Startup takes every station value in its constructor, so it is created only
                // after they are read. An exception before this point leaves startup null.
                tapiConnect = new TapiConnect();
                startup = new Startup(xSupport, Company, extention, accessCode, screenMonitor, Abands);
            }
            catch (Exception ex)
            {
                // The error is only shown; nothing is rethrown.
                MessageBox.Show(ex.Message, "Initialize Tapier");
            }
        }

        
    }
}
