using System;
using System.Windows.Forms;

namespace DiscoveryTreadmillTCP
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the discovery form on this STA thread; the process exits when the form closes.
            Application.Run(new frmDiscoveryTreadmillTcp());
        }
    }
}
