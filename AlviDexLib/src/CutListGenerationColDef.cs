namespace AlviDexLib
{
    /// <summary>
    /// This object will contain the information required to create the RG3 CutList database table.
    /// </summary>
    public class CutListGenerationColDef
    {
        /// <summary>
        /// Defaults to true, so new definitions are included by AddAdditionalColumns unless they
        /// are switched off.
        /// </summary>
        public bool IncludeThisColumn { get; set; }
        public string ColumnAttribute { get; set; }
        public string ColumnName { get; set; }
        public string DataType { get; set; }
        public string DefaultValue { get; set; }
        public string SqlStart { get; set; }
        public string SqlEnd { get; set; }

        /// <summary>
        /// A full column's SQL is SqlStart + ColumnName + SqlEnd, so the square brackets around the
        /// name belong in the start and end strings.
        /// </summary>
        public CutListGenerationColDef()
        {
            IncludeThisColumn = true;
            ColumnAttribute = string.Empty;
            ColumnName = string.Empty;
            SqlStart = string.Empty;
            SqlEnd = string.Empty;
            DataType = string.Empty;
            DefaultValue = string.Empty;
        }
    }
}
