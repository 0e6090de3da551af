using System;
using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This object has all the information required to create the CutList database table
    /// </summary>
    public class CutListTableGeneration
    {
        public List<CutListGenerationColDef> cutListTableColDefs { get; set; }
        /// <summary>
        /// With Initialize true, the list starts with five fixed columns. The id entry comes first
        /// because its SqlStart and SqlEnd build the CREATE TABLE statement. The later entries only
        /// build ALTER TABLE ADD COLUMN statements, so their order must come after it.
        /// </summary>
        public CutListTableGeneration(bool Initialize)
        {
            cutListTableColDefs = new List<CutListGenerationColDef>();

            if (Initialize)
            {
                CutListGenerationColDef cutListGenerationColDef;
                cutListGenerationColDef = new CutListGenerationColDef();
                cutListGenerationColDef.ColumnAttribute = "id";
                cutListGenerationColDef.ColumnName = cutListGenerationColDef.ColumnAttribute;
                cutListGenerationColDef.DefaultValue = "0";
                cutListGenerationColDef.DataType = "INTEGER";
                // For example, with the column name "id" this builds: CREATE TABLE  tblCutList
                // ([id] INTEGER PRIMARY KEY AUTOINCREMENT).
                cutListGenerationColDef.SqlStart = "CREATE TABLE  tblCutList ([";
                cutListGenerationColDef.SqlEnd = "] INTEGER PRIMARY KEY AUTOINCREMENT)";
                cutListTableColDefs.Add(cutListGenerationColDef);

                cutListGenerationColDef = new CutListGenerationColDef();
                cutListGenerationColDef.ColumnAttribute = "FILENAME";
                cutListGenerationColDef.ColumnName = cutListGenerationColDef.ColumnAttribute;
                // Four single quotes inside SQL text make a literal holding one quote character,
                // not an empty string.
                cutListGenerationColDef.DefaultValue = "''''";
                cutListGenerationColDef.DataType = "TEXT";
                cutListGenerationColDef.SqlStart = "ALTER TABLE tblCutList ADD COLUMN [";
                cutListGenerationColDef.SqlEnd = "] TEXT DEFAULT '''';";
                cutListTableColDefs.Add(cutListGenerationColDef);

                cutListGenerationColDef = new CutListGenerationColDef();
                cutListGenerationColDef.ColumnAttribute = "QUANTITY";
                // ColumnAttribute "QUANTITY" is the key that UpdateQtyColumnName searches for.
                // ColumnName is the name of the table column and can be renamed.
                cutListGenerationColDef.ColumnName = "QTY";
                cutListGenerationColDef.DefaultValue = "1";
                cutListGenerationColDef.DataType = "INT";
                cutListGenerationColDef.SqlStart = "ALTER TABLE tblCutList ADD COLUMN [";
                cutListGenerationColDef.SqlEnd = "] INT DEFAULT 1;";
                cutListTableColDefs.Add(cutListGenerationColDef);

                cutListGenerationColDef = new CutListGenerationColDef();
                cutListGenerationColDef.ColumnAttribute = "ORIG QTY";
                cutListGenerationColDef.ColumnName = cutListGenerationColDef.ColumnAttribute;
                cutListGenerationColDef.DefaultValue = "1";
                cutListGenerationColDef.DataType = "INT";
                cutListGenerationColDef.SqlStart = "ALTER TABLE tblCutList ADD COLUMN [";
                cutListGenerationColDef.SqlEnd = "] INT DEFAULT 1;";
                cutListTableColDefs.Add(cutListGenerationColDef);

                cutListGenerationColDef = new CutListGenerationColDef();
                cutListGenerationColDef.ColumnAttribute = "LENGTH";
                cutListGenerationColDef.ColumnName = "LENGTH";
                cutListGenerationColDef.DefaultValue = "0";
                cutListGenerationColDef.DataType = "REAL";
                cutListGenerationColDef.SqlStart = "ALTER TABLE tblCutList ADD COLUMN [";
                cutListGenerationColDef.SqlEnd = "] REAL DEFAULT 0;";
                cutListTableColDefs.Add(cutListGenerationColDef);
            }
        }

        /// <summary>
        /// Matching trims and ignores case. The first match wins. An empty string means no column
        /// had that name.
        /// </summary>
        public string FindDefaultValueFromColumnName(string colName)
        {
            colName = colName.ToLower().Trim();
            foreach (CutListGenerationColDef cutListGenerationColDef in cutListTableColDefs)
            {
                if (cutListGenerationColDef.ColumnName.ToLower().Trim() == colName )
                {
                    return cutListGenerationColDef.DefaultValue;
                }
            }
            return string.Empty;
        }

        /// <summary>
        /// This methods takes the parts file map and adds in the user's columns that they have mapped
        /// Note that we don't need to include Quantity or Length... these are already in the list.
        /// </summary>
        /// <param name="pfm"></param>
        /// <param name="ca">This is the list of all values in the Column Attributes table</param>
        public void AddUserMapColumns(PartsFileMap pfm, RG3ColumnAttributes ca)
        {
            // Quantity and Length are already in the list from the initialized constructor, so
            // they are renamed rather than added. FindParameters on pfm should run first so that
            // QtyName and LengthName are set.
            if (pfm.QtyName != "")
            {
                this.UpdateQtyColumnName(pfm.QtyName);
            }
            if (pfm.LengthName != "")
            {
                this.UpdateLengthColumnName(pfm.LengthName);
            }

            foreach (PartsFileMapColumn pfmapcol in pfm.PartsFileMapColumns)
            {
                // These comparisons are case-sensitive, unlike the attribute lookup below. A
                // PartsFileColumn of 0 or less counts as not mapped, and that column is skipped.
                if (pfmapcol.ColumnAttribute != "QUANTITY" &&
                    pfmapcol.ColumnAttribute != "LENGTH" &&
                    pfmapcol.PartsFileColumn > 0)
                {
                    // It's a column the user has mapped
                    // Retrieve the default value for this column, the column name to be used, and the data type to use in the database
                    RG3ColumnAttribute currRg3ca = ca.GetColDefFromColumnAttribute(pfmapcol.ColumnAttribute);
                    // An empty ColumnAttribute is the not-found result from
                    // GetColDefFromColumnAttribute. Such columns are silently left out.
                    if (currRg3ca.ColumnAttribute != string.Empty)
                    {
                        CutListGenerationColDef cutListColDef = new CutListGenerationColDef();
                        cutListColDef.ColumnAttribute = pfmapcol.ColumnAttribute;
                        cutListColDef.ColumnName = pfmapcol.ColumnName;
                        cutListColDef.DefaultValue = currRg3ca.DefaultValue;
                        cutListColDef.DataType = currRg3ca.DBDataType;
                        cutListColDef.SqlStart = currRg3ca.SqlStart; 
                        cutListColDef.SqlEnd = currRg3ca.SqlEnd;

                        // Duplicates are not checked, so running this twice adds the mapped
                        // columns twice.
                        cutListTableColDefs.Add(cutListColDef);
                    }
                }
            }
        }

        /// <summary>
        /// This method will add in all the columns from the AdditionalCutListTableColumns
        /// </summary>
        /// <param name="ac"></param>
        public void AddAdditionalColumns(AdditionCutListTableColumns ac)
        {
            // Only add them if they are marked to be included
            foreach(CutListGenerationColDef ccdf in ac.addCutListTableColDefs)
            {
                if (ccdf.IncludeThisColumn)
                { 
                    // The same object is added, not a copy, so later changes to it show up in both
                    // lists.
                    cutListTableColDefs.Add(ccdf);
                }
            }
        }

        /// <summary>
        /// This method will update the Quantity column with the name specified
        /// </summary>
        /// <param name="newColName"></param>
        public void UpdateQtyColumnName(string newColName)
        {
            // Every entry with attribute "QUANTITY" is renamed. If the list was built without
            // Initialize, nothing changes.
            foreach (CutListGenerationColDef ccdf in cutListTableColDefs)
            {
                if (ccdf.ColumnAttribute == "QUANTITY")
                {
                    ccdf.ColumnName = newColName;
                }
            }
        }

        /// <summary>
        /// This method will update the Length column with the name specified
        /// </summary>
        /// <param name="newColName"></param>
        public void UpdateLengthColumnName(string newColName)
        {
            foreach (CutListGenerationColDef ccdf in cutListTableColDefs)
            {
                if (ccdf.ColumnAttribute == "LENGTH")
                {
                    ccdf.ColumnName = newColName;
                }
            }
        }
    }
}
