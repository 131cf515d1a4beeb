using System;
using System.Windows.Forms;

namespace DiscoveryBikeTcp
{
    /// <summary>
    /// Descrizione di riepilogo per Program.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Punto di ingresso principale dell'applicazione.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // Visual styles must be enabled before any form is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Runs the discovery form as the main window until it closes.
            Application.Run(new frmDiscoveryBikeTcp());
        }
    }
}
