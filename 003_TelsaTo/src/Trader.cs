/*
 * Data holders for a trader record, with its balance, colour values and a list of related jobs,
 * and for a single related job with its object, date, id, comment and code.
 */
using System;
using System.Collections.Generic;

namespace TelsaTo
{
    public class Trader
    {
        public string name { get; set; }
        public TradersSodType tradersSodType { get; set; }
        public string Phone { set; get; }
        public bool TheDefault { get; set; }
        public int Trdr { get; set; }
        public int Prsn { get; set; }
        public Decimal Balance { get; set; }
        public string Warning { get; set; }
        public string TrdBranch { get; set; }
        public int BranchId { set; get; }
        public string email { set; get; }
        public List<TraderRefJob> TraderRefJobs { get; set; }
        public int ForeColorVal { set; get; }
        public int BackColorVal { set; get; }
        public int ColumnColor { set; get; }
        public string TranderNotes { set; get; }
        public TradersSodType TopSodType { set; get; }

        public Trader()
        {
            // The job list starts empty, so callers can add to it without a null check.
            TraderRefJobs = new List<TraderRefJob>();
        }

    }

    public class TraderRefJob
    {
        public string Object { set; get; }
        public DateTime TrnData { get; set; }
        public int ObjId { get; set; }
        public string Comment { get; set; }
        public string FinCode { get; set; }

        public TraderRefJob() { }
    }
}
