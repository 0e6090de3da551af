/*
 * Reports the running assembly's file version and holds one static DataTable shared process-wide.
 */
using System.Data;
using System.Diagnostics;
using System.Reflection;

namespace AlviDex
{
    public class GV
    {
        public static string GetVersionNumber()
        {
            string exec = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(exec);
            // Reads the version resource of the assembly file found through Location.
            return info.FileVersion;
        }

        public static DataTable PassAroundDataTable = new DataTable();
    }
}
