/*
 * Creates SQLite database files and keeps three kinds of table in them: a table of JSON text keyed
 * by instance name, a parts-criteria table built from SQL fragments, and tblGroupBy, which holds
 * column names with their order. Each create method drops its table and builds it again, so
 * calling one erases that table's rows. Some methods take a folder and a file name and join them
 * with a backslash, while others take a full path. Every method opens its own connection and
 * closes it before returning, so the methods share no state beyond the database file.
 */
using System;
using System.IO;
using System.Data.SQLite;

using AlviDexLib;

namespace SQLiteLib
{
    public class SQLiteMapping
    {
        static public string CreateMappingDataBase(string Path, string DBName)
        {
            // The two parts are joined with a single backslash, so "C:\Data" and "map.db" give
            // "C:\Data\map.db", and a Path that already ends in a backslash gives a doubled
            // separator.
            string FullPath = Path + @"\" + DBName;

            if (File.Exists(FullPath))
            {
                File.Delete(FullPath);
            }
            SQLiteConnection.CreateFile(FullPath);
            return FullPath + " has been created.";
        }

        static public string CreateTableToSaveInfoAsJson(string DBPath, string DBName, string tableName)
        {
            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + DBPath + @"\" + DBName);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "DROP TABLE IF EXISTS " + tableName;
            SQLComm.ExecuteNonQuery();

            // InstanceName is the primary key, so the table holds at most one row per instance,
            // and JsonText defaults to an empty string when no value is given.
            string SQLCmd = "create table " + tableName + "(InstanceName Text PRIMARY KEY NOT NULL UNIQUE,";
            SQLCmd += " JsonText TEXT Default '')";
            SQLiteCommand SQLComm2 = SQLConn.CreateCommand();
            SQLComm2.CommandText = SQLCmd;
            SQLComm2.ExecuteNonQuery();
            SQLConn.Close();
            return "Done.";
        }

        static public string SaveInfoAsJson(
            string DBPath,
            string DBName,
            string tableName,
            string InstanceName,
            string JsonText)
        {
            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + DBPath + @"\" + DBName);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            // Null arguments are stored as empty strings. Both parameters are bound once and
            // reused by the count query and by whichever UPDATE or INSERT follows, because the
            // command object is kept and only its text changes.
            SQLComm.Parameters.AddWithValue("@InstanceName", InstanceName ?? "");
            SQLComm.Parameters.AddWithValue("@JsonText", JsonText ?? "");

            string SQLStr = "SELECT COUNT(*) FROM " + tableName +
                        " WHERE InstanceName = @InstanceName";
            SQLComm.CommandText = SQLStr;
            // The count decides between overwriting an existing row and adding a new one, so
            // saving the same InstanceName twice replaces its JsonText instead of breaking the
            // primary key.
            int count = Convert.ToInt32(SQLComm.ExecuteScalar());
            if (count > 0)
            {
                SQLStr = "UPDATE " + tableName + " SET JsonText = ";
                SQLStr += "@JsonText";
                SQLStr += " WHERE InstanceName = @InstanceName";
                SQLComm.CommandText = SQLStr;
                SQLComm.ExecuteNonQuery();
                SQLConn.Close();
                return "Done.";
            }

            SQLStr = "INSERT INTO " + tableName + " (InstanceName, JsonText)";
            string SQLStr2 = " VALUES (@InstanceName,";
            SQLStr2 += "@JsonText)";

            SQLComm.CommandText = SQLStr + SQLStr2;
            SQLComm.ExecuteNonQuery();
            SQLConn.Close();
            return "Done.";
        }

        static public string CreateTableForPartsCriteria(string DBPath, string DBName,
                    PartsCriteriaSQLDef pcDef)
        {
            string EntireTableName = pcDef.TableName;
            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" +
                DBPath + @"\" + DBName);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "DROP TABLE IF EXISTS " + EntireTableName;
            SQLComm.ExecuteNonQuery();

            string SQLCmd = "CREATE TABLE " + EntireTableName;
            // The first column's SQL is appended directly after the table name, so it must hold
            // the whole column-list syntax, including the opening parenthesis. An empty column
            // list fails at this index after the old table has already been dropped.
            SQLCmd += pcDef.PartCriteriaColumns[0].SQLStr;
            SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = SQLCmd;
            SQLComm.ExecuteNonQuery();

            // With one column the loop runs zero times.
            int count = pcDef.PartCriteriaColumns.Count;
            for (int i = 1; i < count; i++)
            {
                // Each later fragment follows "ALTER TABLE name ", so three columns give one
                // CREATE and two ALTER statements, and each fragment must begin with its own ADD
                // clause.
                SQLCmd = "ALTER TABLE " + EntireTableName + " "
                            + pcDef.PartCriteriaColumns[i].SQLStr;
                SQLComm.CommandText = SQLCmd;
                SQLComm.ExecuteNonQuery();
            }
            SQLConn.Close();
            return "Done.";
        }

