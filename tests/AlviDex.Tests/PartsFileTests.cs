/*
 * Checks how PartsFileParts splits raw parts-file lines into columns and how ParseLine.ParseALine
 * handles quotes and separators. It also checks how PartsFileMapping turns parsed rows into the
 * grid shown for mapping, and how PartsFileMap.FindParameters picks out key columns.
 * GetColumnsForEachRow runs before FindTheMaximumColumns, and the grid is as wide as the resulting
 * MaxColumns.
 */
using System.Data;
using AlviDexLib;

namespace AlviDex.Tests
{
    public class PartsFileTests
    {
        [Theory]
        [InlineData(",")]
        [InlineData(";")]
        public void GetColumnsForEachRowSkipsRowsAndSplitsOnTheSeparator(string separator)
        {
            // RowsToSkip 1 drops the header line, so two of the three lines become rows.
            var parts = new PartsFileParts { separator = separator, RowsToSkip = 1 };
            parts.PartsFileRows.AddRange(new[] { "Desc,Qty,Length".Replace(",", separator),
                                                 "\"Side\",2,30.5".Replace(",", separator),
                                                 "Shelf,,21,extra".Replace(",", separator) });

            parts.GetColumnsForEachRow();
            parts.FindTheMaximumColumns();

            Assert.Equal(2, parts.ColumnsForEachRow.Count);
            Assert.Equal(new[] { "Side", "2", "30.5" }, parts.ColumnsForEachRow[0]);
            // Quotes are stripped and the empty field between two separators stays as "". The
            // widest row, with four fields, sets MaxColumns to 4.
            Assert.Equal(new[] { "Shelf", "", "21", "extra" }, parts.ColumnsForEachRow[1]);
            Assert.Equal(4, parts.MaxColumns);
        }

        [Fact]
        public void GetColumnsForEachRowLeavesOtherSeparatorsAndSkippedFilesEmpty()
        {
            // A pipe is not a supported separator, so nothing is parsed and MaxColumns stays 0.
            var pipes = new PartsFileParts { separator = "|" };
            pipes.PartsFileRows.Add("a|b");
            pipes.GetColumnsForEachRow();
            pipes.FindTheMaximumColumns();
            Assert.Empty(pipes.ColumnsForEachRow);
            Assert.Equal(0, pipes.MaxColumns);

            // Skipping more rows than the file holds gives no rows rather than an error.
            var allSkipped = new PartsFileParts { RowsToSkip = 3 };
            allSkipped.PartsFileRows.Add("a,b");
            allSkipped.GetColumnsForEachRow();
            Assert.Empty(allSkipped.ColumnsForEachRow);
        }

        [Fact]
        public void ParseALineSplitsCommaSemicolonAndTabAndNothingElse()
        {
            Assert.Equal(new[] { "a", "b", "", "c" }, ParseLine.ParseALine(",", "a,\"b\",,c"));
            // A semicolon inside quotes is kept when the separator is a comma.
            Assert.Equal(new[] { "a", "b;c" }, ParseLine.ParseALine(",", "a,\"b;c\""));
            Assert.Equal(new[] { "Panel, left", "2", "30.5" }, ParseLine.ParseALine(",", "\"Panel, left\",2,30.5"));
            // A lone quote inside an unquoted field is dropped rather than starting a quoted
            // value.
            Assert.Equal(new[] { "Shelf 12 wide", "2" }, ParseLine.ParseALine(",", "Shelf 12\" wide,2"));
            Assert.Equal(new[] { "a", "b", "c" }, ParseLine.ParseALine(";", "a;\"b\";c"));
            Assert.Equal(new[] { "Side panel", "2", "", "30.5" }, ParseLine.ParseALine("\t", "\"Side panel\"\t2\t\t30.5"));
            Assert.Empty(ParseLine.ParseALine("|", "a|b"));
        }

        [Fact]
        public void MappingTableHasColumnsFromTheWidestRowFourEmptyRowsThenTheFileRows()
        {
            // Default settings are used here: the three lines are split on commas with no rows
            // skipped.
            var parts = new PartsFileParts();
            parts.PartsFileRows.AddRange(new[] { " Side ,2,30.5", "Shelf", "Top,1,22,oak" });
            parts.GetColumnsForEachRow();
            parts.FindTheMaximumColumns();

            DataTable table = PartsFileMapping.ConvertPartsFileToMappingDataTable(parts);

            Assert.Equal(new[] { "Col. 1", "Col. 2", "Col. 3", "Col. 4" },
                         table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            // Four blank rows come first, then one row per parsed line: 4 + 3 = 7.
            Assert.Equal(7, table.Rows.Count);
            for (int i = 0; i < 4; i++)
                Assert.All(table.Rows[i].ItemArray, v => Assert.Equal("", v));
            // Values are trimmed (" Side " becomes "Side"), and short rows are padded with "" to
            // the width of the widest row.
            Assert.Equal(new object[] { "Side", "2", "30.5", "" }, table.Rows[4].ItemArray);
            Assert.Equal(new object[] { "Shelf", "", "", "" }, table.Rows[5].ItemArray);
            Assert.Equal(new object[] { "Top", "1", "22", "oak" }, table.Rows[6].ItemArray);
        }

        [Fact]
        public void FindParametersReadsTheKeyColumnsOfTheMap()
        {
            var map = new PartsFileMap();
            map.AddANewMappedColumn("PART DESC", "Description", 1);
            // The overload taking a PartsFileMapColumn is used for the quantity column, which sits
            // at parts-file column 3.
            map.AddANewMappedColumn(new PartsFileMapColumn { ColumnAttribute = "QUANTITY", ColumnName = "Pieces", PartsFileColumn = 3 });
            map.AddANewMappedColumn("LENGTH", "Len", 4);
            map.AddANewMappedColumn("UF-TEXT", "Colour", 5);

            map.FindParameters();

            Assert.Equal(4, map.PartsFileMapColumns.Count);
            // UF-TEXT is counted among the mapped columns but is not one of the key columns read
            // back.
            Assert.True(map.HavePartsCriteria);
            Assert.Equal(("Description", 1), (map.PartDescName, map.PartDescCol));
            Assert.Equal(("Pieces", 3), (map.QtyName, map.QtyCol));
            Assert.Equal(("Len", 4), (map.LengthName, map.LengthCol));

            map.PartsFileMapColumns.RemoveAt(0);
            map.FindParameters();
            // A second FindParameters call clears what the removed PART DESC column had set, so no
            // stale description name survives.
            Assert.False(map.HavePartsCriteria);
            Assert.Equal("", map.PartDescName);
        }
    }
}
