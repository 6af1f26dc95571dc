/*
 * Starts the Windows Forms application: enables visual styles, creates a Client and runs the
 * message loop without a main form.
 */
using System;
using System.Windows.Forms;

namespace Informatik3
{
    static class Program
    {

        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            new Client();
            Application.Run();
        }
    }
}
