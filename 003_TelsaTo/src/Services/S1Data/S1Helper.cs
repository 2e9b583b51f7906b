/*
 * Static helpers that write call records into the ERP action module and prepare trader lists for
 * the call screen. InsertCall fills one SOACTION record from an SCall and posts it through an
 * XModule. FindRefJobs and ColorTheCall run query templates from S1Init.startup.appValues for each
 * trader, substituting company and trader or person ids as plain text, and store the results on
 * each Trader. FillDataGrid binds the traders to a grid and reads those stored ref jobs and
 * colours to tag rows and style cells.
 */
using Lanrivo;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TelsaTo.LanrivoEnum;
namespace TelsaTo.Services.S1Data
{
   public static class S1Helper
    {
       /// <summary>
       /// Returns the id of the posted record. A positive id edits that existing record; otherwise
       /// a new record is started. On any exception the result is 0.
       /// </summary>
       public static int InsertCall(SCall _sCall, Startup s, int? TraderID,string S1Obj, int id, string series, bool finalDate =false)
       {
           XModule xm = s.XSupport.CreateModule(S1Obj);
           // Warnings and messages are switched off on the module so that posting runs without
           // prompting the user.
           object selCompInfo = s.XSupport.GetStockObj("ModuleIntf", true);

           object[] _params = { xm.Handle, "WARNINGS", "OFF" };
           s.XSupport.CallPublished(selCompInfo, "SetParamValue", _params);
           _params = new object[] { xm.Handle, "NOMESSAGES", 1 };
           s.XSupport.CallPublished(selCompInfo, "SetParamValue", _params);
           XTable xt = xm.GetTable("SOACTION");
           XTable xtVACTRMND =xm.GetTable("VACTRMND");
           try
           {
               // With no id, a record is inserted only when SOACTION is still empty, and SERIES is
               // set only on that new record.
               if (id > 0) xm.LocateData(id);
               else
                 {
                     if (xt.Count == 0)
                     {
                         xm.InsertData(true);
                         xt.Current["SERIES"] = series.ToInt();
                     }

                    

                 }
               // FROMDATE is written only for a start time in the past, and FINALDATE only when
               // the end is after the start; with finalDate set, the end stored is the current
               // time instead.
               if (_sCall.StartTime < DateTime.Now)
                   xt.Current["FROMDATE"] = _sCall.StartTime;
               if (_sCall.FinalTime > _sCall.StartTime)
               {
                   xt.Current["FINALDATE"] = (finalDate ? DateTime.Now : _sCall.FinalTime);//if it's a job set finaldate to today
               }

               xt.Current["COMMENTS"] = _sCall.Subject;
               xt.Current["REMARKS"] = _sCall.Remarks;
                // ACTSTATES receives CallDescr when call actions are disabled, or when they are
                // enabled but their default field is some other column, so that the two never
                // write the same field.
                if (s.appValues.CallActionsEnable && s.appValues.CallActionDefField.ToUpper()!="ACTSTATES")
                {
                    xt.Current["ACTSTATES"] = _sCall.CallDescr;
                    
                }
                else if (!s.appValues.CallActionsEnable)
                {
                    xt.Current["ACTSTATES"] = _sCall.CallDescr;
                }         

               // A positive Actor is stored as is. A null Actor resets it to 0 unless
               // SetDefActorOnCall is on. A zero or negative value leaves the field untouched.
               if (_sCall.Actor>0)
               {
                   xt.Current["ACTOR"] = _sCall.Actor;
               }
               else if (!_sCall.Actor.HasValue && !s.appValues.SetDefActorOnCall)
               {

                   xt.Current["ACTOR"] = 0;//reset default actor
               }
               // The reminder row is filled only for a JustCall that asks for a reminder.
               if (_sCall.TaskReminder && _sCall.LanrivoCallType == TelsaTo.LanrivoEnum.LanrivoCallType.JustCall)
               {
                   xtVACTRMND.Current["HASREMIND"] = 1;
                   xtVACTRMND.Current["RMDATE"] =_sCall.RemindDateTime;
               }
               // The four trader kinds store their own type code, TRDR and an optional positive
               // branch. Επαφές instead stores type 0 and links the person through TRDPRSN. Any
               // other value sets no trader fields.
               switch (_sCall.TraderType)
               {
                   case TradersSodType.Πελάτες:
                       xt.Current["TSODTYPE"] = _sCall.TraderType;
                       xt.Current["TRDR"] = TraderID;
                       if (_sCall.Branch > 0) xt.Current["TRDBRANCH"] = _sCall.Branch;
                       break;
                   case TradersSodType.Προμηθευτές:
                       xt.Current["TSODTYPE"] = _sCall.TraderType;
                       xt.Current["TRDR"] = TraderID;
                       if (_sCall.Branch > 0) xt.Current["TRDBRANCH"] = _sCall.Branch;
                       break;
                   case TradersSodType.Χρεωστές:
                       xt.Current["TSODTYPE"] = _sCall.TraderType;
                       xt.Current["TRDR"] = TraderID;
                       if (_sCall.Branch > 0) xt.Current["TRDBRANCH"] = _sCall.Branch;
                       break;
                   case TradersSodType.Πιστωτές:
                       xt.Current["TSODTYPE"] = _sCall.TraderType;
                       xt.Current["TRDR"] = TraderID;
                       if (_sCall.Branch > 0) xt.Current["TRDBRANCH"] = _sCall.Branch;
                       break;
                   case TradersSodType.Επαφές:
                       xt.Current["TSODTYPE"] = 0;
                       xt.Current["TRDPRSN"] = _sCall.SelectedTraderID;
                       break;
                

               }

               //custom values from system settings
               if (!string.IsNullOrWhiteSpace(s.appValues.CrmCallCustomDefaultValues))
               {
                   // Expected format is "columns:values", each list split on ';' and paired by
                   // position. Example: "A;B:5;x%name%" sets A to 5 and B to "x" followed by the
                   // trader name.
                   var _val = s.appValues.CrmCallCustomDefaultValues.Split(':');
                   var _columns = _val[0].Split(';');
                   var _values = _val[1].Split(';');
                   int i = 0;
                   foreach (var _column in _columns)
                   {
                       var _n = -1;
                       int.TryParse(_values[i], out _n);
                       // Only positive integers are stored as numbers. "0", negatives and text are
                       // stored as strings after %name% and %clip% are substituted.
                       if (_n > 0)
                       {
                           xt.Current[_column] =_values[i].ToInt();
                       }
                       else
                       {
                           var _v = _values[i].Replace("%name%",_sCall.TraderName).Replace("%clip%",_sCall.TraderPhone);

                           xt.Current[_column] = _v;
                       }
                       i++;
                   }
               }
               // The current row is posted before PostData saves the whole module.
               xt.Current.Post();
              var _retVal= xm.PostData();
              xm = null;
              // A negative PostData result means an existing record was updated, so the caller's
              // id is returned; otherwise the returned value is the new record's id.
              if (_retVal < 0) return id;//if updated
              else return _retVal;
           }
           catch (Exception)
           {
               return 0;
           }
       }
       /// <summary>
       /// Fills each trader's TraderRefJobs from the configured query. Rows are appended, not
       /// replaced, so calling this again on the same list adds them a second time.
       /// </summary>
       public static void FindRefJobs(List<Trader> traders)
       {
           foreach (Trader t in traders)
           {

               // A trader with no person uses the traders query. Any entry with a person uses the
               // persons query. An entry with neither is skipped.
               if (t.Trdr > 0 && t.Prsn==0)
               {
                   // Placeholders are replaced as text before the query runs. The result must
                   // provide obj, trndate, id, comments and fcode columns, and trndate must hold a
                   // DateTime for the cast below.
                   var refJobs = S1Init.xSupport.GetSQLDataSet(S1Init.startup.appValues.RefJobsQueriesTraders.Replace(":X.SYS.COMPANY", S1Init.Company.ToString()).Replace(":TRDR", t.Trdr.ToString()));
                   if (refJobs.Count > 0)
                   {
                       for (int i = 0; i < refJobs.Count; i++)
                       {
                           t.TraderRefJobs.Add(new TraderRefJob()
                           {
                               Object = refJobs[i, "obj"].ToString(),
                               TrnData = (DateTime)refJobs[i, "trndate"],
                               ObjId = refJobs[i, "id"].ToString().ToInt(),
                               Comment = refJobs[i, "comments"].ToString(),
                               FinCode = refJobs[i, "fcode"].ToString()
                           });
                       }

                   }
               }
               else if (t.Prsn > 0)
               {
                   // Same mapping as the traders branch, with :PRSN replaced by the person id.
                   var refJobs = S1Init.xSupport.GetSQLDataSet(S1Init.startup.appValues.RefJobQueriesPrsns.Replace(":X.SYS.COMPANY", S1Init.Company.ToString()).Replace(":PRSN", t.Prsn.ToString()));
                   if (refJobs.Count > 0)
                   {
                       for (int i = 0; i < refJobs.Count; i++)
                       {
                           t.TraderRefJobs.Add(new TraderRefJob()
                           {
                               Object = refJobs[i, "obj"].ToString(),
                               TrnData = (DateTime)refJobs[i, "trndate"],
                               ObjId = refJobs[i, "id"].ToString().ToInt(),
                               Comment = refJobs[i, "comments"].ToString(),
                               FinCode = refJobs[i, "fcode"].ToString()
                           });
                       }

                   }
               }
           }
       }
        /// <summary>
        /// Runs every active colour style's scalar query for every trader and copies the style's
        /// colours, column and notes onto each trader whose result equals MatchValue.
        /// </summary>
        public static void ColorTheCall(List<Trader> traders)
        {
            var callColors = S1Init.startup.appValues.CallColorStyles.Where(c => c.IsActive==true);
            // Styles form the outer loop, so when several styles match a trader the last matching
            // one wins.
            foreach (var _color in callColors)
            {
                foreach (var t in traders)
                {

                    if (t.Trdr > 0 && t.Prsn == 0)
                    {
                        // Uses the trader id for :TRDR. A DBNull result leaves the trader's
                        // colours as they were.
                        var _valcolor = S1Init.xSupport.SQL(_color.StringSql.Replace(":X.SYS.COMPANY", S1Init.Company.ToString()).Replace(":TRDR", t.Trdr.ToString()));
                        try
                        {
                            if (_valcolor != DBNull.Value)
                            {
                                // The query result is converted to MatchValue's runtime type
                                // before comparing, so a numeric 1 and a text "1" can still match.
                                // A failed conversion propagates out of the method.
                                var _valwithtype = Convert.ChangeType(_valcolor, _color.MatchValue.GetType());
                                if (_valwithtype.Equals(_color.MatchValue))
                                {
                                    t.BackColorVal = _color.BackColorNum;
                                    t.ForeColorVal =_color.ForeColorNum;
                                    t.ColumnColor = _color.Column;
                                    t.TranderNotes = _color.Notes;
                                }
                            }
                        }
                        catch (Exception)
                        {

                            throw;
                        }
                        
              
                    }
                    else if (t.Prsn > 0)
                    {
                        // Person branch: same comparison with :PRSN, and without the surrounding
                        // try.
                        var _valcolor = S1Init.xSupport.SQL(_color.StringSql.Replace(":X.SYS.COMPANY", S1Init.Company.ToString()).Replace(":PRSN", t.Prsn.ToString()));
                        if (_valcolor != DBNull.Value)
                        {
                            var _valwithtype = Convert.ChangeType(_valcolor, _color.MatchValue.GetType());
                            if (_valwithtype.Equals(_color.MatchValue))
                            {
                                t.BackColorVal = _color.BackColorNum;
                                t.ForeColorVal = _color.ForeColorNum;
                                t.ColumnColor = _color.Column;
                                t.TranderNotes = _color.Notes;
                            }
                        }
                  
                    }


                }
            }
        }
       /// <summary>
       /// Shows the traders in the grid and styles it. Row i is callTraders[i], because the data
       /// source is a list built in the same order.
       /// </summary>
       public static void FillDataGrid(DataGridView dataGridViewTraders, List<Trader> callTraders)
       {
           // Column order is Name, CategoryName, tradersSodType, Trdr, Prsn, which the index-based
           // width and visibility settings below depend on. Example: branch "B1" and name "Acme"
           // give "(B1)Acme".
           var _trdrDS = callTraders.Select(traders => new
           {
               Name = (string.IsNullOrWhiteSpace(traders.TrdBranch) ? "" : "(" + traders.TrdBranch + ")") + traders.name,
               CategoryName = traders.tradersSodType.ToString(),
               tradersSodType = traders.tradersSodType,
               Trdr = traders.Trdr,
               Prsn = traders.Prsn
           });
           dataGridViewTraders.DataSource = _trdrDS.ToList();
           dataGridViewTraders.Columns[0].Width = 200;
           dataGridViewTraders.Columns[1].Width = 80;
           dataGridViewTraders.Columns[2].Visible = false;
           dataGridViewTraders.Columns[3].Visible = false;
           dataGridViewTraders.Columns[4].Visible = false;
           if (S1Init.startup.appValues.EnableRefJobs)
           {
               int i = 0;
               foreach (Trader t in callTraders)
               {
                   if (t.TraderRefJobs.Count > 0)
                   {
                       // The row Tag is set when the trader has reference jobs and cleared
                       // otherwise, so rows reused after a rebind do not keep an old marker.
                       dataGridViewTraders.Rows[i].Tag = "has action";
                   }
                   else
                   {
                       dataGridViewTraders.Rows[i].Tag = null;//clean
                   }

                   i++;
               }
           }

           // Cell styling runs only when at least one colour style is active.
           if (S1Init.startup.appValues.CallColorStyles != null && S1Init.startup.appValues.CallColorStyles.Where(a => a.IsActive==true).Count() > 0)
           {
               var _color = S1Init.startup.appValues.CallColorStyles.Where(a => a.IsActive == true).FirstOrDefault();
               if (_color != null)
               {
                   int _clpc = 0;
                   foreach (var t in callTraders)
                   {
                       // A nonzero BackColorVal is treated as a packed ARGB colour set by
                       // ColorTheCall. Zero restores a white cell with the system highlight for
                       // selection in the same column.
                       if (t.BackColorVal !=0)
                       {
                           DataGridViewCellStyle SelectedStyle = new DataGridViewCellStyle();
                           SelectedStyle.SelectionBackColor = Color.FromArgb(t.BackColorVal);
                           SelectedStyle.SelectionForeColor = Color.FromArgb(t.ForeColorVal);
                           SelectedStyle.BackColor = Color.FromArgb(t.BackColorVal);
                           SelectedStyle.ForeColor = Color.FromArgb(t.ForeColorVal);
                           dataGridViewTraders[t.ColumnColor, _clpc].Style = SelectedStyle;
                           dataGridViewTraders[t.ColumnColor, _clpc].ToolTipText = t.TranderNotes;
                       }
                       else
                       {

                           DataGridViewCellStyle SelectedStyle = new DataGridViewCellStyle();
                           SelectedStyle.SelectionBackColor = SystemColors.Highlight;
                           SelectedStyle.SelectionForeColor = Color.White;
                           SelectedStyle.BackColor = Color.White;
                           SelectedStyle.ForeColor = Color.Black;
                           dataGridViewTraders[t.ColumnColor, _clpc].Style = SelectedStyle;
                           dataGridViewTraders[t.ColumnColor, _clpc].ToolTipText = string.Empty;
                       }
                       _clpc++;
                   }
               }
           }
       }
       /// <summary>
       /// Turns a phone into a LIKE pattern that matches its digits in order with anything between
       /// them. Example: "2101" gives "%2%1%0%1%". Three characters or fewer give "%". The phone
       /// must not be null.
       /// </summary>
       public static string PhoneToSearch(string phone)
       {
           string _retVal = "%";
           if (phone.Length > 3)
           {
               foreach (var _n in phone)
               {
                   _retVal += _n.ToString() + "%";
               }
           }
           return _retVal ?? "";

       }
    }
}
