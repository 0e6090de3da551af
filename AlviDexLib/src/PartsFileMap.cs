using System.Collections.Generic;
using System.Linq;

namespace AlviDexLib
{
    /// <summary>
    /// This object will contain information from the dataviewer either the mapping from one file to another, or
    /// if no mapping, it creates a mapping to some defaults
    /// </summary>
    public class PartsFileMap
    {
        public string Separator { get; set; }
        public string PartsFileExtension { get; set; }
        public string QtyName { get; set; }
        /// <summary>
        /// QtyCol, LengthCol and PartDescCol are positions in the parts file. 0 means not mapped.
        /// </summary>
        public int QtyCol { get; set; }
        public string LengthName { get; set; }
        public int LengthCol { get; set; }
        public bool HavePartsCriteria { get; set; }
        public string PartDescName { get; set; }
        public int PartDescCol { get; set; }
        public List<PartsFileMapColumn> PartsFileMapColumns { get; set; }

        public PartsFileMap()
        {
            Separator = string.Empty;
            PartsFileExtension = string.Empty;
            HavePartsCriteria = false;
            QtyName = string.Empty;
            QtyCol = 0;
            LengthName = string.Empty;
            LengthCol = 0;
            PartDescName = string.Empty;
            PartDescCol = 0;
            PartsFileMapColumns = new List<PartsFileMapColumn>();
        }

        /// <summary>
        /// This method is used to add a new mapped column to the object
        /// </summary>
        /// <param name="nc"></param>
        public void AddANewMappedColumn(PartsFileMapColumn nc)
        {
            PartsFileMapColumns.Add(nc);
        }

        /// <summary>
        /// This method is used to add a new mapped column to the object
        /// </summary>
        /// <param name="ca"></param>
        /// <param name="cn"></param>
        /// <param name="pfc"></param>
        public void AddANewMappedColumn(string ca, string cn, int pfc)
        {
            // For example, ("QUANTITY", "QTY", 3) maps parts-file column 3 to a cut-list column
            // named QTY.
            PartsFileMapColumns.Add(new PartsFileMapColumn() { ColumnAttribute = ca, ColumnName = cn, PartsFileColumn = pfc });
        }

        /// <summary>
        /// This method will go through the Mapped columns and find key value column names and the 
        /// column position in the parts file
        /// </summary>
        public void FindParameters()
        {
            // HavePartsCriteria and PartDescName are reset so that a removed PART DESC mapping is
            // cleared. QtyName, LengthName and the column numbers are not reset, so earlier values
            // stay if those mappings are gone.
            HavePartsCriteria = false;
            PartDescName = string.Empty;

            foreach(PartsFileMapColumn partsFileMapColumn in this.PartsFileMapColumns)
            {
                // Attribute comparisons are exact and case-sensitive. If an attribute appears more
                // than once, the last one wins.
                if (partsFileMapColumn.ColumnAttribute == "PART DESC")
                {
                    HavePartsCriteria = true;
                    PartDescName = partsFileMapColumn.ColumnName;
                    PartDescCol = partsFileMapColumn.PartsFileColumn;
                    continue;
                }
                if (partsFileMapColumn.ColumnAttribute == "QUANTITY")
                {
                    QtyName = partsFileMapColumn.ColumnName;
                    QtyCol = partsFileMapColumn.PartsFileColumn;
                    continue;
                }
                if (partsFileMapColumn.ColumnAttribute == "LENGTH")
                {
                    LengthName = partsFileMapColumn.ColumnName;
                    LengthCol = partsFileMapColumn.PartsFileColumn;
                }
            }
        }
    }
}
