/*
 * These xUnit tests fix in memory how the cut-list definition is put together from a parts file
 * map: the five fixed columns, renaming QTY and LENGTH, and adding mapped and extra columns. They
 * also fix how lookups by attribute or column name treat case and misses, how the criteria
 * definition renames its first column, how group-by and display lists are set, and how tool and
 * operation ids are given. No test touches a file or a database.
 */
using AlviDexLib;
using SharedLib;

namespace AlviDex.Tests
{
    public class CutListTests
    {
        /// <summary>
        /// UF-TEXT carries full SQL pieces, while PART DESC has only a type and the default "x";
        /// the default lets the lookup test tell a hit from a miss.
        /// </summary>
        private static RG3ColumnAttributes Attributes()
        {
            var attributes = new RG3ColumnAttributes();
            attributes.rG3ColumnAttributes.Add(new RG3ColumnAttribute
            {
                ColumnAttribute = "UF-TEXT", DBDataType = "TEXT", DefaultValue = "''",
                SqlStart = "ALTER TABLE tblCutList ADD COLUMN [", SqlEnd = "] TEXT DEFAULT '';"
            });
            attributes.rG3ColumnAttributes.Add(new RG3ColumnAttribute { ColumnAttribute = "PART DESC", DBDataType = "TEXT", DefaultValue = "x" });
            return attributes;
        }

        [Fact]
        public void InitializedCutListStartsWithTheFiveFixedColumns()
        {
            var cutList = new CutListTableGeneration(true);

            // The fixed columns come in this order, with QTY and LENGTH at positions 2 and 4 where
            // AddUserMapColumns later renames them.
            Assert.Equal(new[] { "id", "FILENAME", "QTY", "ORIG QTY", "LENGTH" }, cutList.cutListTableColDefs.Select(c => c.ColumnName));
            Assert.StartsWith("CREATE TABLE", cutList.cutListTableColDefs[0].SqlStart);
            // Only the first definition creates the table; each later one adds a column to it.
            Assert.All(cutList.cutListTableColDefs.Skip(1), c => Assert.StartsWith("ALTER TABLE tblCutList ADD COLUMN", c.SqlStart));
            // Passing false gives an empty list, which
            // AddAdditionalColumnsKeepsOnlyIncludedColumns uses so that only its own columns are
            // compared.
            Assert.Empty(new CutListTableGeneration(false).cutListTableColDefs);
        }

        [Fact]
        public void AddUserMapColumnsRenamesQtyAndLengthAndAddsOnlyKnownMappedColumns()
        {
            var map = new PartsFileMap();
            map.AddANewMappedColumn("QUANTITY", "Pieces", 2);
            map.AddANewMappedColumn("LENGTH", "Len", 3);
            // Written in lower case, unlike "UF-TEXT" in Attributes(), to show the attribute
            // lookup ignores case.
            map.AddANewMappedColumn("uf-text", "Colour", 4);
            // No attribute of that name exists, so this column must not reach the cut list.
            map.AddANewMappedColumn("UNKNOWN", "Mystery", 5);
            // PART DESC is a known attribute but sits at file column 0, and it is absent from the
            // expected columns below.
            map.AddANewMappedColumn("PART DESC", "Unmapped", 0);
            // Must run before AddUserMapColumns, as it sets the QTY and LENGTH names the renaming
            // uses.
            map.FindParameters();
            var cutList = new CutListTableGeneration(true);

            cutList.AddUserMapColumns(map, Attributes());

            // "Pieces" and "Len" take the places of QTY and LENGTH, ORIG QTY keeps its name, and
            // only "Colour" is appended, at index 5.
            Assert.Equal(new[] { "id", "FILENAME", "Pieces", "ORIG QTY", "Len", "Colour" }, cutList.cutListTableColDefs.Select(c => c.ColumnName));
            CutListGenerationColDef colour = cutList.cutListTableColDefs[5];
            // The type, default and SqlEnd come from the UF-TEXT attribute, but ColumnAttribute
            // keeps the map's own lower-case spelling.
            Assert.Equal(("uf-text", "TEXT", "''", "] TEXT DEFAULT '';"), (colour.ColumnAttribute, colour.DataType, colour.DefaultValue, colour.SqlEnd));
        }

