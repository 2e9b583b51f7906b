using System;
using System.IO;
using System.Windows.Forms;
using Lanrivo;

namespace Example
{
    /// <summary>
    /// The host's part, as the ERP plays it: bind the ERP, log in with the connection file, load the
    /// add-in (which runs its S1Init), then run the message loop.
    /// </summary>
    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            XSupport.InitInterop(0, Path.Combine(folder, "LanrivoErp.dll"));
            XSupport support = XSupport.GetSupport(Path.Combine(folder, args.Length > 0 ? args[0] : "erp.xco"), "", "");
            support.LoadAssembly(Path.Combine(folder, "TelsaTo.dll"));
            Application.Run();
        }
    }
}
