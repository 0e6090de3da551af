using System;
using System.Linq;
using Newtonsoft.Json;
using AlviDexLib;
using SQLiteLib;

namespace AlviDex
{
    /// <summary>
    /// Checks a parts file map and writes RG3Mapping.db from it: the map, the rows to skip, the
    /// cut-list definition and, with a PART DESC column, the parts criteria table.
    /// </summary>
    public static class MappingCreator
    {
        public const string DBName = "RG3Mapping.db";
        private const string JsonTableName = "tblInfoAsJson";

        /// <summary>
        /// Throws with a plain message when the map cannot make a cut list. The map's
        /// FindParameters must have run, as it sets the QTY and LENGTH names.
        /// </summary>
        public static void Validate(PartsFileMap map)
        {
            var columns = map.PartsFileMapColumns;
            if (columns.Count == 0)
                throw new InvalidOperationException("No column is mapped.");
            if (!columns.Any(c => c.ColumnAttribute == "LENGTH"))
                throw new InvalidOperationException("LENGTH is not mapped: map the column that holds the part lengths.");

            var unnamed = columns.FirstOrDefault(c => c.ColumnName.Trim() == "");
            if (unnamed != null)
                throw new InvalidOperationException($"File column {unnamed.PartsFileColumn} ({unnamed.ColumnAttribute}) has no cutlist column name.");

            foreach (string attribute in new[] { "PART DESC", "QUANTITY", "LENGTH" })
            {
                if (columns.Count(c => c.ColumnAttribute == attribute) > 1)
                    throw new InvalidOperationException($"{attribute} is mapped to more than one column.");
            }

            // The fixed columns with QTY and LENGTH renamed as the map asks, then every other
            // mapped column.
            var cutList = new CutListTableGeneration(true);
            cutList.AddUserMapColumns(map, new RG3ColumnAttributes());
            string shared = cutList.cutListTableColDefs.Select(d => d.ColumnName)
                .Concat(columns.Where(c => c.ColumnAttribute != "QUANTITY" && c.ColumnAttribute != "LENGTH").Select(c => c.ColumnName))
                .GroupBy(n => n.Trim(), StringComparer.OrdinalIgnoreCase)
                .Where(g => g.Count() > 1)
                .Select(g => g.Key)
                .FirstOrDefault();
            if (shared != null)
                throw new InvalidOperationException($"Two cutlist columns would be named \"{shared}\".");
        }

        /// <summary>
        /// Validates the map, then replaces RG3Mapping.db in the folder with the new mapping.
        /// </summary>
        public static void Create(string folder, PartsFileMap map, RG3ColumnAttributes columnAttributes,
                                  PartsMapColumnOptions columnOptions, PartsCriteriaSQLDef criteriaTemplate,
                                  AdditionCutListTableColumns additional, int rowsToSkip)
        {
            Validate(map);
            foreach (PartsFileMapColumn column in map.PartsFileMapColumns)
            {
                if (!columnOptions.partsMapColumnOptions.Any(o => o.CanMap && o.ColumnAttribute == column.ColumnAttribute))
                    throw new InvalidOperationException($"{column.ColumnAttribute} cannot be mapped.");
            }

            SQLiteMapping.CreateMappingDataBase(folder, DBName);
            SQLiteMapping.CreateTableToSaveInfoAsJson(folder, DBName, JsonTableName);
            Save(folder, "PartsFileMap", map);
            Save(folder, "OtherMappingParms", new OtherMappingParms { PartsFileRowsToSkip = rowsToSkip });

            var cutList = new CutListTableGeneration(true);
            cutList.AddUserMapColumns(map, columnAttributes);
            cutList.AddAdditionalColumns(additional);
            Save(folder, "CutListTableGeneration", cutList);

            if (map.HavePartsCriteria)
            {
                criteriaTemplate.HavePartsCriteria = true;
                criteriaTemplate.PartsCriteriaColumnName = map.PartDescName;
                criteriaTemplate.SetFirstColumn();
                SQLiteMapping.CreateTableForPartsCriteria(folder, DBName, criteriaTemplate);
                Save(folder, "PartsCriteriaSQLDef", criteriaTemplate);
            }
        }

        private static void Save(string folder, string instanceName, object value)
        {
            SQLiteMapping.SaveInfoAsJson(folder, DBName, JsonTableName, instanceName, JsonConvert.SerializeObject(value));
        }
    }
}
