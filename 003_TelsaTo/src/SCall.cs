/*
 * Plain data with settable properties and no logic of its own; the call forms and the ERP writes
 * read and fill it.
 */
using System;
using System.Collections.Generic;
using PbxConnector.Connector;
using TelsaTo.LanrivoEnum;

namespace TelsaTo
{
    /// <summary>
    /// One call as the add-in shows and stores it: the matched traders, its times, and the ERP activity
    /// written for it.
    /// </summary>
    public class SCall
    {
        public Guid Guid { get; set; }
        public int CallID { get; set; }
        public int CallIndex { get; set; }
        public CallState CallState { get; set; }
        public string PrevState { get; set; }
        public bool IsActiveCall { get; set; }
        public int Dir { get; set; }
        public DateTime Stamp { get; set; }
        public DateTime StartTime { get; set; }
        public DateTime FinalTime { get; set; }
        public int Duration { get; set; }

        /// <summary>
        /// Starts as an empty list, so a new call can be searched without a null check.
        /// </summary>
        public List<Trader> Traders { get; set; } = new List<Trader>();
        public string TraderName { get; set; }
        public string TraderPhone { get; set; }
        public TradersSodType TraderType { get; set; }
        public int SelectedTraderID { get; set; }
        public bool SelectionHasMade { get; set; }
        public int Branch { get; set; }

        /// <summary>
        /// Is 0 until the first save. CallDetails.Save stores the id that InsertCall returns when
        /// it is positive and passes it back on later saves.
        /// </summary>
        public int SoCallID { get; set; }
        /// <summary>
        /// CallDetails uses this to choose the ERP object and series, and whether the write is a
        /// task.
        /// </summary>
        public LanrivoCallType LanrivoCallType { get; set; }
        public string Subject { get; set; }
        public string Remarks { get; set; }
        public string Notes { get; set; }
        public int CallDescr { get; set; }
        public int? Actor { get; set; }
        public bool TaskReminder { get; set; }
        /// <summary>
        /// CallDetails loads this into its picker only when it is later than the picker's MinDate,
        /// so the default DateTime leaves the picker's own value.
        /// </summary>
        public DateTime RemindDateTime { get; set; }
        public int SOSOURCE { get; set; }
        public int SODTYPE { get; set; }
    }
}
