/*
 * Gathers the mapping settings a caller passes along: the mapping database names and folder, the
 * current parts-file map, a SQLite adapter and table for parts criteria, the cut-list column
 * definitions and the rows to skip.
 */
using System.Data.SQLite;
using System.Data;

namespace AlviDexLib
{
    /// <summary>
    /// This is the master object that contains all the information that the calling program
    /// passes along.
    /// </summary>
    public class Converter
    {
        public string MappingFolder { get; set; }
        public string MappingDBFullName { get; set; }
        public string MappingDBName { get; set; }
        public PartsFileMap CurrPartsFileMap { get; set; }
        /// <summary>
        /// The constructor leaves the adapter and the table null until a caller sets them.
        /// </summary>
        public SQLiteDataAdapter PartsCriteriaDataAdapter { get; set; }
        public DataTable PartsCriteriaDT { get; set; }
        public CutListTableGeneration cutListTableGeneration { get; set; }
        public OtherMappingParms otherMappingParms { get; set; }

        public Converter()
        {
            MappingFolder = string.Empty;
            MappingDBFullName = string.Empty;
            MappingDBName = string.Empty;
            CurrPartsFileMap = new PartsFileMap();
            // Passing false leaves the column list empty, without the id, FILENAME, QUANTITY, ORIG
            // QTY and LENGTH defaults.
            cutListTableGeneration = new CutListTableGeneration(false);
            otherMappingParms = new OtherMappingParms();
        }


    }
}
