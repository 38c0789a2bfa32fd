/*
 * Starts the desktop application and runs HelpSystemForm until it closes.
 */
using System;
using System.Windows.Forms;

namespace HSystem
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new HelpSystemForm());
        }
    }
}
