namespace AlviDexLib
{
    /// <summary>
    /// This object contains the column attributes that can be mapped by the program
    /// </summary>
    public class ColumnAttribute
    {
        public bool CanMap { get; set; }
        public string ColAttribute { get; set; }
        public string DataType { get; set; }
        public string DBDataType { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultColumnName { get; set; }

        /// <summary>
        /// Strings start empty rather than null, so the case-insensitive lookups can call ToLower
        /// on them safely.
        /// </summary>
        public ColumnAttribute()
        {
            CanMap = false;
            ColAttribute = "";
            DataType = "";
            DBDataType = "";
            DefaultColumnName = "";
            DefaultValue = "";
        }
    }
}
