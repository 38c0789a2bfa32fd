using System.Windows.Forms;
using HelpSystem;

namespace HelpSystem
{
    /// <summary>
    /// Holds one process-wide string shared between forms through static members.
    /// </summary>
    public class frmClass
    {
        private static string fileStr;

        public static void setret(string e)
        {
            fileStr = e;
        }

        public static string GetFileString()
        {
            return fileStr;
        }
    }
}
