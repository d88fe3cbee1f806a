/*
 * Turns command-line switches into shared settings and then runs the main form. Only "/FLUSH" is
 * acted on: it sets flushCache and adds one to additionalTasks; any other argument is just written
 * to debug output.
 */
using System;
using System.Windows.Forms;
using System.Diagnostics;

namespace Flickr2Frame
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            foreach (string arg in args)
            {
                Debug.WriteLine(arg);
                // ToUpper makes the match case-insensitive, so "/flush" also counts. Arguments
                // that match no case are ignored.
                switch (arg.ToUpper())
                {
                    case "/FLUSH":
                        PublicVariables.flushCache = true;
                        // additionalTasks starts at zero, so it ends up equal to the number of
                        // "/FLUSH" arguments given.
                        PublicVariables.additionalTasks++;
                        break;
                }
            };

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Flickr2Frame());
        }
    }
}
