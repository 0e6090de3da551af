/*
 * Creates an empty SQLite database file at the given path and then rebuilds tblCutList in that
 * file from a list of column definitions. Any existing file at the path is deleted first, so all
 * of its tables are lost, and each method returns a fixed status string.
 */
using System.IO;
using System.Data.SQLite;



using AlviDexLib;

namespace SQLiteLib
{
    public class SQLiteCutListCreation
    {
        static public string CreatePartsCutListDataBaseFile(string FullDBFilePath)
        {
            if (File.Exists(FullDBFilePath))
            {
                File.Delete(FullDBFilePath);
            }
            SQLiteConnection.CreateFile(FullDBFilePath);
            return FullDBFilePath + " has been created.";
        }

        static public string CreatePartsCutListTable(string FullDBFilePath, CutListTableGeneration cutListTableGen)
        {
            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + FullDBFilePath);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "DROP TABLE IF EXISTS tblCutList";
            SQLComm.ExecuteNonQuery();
            foreach (CutListGenerationColDef c in cutListTableGen.cutListTableColDefs)
            {
                // Each statement is built from the definition's SqlStart, its ColumnName and its
                // SqlEnd, and the statements run in list order after the drop. The first
                // definition therefore has to create tblCutList before later ones can add to it.
                SQLComm.CommandText = c.SqlStart + c.ColumnName + c.SqlEnd;
                SQLComm.ExecuteNonQuery();
            }
            SQLConn.Close();
            return "Done.";
        }
    }
}
