using System;
using System.Windows.Forms;
using TelsaTo.LanrivoEnum;
using TelsaTo.Services.S1Data;

namespace TelsaTo.Forms
{
    /// <summary>
    /// Edits a call's subject, remarks, type and reminder, and saves it as an ERP activity of the object
    /// and series that the settings hold for its type. The activity's id stays with the call, so saving
    /// again updates the same record.
    /// </summary>
    public partial class CallDetails : Form
    {
        private readonly SCall sCall;
        private readonly Startup startup;
        private readonly Monitor monitor;

        public CallDetails(SCall sCall, Startup startup, Monitor monitor)
        {
            InitializeComponent();
            this.sCall = sCall;
            this.startup = startup;
            this.monitor = monitor;
            cboType.DataSource = Enum.GetValues(typeof(LanrivoCallType));
            cboType.SelectedItem = sCall.LanrivoCallType;
            lblTrader.Text = sCall.TraderPhone + " " + sCall.TraderName;
            txtSubject.Text = sCall.Subject;
            txtRemarks.Text = sCall.Remarks;
            chkReminder.Checked = sCall.TaskReminder;
            if (sCall.RemindDateTime > dtReminder.MinDate)
                dtReminder.Value = sCall.RemindDateTime;
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            sCall.Subject = txtSubject.Text;
            sCall.Remarks = txtRemarks.Text;
            sCall.LanrivoCallType = (LanrivoCallType)cboType.SelectedItem;
            sCall.TaskReminder = chkReminder.Checked;
            sCall.RemindDateTime = dtReminder.Value;
            var values = startup.appValues;
            switch (sCall.LanrivoCallType)
            {
                case LanrivoCallType.JustCall:
                    Save(values.CrmCallObj, values.CrmCallsSeries, false);
                    break;
                case LanrivoCallType.IncomingTask:
                    Save(values.InsideObj, values.CrmTaskIncomingSeries, true);
                    break;
                case LanrivoCallType.OutgoingTask:
                    Save(values.OutsideObj, values.CrmTaskOutgoingSeries, true);
                    break;
            }
            Close();
        }

        /// <summary>
        /// A task's final date is the day it is saved.
        /// </summary>
        private void Save(string obj, string series, bool task)
        {
            int id = S1Helper.InsertCall(sCall, startup, monitor._traderOrPersonID, obj, sCall.SoCallID, series, task);
            if (id > 0)
                sCall.SoCallID = id;
        }
    }
}
