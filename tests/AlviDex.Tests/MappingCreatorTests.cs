/*
 * Builds parts-file maps the way the mapping wizard does and checks MappingCreator against the
 * shipped JSON parameter files in the test output. Create writes a mapping database whose stored
 * JSON instances are read back. One of those instances is fed to the cut-list creation code to
 * check the resulting table columns. Validate and Create are also checked to refuse bad maps with
 * an InvalidOperationException.
 */
using AlviDexLib;
using Newtonsoft.Json;
using SQLiteLib;

namespace AlviDex.Tests
{
    public class MappingCreatorTests
    {
        /// <summary>
        /// Reads a shipped settings file from Parameters under the test output folder, so these
        /// tests need those files copied beside the assembly.
        /// </summary>
        private static T Shipped<T>(string fileName) =>
            JsonConvert.DeserializeObject<T>(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Parameters", fileName)));

        /// <summary>A map built as the wizard builds it: mapped columns only, then FindParameters.</summary>
        private static PartsFileMap Map(params (string Attribute, string Name)[] columns)
        {
            var map = new PartsFileMap { Separator = ",", PartsFileExtension = ".csv" };
            // Parts-file columns are numbered from 1 in argument order, so the first pair maps
            // column 1.
            for (int i = 0; i < columns.Length; i++)
                map.AddANewMappedColumn(columns[i].Attribute, columns[i].Name, i + 1);
            map.FindParameters();
            return map;
        }

        private static void Create(string folder, PartsFileMap map, int rowsToSkip) =>
            MappingCreator.Create(folder, map,
                Shipped<RG3ColumnAttributes>("rg3ColumnAttributes.json"),
                Shipped<PartsMapColumnOptions>("partsMapColumnOptions.json"),
                Shipped<PartsCriteriaSQLDef>("partsCriteriaSQLDef.json"),
                Shipped<AdditionCutListTableColumns>("additionalCutListTableColumns.json"),
                rowsToSkip);

        [Fact]
        public void CreateWritesTheMappingDatabaseThatReadsBack()
        {
            using var folder = new TempFolder();
            PartsFileMap map = Map(("PART DESC", "Description"), ("QUANTITY", "Pieces"), ("LENGTH", "Cut Length"), ("UF-TEXT", "Colour"));

            Create(folder.Path, map, 1);

            string db = folder.Join(MappingCreator.DBName);
            // The whole map is stored as JSON under the instance name PartsFileMap and must come
            // back exactly as serialized here.
            Assert.Equal(JsonConvert.SerializeObject(map), SQLiteMapping.GetInstanceStoredAsJson(db, "PartsFileMap"));
            Assert.Equal(1, JsonConvert.DeserializeObject<OtherMappingParms>(SQLiteMapping.GetInstanceStoredAsJson(db, "OtherMappingParms")).PartsFileRowsToSkip);

            var cutList = JsonConvert.DeserializeObject<CutListTableGeneration>(SQLiteMapping.GetInstanceStoredAsJson(db, "CutListTableGeneration"));
            string cutListDb = Path.Combine(folder.Path, "CutList.db");
            SQLiteCutListCreation.CreatePartsCutListDataBaseFile(cutListDb);
            SQLiteCutListCreation.CreatePartsCutListTable(cutListDb, cutList);
            // The expected order puts the mapped quantity name Pieces before ORIG QTY and the
            // length name Cut Length after it. The other mapped columns, Description then Colour,
            // follow in map order.
            Assert.Equal(new[] { "id", "FILENAME", "Pieces", "ORIG QTY", "Cut Length", "Description", "Colour" },
                         SQLiteTests.Columns(cutListDb, "tblCutList"));

            var criteria = JsonConvert.DeserializeObject<PartsCriteriaSQLDef>(SQLiteMapping.GetInstanceStoredAsJson(db, "PartsCriteriaSQLDef"));
            Assert.True(criteria.HavePartsCriteria);
            List<string> criteriaColumns = SQLiteTests.Columns(db, criteria.TableName);
            // Only the first two criteria columns are pinned; any later ones are not checked.
            Assert.Equal(new[] { "Description", "New Part" }, criteriaColumns.Take(2));
        }

        [Fact]
        public void CreateWithoutPartDescWritesNoPartsCriteria()
        {
            using var folder = new TempFolder();

            Create(folder.Path, Map(("LENGTH", "Length")), 0);

            string db = folder.Join(MappingCreator.DBName);
            // With no PART DESC column there is no PartsCriteriaSQLDef row, leaving three
            // instances, listed here by name in alphabetical order.
            Assert.Equal(new[] { "CutListTableGeneration", "OtherMappingParms", "PartsFileMap" },
                         SQLiteTests.Query(db, "SELECT InstanceName FROM tblInfoAsJson ORDER BY InstanceName"));
        }

        /// <summary>
        /// Each entry pairs a map with a fragment of the message Validate is expected to give. The
        /// UF-TEXT name " " is whitespace only, and the last map maps QUANTITY twice.
        /// </summary>
        public static TheoryData<PartsFileMap, string> InvalidMaps => new TheoryData<PartsFileMap, string>
        {
            { Map(), "No column is mapped." },
            { Map(("QUANTITY", "Qty")), "LENGTH is not mapped" },
            { Map(("LENGTH", "Length"), ("UF-TEXT", " ")), "has no cutlist column name" },
            { Map(("LENGTH", "Length"), ("UF-TEXT", "qty")), "would be named \"QTY\"" },
            { Map(("LENGTH", "Length"), ("QUANTITY", "Qty"), ("QUANTITY", "Count")), "QUANTITY is mapped to more than one column." },
        };

        [Theory]
        [MemberData(nameof(InvalidMaps))]
        public void ValidateRefusesMapsThatCannotMakeACutList(PartsFileMap map, string message)
        {
            var error = Assert.Throws<InvalidOperationException>(() => MappingCreator.Validate(map));
            Assert.Contains(message, error.Message);
        }

        [Fact]
        public void CreateRefusesAnAttributeTheOptionsDoNotOfferAndWritesNothing()
        {
            using var folder = new TempFolder();

            var error = Assert.Throws<InvalidOperationException>(() => Create(folder.Path, Map(("LENGTH", "Length"), ("WIDTH", "Width")), 0));

            Assert.Contains("WIDTH", error.Message);
            // Create throws before anything is written, so no mapping database file exists at the
            // joined path.
            Assert.False(File.Exists(folder.Join(MappingCreator.DBName)));
        }
    }
}
