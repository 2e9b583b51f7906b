/*
 * Plain data holder of twelve auto-properties with no logic of its own; any property left unset
 * stays 0, null or DateTime.MinValue by its type.
 */
using Lanrivo;
using System;

namespace TelsaTo
{
    public class S1Reminds
    {
        public String trader { get; set; }
        public String draftname { get; set; }
        public int SOCommand { get; set; }
        public int SOMode { get; set; }
        public int InsUser { get; set; }
        public int SOExecUser { get; set; }
        public DateTime InsDate { get; set; }
        public DateTime NexecDate { get; set; }
        public String ObjName { get; set; }
        public String SOVal { get; set; }
        public int SOId { get; set; }
        public int SOExecuted { get; set; }
    }
}
