using System;
using System.Collections.Generic;
using System.Linq;

namespace AlviDexLib
{
    /// <summary>
    /// This object contains information about an optional parts criteria SQLite database that the
    /// program can build a DataTable from.
    /// </summary>
    public class PartsCriteriaSQLDef
    {
        public string TableName { get; set; }
        public bool HavePartsCriteria { get; set; }
        public string PartsCriteriaColumnName { get; set; }
        public List<PartCriteriaColumn> PartCriteriaColumns { get; set; }

        public PartsCriteriaSQLDef()
        {
            TableName = "";
            HavePartsCriteria = false;
            PartsCriteriaColumnName = "PART DESC";
            PartCriteriaColumns = new List<PartCriteriaColumn>();
        }

        /// <summary>
        /// This method will set the column names in the PartCriteria columns
        /// </summary>
        public void SetFirstColumn()
        {
            // Without parts criteria this does nothing. With parts criteria, PartCriteriaColumns
            // must already hold at least one entry, or indexing [0] throws.
            if (!HavePartsCriteria)
            {
                return;
            }

            // Set the first column to the Part Desc column
            if (HavePartsCriteria)
            { 
                PartCriteriaColumns[0].ColumnName = PartsCriteriaColumnName;
                string newColumnName = "[" + PartsCriteriaColumnName + "]";
                // This only works if the first column's SQL text contains the exact placeholder
                // [PART DESC]. Otherwise the name is changed but the SQL is not.
                PartCriteriaColumns[0].SQLStr = PartCriteriaColumns[0].SQLStr.Replace("[PART DESC]", newColumnName);
            }

        }
    }
}
