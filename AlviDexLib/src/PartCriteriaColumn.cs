namespace AlviDexLib
{
    /// <summary>
    /// This object is contains the information required to build a field in the Part Criteria database table
    /// </summary>
    public class PartCriteriaColumn
    {
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        /// <summary>
        /// This holds the SQL fragment for this field. SetFirstColumn rewrites it for the first
        /// column.
        /// </summary>
        public string SQLStr { get; set; }

        public PartCriteriaColumn()
        {
            ColumnName = string.Empty;
            DataType = string.Empty;
            DefaultValue = string.Empty;
            SQLStr = string.Empty;
        }
    }
}