        /// <summary>
        /// Reads only from tblInfoAsJson, whatever table name was used when saving. When no row
        /// matches, the text is empty.
        /// </summary>
        static public string GetInstanceStoredAsJson(string DBFullPath, string instanceName)
        {
            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + DBFullPath);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "SELECT JSONTEXT FROM tblInfoAsJson WHERE INSTANCENAME = @InstanceName";
            SQLComm.Parameters.AddWithValue("@InstanceName", instanceName ?? "");
            SQLiteDataReader SQLreader = SQLComm.ExecuteReader();
            // Only the first row is read, and column 0 is JSONTEXT. Because InstanceName is the
            // primary key, at most one row can match.
            string jsonText = SQLreader.Read() ? SQLreader[0].ToString() : "";
            SQLreader.Close();
            SQLConn.Close();
            return jsonText;
        }
        /// <summary>
        /// Drops tblGroupBy and creates it again with ColumnName as the primary key and OrderBy
        /// defaulting to 0, so any saved grouping is erased.
        /// </summary>
        static public string CreateGroupByTable(string DBPath)
        {
            string tableName = "tblGroupBy";

            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + DBPath);
            SQLConn.Open();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "DROP TABLE IF EXISTS " + tableName;
            SQLComm.ExecuteNonQuery();

            string SQLCmd = "create table " + tableName + " ([ColumnName] TEXT PRIMARY KEY NOT NULL UNIQUE,";
            SQLCmd += " [OrderBy] INT default 0);";
            SQLiteCommand SQLComm2 = SQLConn.CreateCommand();
            SQLComm2.CommandText = SQLCmd;
            SQLComm2.ExecuteNonQuery();
            SQLConn.Close();
            return "Done.";

        }
        /// <summary>
        /// Replaces all rows with the given list; an empty list leaves the table empty. Positions
        /// are 1-based, so ["A","B"] stores A=1, B=2. A repeated name breaks the primary key on
        /// insert, and the rows written so far are rolled back, so the table stays as it was.
        /// </summary>
        static public string UpDateGroupByTable(string DBPath, System.Collections.Generic.List<string> GroupBy)
        {
            string tableName = "tblGroupBy";

            SQLiteConnection SQLConn = new SQLiteConnection("Data Source=" + DBPath);
            SQLConn.Open();
            SQLiteTransaction transaction = SQLConn.BeginTransaction();
            SQLiteCommand SQLComm = SQLConn.CreateCommand();
            SQLComm.CommandText = "DELETE FROM " + tableName;
            SQLComm.ExecuteNonQuery();
            // The DELETE runs inside the transaction, so the early return still has to commit for
            // the table to be emptied.
            if (GroupBy.Count < 1) { transaction.Commit(); SQLConn.Close(); return "Done."; }

            string SQLCmd = "INSERT INTO " + tableName + " ([ColumnName], OrderBy)";
            int count = GroupBy.Count;

            for (int i = 0; i < count; i++)
            {
                string SQLCmd2 = " VALUES (@ColumnName,";
                // The position is written into the SQL text as a literal number, while the column
                // name is bound as a parameter.
                SQLCmd2  += ((i+1).ToString()) + ")";
                SQLiteCommand SQLComm2 = new SQLiteCommand(SQLConn);
                SQLComm2.Parameters.AddWithValue("@ColumnName", GroupBy[i] ?? "");
                SQLComm2.CommandText = SQLCmd + SQLCmd2;
                // The bare throw passes the original exception and its stack trace to the caller
                // after the rollback and close.
                try { SQLComm2.ExecuteNonQuery(); } catch { transaction.Rollback(); SQLConn.Close(); throw; }
            }

            transaction.Commit();
            SQLConn.Close();
            return "Done.";
        }

    }
}
