using System;
using System.Collections.Generic;
using System.Data;

namespace AlviDexLib
{
    public class PartsFileMapping
    {

        /// <summary>
        /// This method will transform the information in the PartsFileParts object into a DataTable
        /// that is returned to the caller.
        /// This DataTable will contain columns named Col. <column number>
        /// </summary>
        /// <param name="PartsForMapping"></param>
        /// <returns></returns>
        public static DataTable ConvertPartsFileToMappingDataTable(PartsFileParts PartsForMapping)
        {
            DataTable dataTable = new DataTable();
            // MaxColumns must be set by FindTheMaximumColumns after the rows are parsed. A row
            // wider than this makes dr[jj] throw.
            int colwidth = PartsForMapping.MaxColumns;
            DataColumn dataColumn;
            DataRow dr;

            /// THe first step is to create and add columns to the new DataTable.
            /// The names are going to be like: Col. #

            // Create the columns based upon the widest row in the parts file
            for (int jj = 0; jj < colwidth; jj++)
            {
                dataColumn = new DataColumn();
                // Every column is a string, so numbers in the preview are not parsed or checked.
                dataColumn.DataType = System.Type.GetType("System.String");
                dataColumn.ColumnName = "Col. " + (jj + 1).ToString();
                dataColumn.Caption = "Col. " + (jj + 1).ToString();
                dataColumn.DefaultValue = string.Empty;
                dataColumn.AutoIncrement = false;
                dataColumn.ReadOnly = false;
                dataColumn.Unique = false;
                dataTable.Columns.Add(dataColumn);
            }
            /// Now add some rows for drag and dropping
            int moreRows = 4;
            for (int jj = 0; jj < moreRows; jj++)
            {
                dr = dataTable.NewRow();
                for (int kk = 0; kk < colwidth; kk++)
                {
                    dr[kk] = "";
                }
                dataTable.Rows.Add(dr);
            }            
            /// Now add the rows from the file
            foreach(List<string> partsRow in PartsForMapping.ColumnsForEachRow)
            {
                dr = dataTable.NewRow();
                int jj = 0;
                foreach(string col in partsRow)
                {
                    // A null value is stored as an empty string and trimmed. Short rows keep the
                    // empty-string default in their missing cells.
                    dr[jj] = (col ?? "").Trim();
                    jj++;
                }
                dataTable.Rows.Add(dr);
            }
            return dataTable;
        }
    }
}
