namespace AlviDexLib
{
    /// <summary>
    /// This object contains one column attribute option that can be mapped to the target table.
    /// </summary>
    public class PartsMapColumnOption
    {
        /// <summary>
        /// Only options with CanMap true can be chosen for mapping.
        /// </summary>
        public bool CanMap { get; set; }
        public string ColumnAttribute { get; set; }
        public string DataType { get; set; }
        public string DefaultColumnName { get; set; }

        public PartsMapColumnOption()
        {
            CanMap = false;
            ColumnAttribute = "";
            DataType = "";
            DefaultColumnName = "";
        }
    }
}