        [Fact]
        public void AddAdditionalColumnsKeepsOnlyIncludedColumns()
        {
            var additional = new AdditionCutListTableColumns();
            additional.addCutListTableColDefs.Add(new CutListGenerationColDef { ColumnName = "KEPT" });
            // KEPT sets nothing and is kept, so IncludeThisColumn must default to true.
            additional.addCutListTableColDefs.Add(new CutListGenerationColDef { ColumnName = "DROPPED", IncludeThisColumn = false });
            var cutList = new CutListTableGeneration(false);

            cutList.AddAdditionalColumns(additional);

            Assert.Equal(new[] { "KEPT" }, cutList.cutListTableColDefs.Select(c => c.ColumnName));
        }

        [Fact]
        public void FindDefaultValueFromColumnNameTrimsAndIgnoresCase()
        {
            var cutList = new CutListTableGeneration(true);
            // After the rename, "LENGTH" is no longer a column name, so its default lookup misses.
            cutList.UpdateLengthColumnName("Len");

            // " qty " matches QTY once trimmed and compared without case, giving QTY's default of
            // 1.
            Assert.Equal("1", cutList.FindDefaultValueFromColumnName(" qty "));
            Assert.Equal("0", cutList.FindDefaultValueFromColumnName("LEN"));
            // A miss on a column name gives an empty string.
            Assert.Equal("", cutList.FindDefaultValueFromColumnName("LENGTH"));
        }

        [Fact]
        public void AttributeLookupsIgnoreCaseAndAnswerMissesWithTheirOwnDefaults()
        {
            var columnAttributes = new ColumnAttributes();
            columnAttributes.columnAttributes.Add(new ColumnAttribute { ColAttribute = "LENGTH", CanMap = true, DBDataType = "REAL", DefaultValue = "0" });
            columnAttributes.columnAttributes.Add(new ColumnAttribute { ColAttribute = "id", DBDataType = "INTEGER" });
            // Fills canMapColAttributes with only the CanMap entries; "id" is left out.
            columnAttributes.GetCanMapColumnAttributes();
            Assert.Equal(new[] { "LENGTH" }, columnAttributes.canMapColAttributes.Select(c => c.ColAttribute));
            Assert.Equal("REAL", columnAttributes.FindDBDataTypeFromColumnAttribute("length"));
            Assert.Equal("0", columnAttributes.FindDefaultValueFromColumnAttribute("Length"));
            // Misses in ColumnAttributes give "" for the type and "''" for the default.
            Assert.Equal("", columnAttributes.FindDBDataTypeFromColumnAttribute("WIDTH"));
            Assert.Equal("''", columnAttributes.FindDefaultValueFromColumnAttribute("WIDTH"));

            RG3ColumnAttributes rg3 = Attributes();
            Assert.Equal("x", rg3.GetColDefFromColumnAttribute("part desc").DefaultValue);
            Assert.Equal("TEXT", rg3.FindDBDataTypeFromColumnAttribute("Uf-Text"));
            Assert.Equal("''", rg3.FindDefaultValueFromColumnAttribute("UF-TEXT"));
            // A miss returns a definition with an empty attribute instead of null, so callers can
            // read its fields without a null check.
            Assert.Equal("", rg3.GetColDefFromColumnAttribute("WIDTH").ColumnAttribute);
            Assert.Equal("", rg3.FindDBDataTypeFromColumnAttribute("WIDTH"));
            // An RG3ColumnAttributes miss gives a different default from the ColumnAttributes miss
            // above.
            Assert.Equal("''''", rg3.FindDefaultValueFromColumnAttribute("WIDTH"));
        }

