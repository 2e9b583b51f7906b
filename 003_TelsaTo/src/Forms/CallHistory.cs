using System.Windows.Forms;
using Lanrivo;
using TapiConnector;

namespace TelsaTo.Forms
{
    /// <summary>
    /// The calls logged for this company and extension, newest first; a double click dials the number.
    /// </summary>
    public partial class CallHistory : Form
    {
        private readonly TapiConnect tapiConnect;

        public CallHistory(XSupport xSupport, TapiConnect tapiConnect)
        {
            InitializeComponent();
            this.tapiConnect = tapiConnect;
            XTable calls = xSupport.GetSQLDataSet("SELECT DATE, DIRECTION, PHONE, CLIP, DURATION FROM CCCPBXCALLS " +
                                                  "WHERE COMPANY = :1 AND EXT = :2 ORDER BY DATE DESC", S1Init.Company, S1Init.extention);
            gridCalls.DataSource = calls.CreateDataTable(true);
        }

        private void gridCalls_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A double click on the header row has no call.
            if (e.RowIndex < 0)
                return;
            tapiConnect.MakeCall(gridCalls.Rows[e.RowIndex].Cells["PHONE"].Value.ToString());
        }
    }
}
