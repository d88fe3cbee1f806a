/*
 * Starts the program with visual styles and default text rendering, then runs a ConfigFrame window
 * until it closes.
 */
using System;
using System.Windows.Forms;

namespace Configure_Frame
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new ConfigFrame());
        }
    }
}
