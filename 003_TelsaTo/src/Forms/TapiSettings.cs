using System;
using System.Linq;
using System.Windows.Forms;
using Lanrivo;
using TapiConnector;

namespace TelsaTo.Forms
{
    /// <summary>
    /// This PC's station: its line, the access code for outside calls, whether abandoned calls are kept,
    /// and the screen for the call popups. Kept in CCCPBXEXT, one row per PC; the next start uses it.
    /// </summary>
    public partial class TapiSettings : Form
    {
        private readonly XSupport xSupport;

        public TapiSettings(XSupport xSupport, TapiConnect tapiConnect)
        {
            InitializeComponent();
            this.xSupport = xSupport;
            cboLine.Items.AddRange(tapiConnect.AvailableLines.Select(l => (object)l.Name).ToArray());
            cboMonitor.Items.AddRange(Screen.AllScreens.Select((s, i) => (object)i).ToArray());
            cboMonitor.SelectedIndex = 0;

            XTable station = ReadStation(xSupport);
            if (station.Count > 0)
            {
                cboLine.SelectedItem = station[0, "EXT"].ToString();
                txtAccessCode.Text = station[0, "ACCESSCODE"].ToString();
                chkAbands.Checked = station[0, "ABANDS"].ToString().ToInt() == 1;
                cboMonitor.SelectedItem = station[0, "MONITOR"].ToString().ToInt();
            }
        }

        /// <summary>
        /// This PC's row of CCCPBXEXT (PC is the machine name).
        /// </summary>
        public static XTable ReadStation(XSupport xSupport)
        {
            return xSupport.GetSQLDataSet("SELECT EXT, ACCESSCODE, ABANDS, MONITOR FROM CCCPBXEXT WHERE PC = :1", Environment.MachineName);
        }

        private void btnSave_Click(object sender, EventArgs e)
        {
            string pc = Environment.MachineName;
            string line = (string)cboLine.SelectedItem ?? "";
            int abands = chkAbands.Checked ? 1 : 0;
            int monitor = cboMonitor.SelectedIndex < 0 ? 0 : cboMonitor.SelectedIndex;
            xSupport.ExecuteSQL("IF NOT EXISTS(SELECT 1 FROM CCCPBXEXT WHERE PC = :1) " +
                                "BEGIN INSERT INTO [CCCPBXEXT](PC, EXT, ACCESSCODE, ABANDS, MONITOR) VALUES(:2, :3, :4, :5, :6) END " +
                                "ELSE UPDATE [CCCPBXEXT] SET EXT = :7, ACCESSCODE = :8, ABANDS = :9, MONITOR = :10 WHERE PC = :11",
                                pc, pc, line, txtAccessCode.Text, abands, monitor, line, txtAccessCode.Text, abands, monitor, pc);
            Close();
        }
    }
}