        [Fact]
        public void SetFirstColumnNamesThePartDescColumnOnlyWithPartsCriteria()
        {
            var criteria = new PartsCriteriaSQLDef();
            criteria.PartCriteriaColumns.Add(new PartCriteriaColumn { ColumnName = "PART DESC", SQLStr = " ([PART DESC] TEXT PRIMARY KEY)" });
            criteria.PartsCriteriaColumnName = "Description";

            // While HavePartsCriteria is false, SetFirstColumn changes nothing.
            criteria.SetFirstColumn();
            Assert.Equal("PART DESC", criteria.PartCriteriaColumns[0].ColumnName);

            criteria.HavePartsCriteria = true;
            criteria.SetFirstColumn();
            // Once it is true, the first column takes PartsCriteriaColumnName, and the bracketed
            // name in its SQL is rewritten too: "[PART DESC]" becomes "[Description]".
            Assert.Equal("Description", criteria.PartCriteriaColumns[0].ColumnName);
            Assert.Equal(" ([Description] TEXT PRIMARY KEY)", criteria.PartCriteriaColumns[0].SQLStr);
        }

        [Fact]
        public void SetGroupByItemMarksTheFirstItemWithThatName()
        {
            var groupBy = new GroupByList(new List<GroupByItem> { new GroupByItem("MATERIAL", false, 0), new GroupByItem("MATERIAL", false, 0) });

            // Only the first of the two same-named items is marked.
            groupBy.SetGroupByItem("MATERIAL", 2);
            // This lower-case call changes neither item, so the first keeps sort order 2: the name
            // match in SetGroupByItem is case-sensitive.
            groupBy.SetGroupByItem("material", 5);

            Assert.Equal((true, 2), (groupBy.groupByList[0].UseForGroup, groupBy.groupByList[0].SortOrder));
            Assert.False(groupBy.groupByList[1].UseForGroup);
        }

        [Fact]
        public void DisplayColumnsListShowsInOrderHidesAndFindsByName()
        {
            var list = new DisplayColumnsList(new List<DisplayColumnItem>
            {
                new DisplayColumnItem("A", false, 0), new DisplayColumnItem("B", false, 0), new DisplayColumnItem("C", true, 9)
            });

            // B is shown at order 1 and A at order 2, so they come out as B then A; C, shown at 9,
            // is then hidden.
            list.SetDisplayColumnItem("B", 1);
            list.SetHideColumnItem("C", 0);
            list.SetDisplayColumnItem("A", 2);

            Assert.Equal(new[] { "B", "A" }, list.ColumnsToDisplayInOrder().Select(c => c.ColumnName));
            Assert.Equal(new[] { "C" }, list.ColumnsToHide().Select(c => c.ColumnName));
            // Lookup by name ignores case, and a missing name gives an item with an empty name
            // instead of null.
            Assert.Equal(2, list.GetDisplayColumnItemByColumnName("a").DisplayOrder);
            Assert.Equal("", list.GetDisplayColumnItemByColumnName("Z").ColumnName);
        }

        [Fact]
        public void ToolIdsFollowTheListAndOperationIdsComeFromTheAttribute()
        {
            var tools = new MappedToolsCls();
            tools.Tools.AddRange(new[] { new MappedToolCls { id = 7 }, new MappedToolCls { id = 7 } });
            // Ids follow the list position from 0, whatever they held before: both 7s become 0 and
            // 1.
            tools.SetIDs();
            Assert.Equal(new[] { 0, 1 }, tools.Tools.Select(t => t.id));

            var operation = new OperationMapCls { ColumnAttribute = "DRILL-3" };
            // The id is the number after the "-": "DRILL-3" gives 3.
            operation.SetID();
            Assert.Equal(3, operation.id);
            // With no "-" in the attribute there is no second part to read, and SetID throws.
            Assert.Throws<IndexOutOfRangeException>(() => new OperationMapCls { ColumnAttribute = "DRILL" }.SetID());
        }
    }
}
