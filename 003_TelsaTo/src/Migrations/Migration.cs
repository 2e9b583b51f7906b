/*
 * Brings the database schema up to the version passed in, entirely from the constructor. It reads
 * the stored version from the CCCNCPBXPARAMS row with PARAM "CORE VERSION" and company c, and
 * writes the new version into that row if it differs. It then runs the Update methods from the
 * step after the stored version up to Update1400. Each Update method issues one DDL statement
 * through the shared XSupport, and Update1400 also reports its outcome in a message box.
 */
using Lanrivo;
using System;
using System.Linq;
using System.Windows.Forms;

namespace TelsaTo.Migrations
{
    public class Migration
    {
        string _oldVersion;
         XSupport _xSupport;
        /// <summary>
        /// Company value bound into every query on the version row, so that row is read and written
        /// under company 0.
        /// </summary>
        const int c = 0;
        public Migration(string version, XSupport xSupport)
        {
            // Stays empty when no version row is found, which later selects the full chain
            // starting at Update1100.
            _oldVersion = "";
            _xSupport = xSupport;
          
            XTable xtversion = xSupport.GetSQLDataSet("SELECT pvalue FROM CCCNCPBXPARAMS  WHERE PARAM = :1 and company=:2", "CORE VERSION",c);
            if (xtversion.Count > 0)
                _oldVersion = xtversion[0, 1].ToString();
            // The row is written before the Update steps run, so if a step fails the next start
            // reads the new version and does not run that step again.
            if (_oldVersion != version)
            {
                // Upsert in one batch that inserts the row when none matches PARAM and company,
                // otherwise updates its PVALUE; :1 to :8 are bound in order by the arguments
                // passed to ExecuteSQL.
                string sql = "IF NOT EXISTS(SELECT 1 FROM CCCNCPBXPARAMS " +
                           "WHERE PARAM = :1 and company=:2) " +
                           "BEGIN " +
                           "INSERT INTO[CCCNCPBXPARAMS](PARAM, PVALUE, COMPANY) VALUES(:3, :4, :5) " +
                           "END ELSE " +
                           "UPDATE[CCCNCPBXPARAMS] SET PVALUE = :6 WHERE COMPANY = :7 and PARAM = :8";
     
                var rows = xSupport.ExecuteSQL(sql, "CORE VERSION", c, "CORE VERSION", version, c, version, c,"CORE VERSION");
            }
            try
            {
                // These are separate ifs, but at most one matches a given stored value. Example:
                // stored "1.2.3" skips Update1100 and Update1200 and runs Update1300 then
                // Update1400; a stored value starting "1.4" runs no step.
                if (_oldVersion == "")
                {
                    Update1100();
                    Update1200();
                    Update1300();
                    Update1400();
                }
                if (_oldVersion.StartsWith("1.1"))
                {
                    Update1200();
                    Update1300();
                    Update1400();
                }
                if (_oldVersion.StartsWith("1.2"))
                {
                    Update1300();
                    Update1400();
    
                }
                if (_oldVersion.StartsWith("1.3"))
                {
                    Update1400();
                }
            }
            catch (Exception)
            {
            }
        }

        void Update1016()
        {
        }

        void DownGrade1015()
        {

           
            
        }

        private void Update1200()
        {
            try
            {
                // Adds the ExtraData column only when the CCCNCPBXPARAMS table exists.
                string _sql3 = "if  exists(select * from sysobjects where name = 'CCCNCPBXPARAMS') ALTER TABLE CCCNCPBXPARAMS ADD [ExtraData] [varchar] (5000) NULL";
                var _retVal3 = _xSupport.ExecuteSQL(_sql3);
            }
            catch (Exception)
            {
 
            }
       }

        void DownGrade1200()
        {


        }

        private void Update1100()
        {
            try
            {
                // Adds MONITOR to CCCPBXEXT only when that table exists.
                string _sql2 = "if  exists(select * from sysobjects where name = 'CCCPBXEXT') ALTER TABLE CCCPBXEXT ADD [MONITOR] [smallint]";
                var _retVal2 = _xSupport.ExecuteSQL(_sql2);
            }
            catch (Exception)
            {
               
            }
           
      }
        void DownGrade1106()
        {

           
        }
        private void Update1400()
        {
            try
            {
                // Has no table-existence check, and its result is shown to the user in both the
                // success and the failure case.
                string _sql2 = "ALTER TABLE CCCNCPBXPARAMS ALTER COLUMN [PVALUE] [varchar] (8000) ; ";
                var _retVal2 = _xSupport.ExecuteSQL(_sql2);
                MessageBox.Show("Upgrade to Ver 1.4.0.0 success","PBX Tapier");
            }
            catch (Exception ex)
            {
                MessageBox.Show("Upgrade to Ver 1.4.0.0 fails "+ex.Message, "PBX Tapier");
            }

        }
        void DownGrade1400()
        {


        }
        private void Update1300()
        {
            try
            {
                // Adds both the Guid and Company columns to CCCPBXCALLS in one ALTER, only when
                // that table exists.
                string _sql2 = "if  exists(select * from sysobjects where name = 'CCCPBXCALLS') ALTER TABLE CCCPBXCALLS ADD [Guid] [uniqueidentifier] NULL,[Company] [smallint]  NULL";
                var _retVal2 = _xSupport.ExecuteSQL(_sql2);
            }
            catch (Exception)
            {

            }

        }

        void DownGrade1300()
        {


        }

    }
}
