using System.Collections.Generic;
using System.Linq;

namespace AlviDexLib
{
    /// <summary>
    /// This Object contains one parts file that has been selected by the user for upload into the RG3.
    /// This includes the information required to transform the parts file into a table of parts.
    /// </summary>
    public class PartsFileParts
    {
        public string PartsFileName { get; set; }
        /// <summary>
        /// These are the raw lines of the file, one string per line, not yet split.
        /// </summary>
        public List<string> PartsFileRows { get; set; }
        public int MaxColumns { get; set; }
        public int RowsToSkip { get; set; }

        // The file is expected to be comma or semicolon delimited
        public string separator { get; set; }

        /// <summary>
        /// This holds one list of field strings per file row, after the skipped rows.
        /// </summary>
        public List<List<string>> ColumnsForEachRow { get; set; }

        public PartsFileParts()
        {
            separator = ",";
            RowsToSkip = 0;
            MaxColumns = 0;
            PartsFileName = "";
            PartsFileRows = new List<string>();
            ColumnsForEachRow = new List<List<string>>();
        }

        /// <summary>
        /// This is a simple method to take the PartsFileRows and decode part of the bigger task
        /// of decoding the entire parts file to create a dataset for the preview window, etc.
        /// </summary>
        public void GetColumnsForEachRow()
        {
            // The first RowsToSkip rows of the file are not decoded
            ColumnsForEachRow = new List<List<string>>();
            // If RowsToSkip is greater than or equal to the row count, the result is empty. A
            // negative RowsToSkip makes the indexing throw.
            int maxrows = PartsFileRows.Count;
            if (separator == ",")
            {
                for (int ii = RowsToSkip; ii < maxrows; ii++)
                {
                    List<string> columns = ParseLine.ParseLineByComma(PartsFileRows[ii]);
                    ColumnsForEachRow.Add(columns);
                }
                return;
            }
            // Any other separator leaves ColumnsForEachRow empty, and then the preview has no data
            // rows.
            if (separator == ";")
            {
                for (int ii = RowsToSkip; ii < maxrows; ii++)
                {
                    List<string> columns = ParseLine.ParseLineBySemiColon(PartsFileRows[ii]);
                    ColumnsForEachRow.Add(columns);
                }
                return;
            }
        }

        /// <summary>
        /// THis method will find the widest row in the file to set the number of columns and the
        /// MaxColumns property.
        /// </summary>
        public void FindTheMaximumColumns()
        {
            // Run this after GetColumnsForEachRow. If there are no rows, the result is 0, so the
            // preview table gets no columns.
            MaxColumns = 0;
            foreach (List<string> row in ColumnsForEachRow)
            {
                MaxColumns = System.Math.Max(MaxColumns, row.Count);
            }
        }
    }
}
