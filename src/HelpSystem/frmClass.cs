/*
 * Holds one process-wide string, stored by SetFileString and read by GetFileString; null until
 * first set.
 */
using System.Windows.Forms;

namespace HelpSystem
{
    public class frmClass
    {
        private static string fileStr;

        public static void SetFileString(string fileString)
        {
            fileStr = fileString;
        }

        public static string GetFileString()
        {
            return fileStr;
        }
    }
}
