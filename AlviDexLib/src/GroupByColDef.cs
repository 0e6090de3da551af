namespace AlviDexLib
{
    /// <summary>
    /// This object will contain the name of a column that will be used in the group by table that will
    /// be created when the group operation is run on the cutlist table.
    /// </summary>
    public class GroupByColDef
    {
        /// <summary>
        /// This is the only member, and no value is ever set on it.
        /// </summary>
        public int MyProperty { get; set; }
    }
}
