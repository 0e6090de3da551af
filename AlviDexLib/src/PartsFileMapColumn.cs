namespace AlviDexLib
{
    /// <summary>
    /// This is the object that contains the information about the user mapping the parts file
    /// </summary>
    public class PartsFileMapColumn
    {
        public string ColumnAttribute { get; set; }
        public string ColumnName { get; set; }
        /// <summary>
        /// This is the position in the parts file. 0 means not mapped, and CutListTableGeneration
        /// skips it.
        /// </summary>
        public int PartsFileColumn { get; set; }

        public PartsFileMapColumn()
        {
            ColumnAttribute = "";
            ColumnName = "";
            PartsFileColumn = 0;
        }
    }
}
