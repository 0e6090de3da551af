using System.Data.SQLite;
using AlviDexLib;
using SQLiteLib;

namespace AlviDex.Tests
{
    public class SQLiteTests
    {
        internal static List<string> Columns(string dbFullName, string table)
        {
            var names = new List<string>();
            using var connection = new SQLiteConnection("Data Source=" + dbFullName);
            connection.Open();
            using var command = new SQLiteCommand("PRAGMA table_info(" + table + ")", connection);
            using SQLiteDataReader reader = command.ExecuteReader();
            // Each row of table_info describes one column, in table order, and only its name field
            // is collected.
            while (reader.Read())
                names.Add(reader["name"].ToString());
            return names;
        }

        internal static List<string> Query(string dbFullName, string sql)
        {
            var rows = new List<string>();
            using var connection = new SQLiteConnection("Data Source=" + dbFullName);
            connection.Open();
            using var command = new SQLiteCommand(sql, connection);
            using SQLiteDataReader reader = command.ExecuteReader();
            while (reader.Read())
                rows.Add(string.Join("|", Enumerable.Range(0, reader.FieldCount).Select(i => reader[i].ToString())));
            return rows;
        }

        [Fact]
        public void CutListTableIsCreatedFromTheCutListDefinition()
        {
            using var folder = new TempFolder();
            string db = Path.Combine(folder.Path, "CutList.db");
            // The target starts as a file holding plain text. The checks below show
            // CreatePartsCutListDataBaseFile still leaves a usable database there.
            File.WriteAllText(db, "not a database");
            // The checked columns show this definition gives id, FILENAME, a quantity column, ORIG
            // QTY and LENGTH. UpdateQtyColumnName renames the quantity column to Pieces.
            var cutList = new CutListTableGeneration(true);
            cutList.UpdateQtyColumnName("Pieces");
            // The extra column carries its ALTER statement split around the name, with a bracket
            // on each side.
            cutList.cutListTableColDefs.Add(new CutListGenerationColDef
            {
                ColumnName = "Colour", SqlStart = "ALTER TABLE tblCutList ADD COLUMN [", SqlEnd = "] TEXT DEFAULT '';"
            });

            SQLiteCutListCreation.CreatePartsCutListDataBaseFile(db);
            SQLiteCutListCreation.CreatePartsCutListTable(db, cutList);
            // A second call must leave the same columns, with no duplicates and no error.
            SQLiteCutListCreation.CreatePartsCutListTable(db, cutList);

            Assert.Equal(new[] { "id", "FILENAME", "Pieces", "ORIG QTY", "LENGTH", "Colour" }, Columns(db, "tblCutList"));
        }

        [Fact]
        public void InfoAsJsonIsInsertedThenUpdatedAndReadBackByName()
        {
            using var folder = new TempFolder();
            SQLiteMapping.CreateMappingDataBase(folder.Path, "RG3Mapping.db");
            SQLiteMapping.CreateTableToSaveInfoAsJson(folder.Path, "RG3Mapping.db", "tblInfoAsJson");

            SQLiteMapping.SaveInfoAsJson(folder.Path, "RG3Mapping.db", "tblInfoAsJson", "A", "{\"v\":1}");
            SQLiteMapping.SaveInfoAsJson(folder.Path, "RG3Mapping.db", "tblInfoAsJson", "B", "{\"v\":2}");
            // Saving A again replaces its JSON rather than adding a row, so the table still holds
            // two rows.
            SQLiteMapping.SaveInfoAsJson(folder.Path, "RG3Mapping.db", "tblInfoAsJson", "A", "{\"v\":3}");

            string db = folder.Join("RG3Mapping.db");
            Assert.Equal("{\"v\":3}", SQLiteMapping.GetInstanceStoredAsJson(db, "A"));
            Assert.Equal("{\"v\":2}", SQLiteMapping.GetInstanceStoredAsJson(db, "B"));
            Assert.Equal(new[] { "2" }, Query(db, "SELECT COUNT(*) FROM tblInfoAsJson"));
            // A name that was never saved reads back as an empty string, not null.
            Assert.Equal("", SQLiteMapping.GetInstanceStoredAsJson(db, "C"));
        }

        [Fact]
        public void PartsCriteriaTableTakesTheFirstColumnThenAltersInTheRest()
        {
            using var folder = new TempFolder();
            SQLiteMapping.CreateMappingDataBase(folder.Path, "RG3Mapping.db");
            var criteria = new PartsCriteriaSQLDef { TableName = "tblPartsCriteria" };
            // The first SQLStr is the column list of the new table, and each later one is an ALTER
            // TABLE clause applied after it.
            criteria.PartCriteriaColumns.Add(new PartCriteriaColumn { SQLStr = " ([Description] TEXT PRIMARY KEY)" });
            criteria.PartCriteriaColumns.Add(new PartCriteriaColumn { SQLStr = "ADD COLUMN [New Part] INT DEFAULT 1" });

            SQLiteMapping.CreateTableForPartsCriteria(folder.Path, "RG3Mapping.db", criteria);

            Assert.Equal(new[] { "Description", "New Part" }, Columns(folder.Join("RG3Mapping.db"), "tblPartsCriteria"));
        }

        [Fact]
        public void GroupByTableHoldsTheListInOrderAndIsReplacedEachTime()
        {
            using var folder = new TempFolder();
            string db = Path.Combine(folder.Path, "Groups.db");
            SQLiteCutListCreation.CreatePartsCutListDataBaseFile(db);
            SQLiteMapping.CreateGroupByTable(db);

            SQLiteMapping.UpDateGroupByTable(db, new List<string> { "OLD" });
            // Each update replaces the whole list, so OLD is gone and OrderBy numbers the new
            // names from 1 in list order.
            SQLiteMapping.UpDateGroupByTable(db, new List<string> { "MATERIAL", "LENGTH" });
            Assert.Equal(new[] { "MATERIAL|1", "LENGTH|2" }, Query(db, "SELECT ColumnName, OrderBy FROM tblGroupBy ORDER BY OrderBy"));

            // An empty list leaves the table empty.
            SQLiteMapping.UpDateGroupByTable(db, new List<string>());
            Assert.Empty(Query(db, "SELECT * FROM tblGroupBy"));
        }
    }
}
