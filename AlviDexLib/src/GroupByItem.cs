namespace AlviDexLib
{
    /// <summary>
    /// This object will hold the details of one Group By item
    /// </summary>
    public class GroupByItem
    {
        public string ColumnName { get; set; }
        public bool UseForGroup { get; set; }
        public int SortOrder { get; set; }

        /// <summary>
        /// SortOrder gives the position of this column in the group results. It is only used when
        /// UseForGroup is true.
        /// </summary>
        public GroupByItem(string columnName, bool useForGroup, int sortOrder)
        {
            this.ColumnName = columnName;
            this.UseForGroup = useForGroup;
            this.SortOrder = sortOrder;
        }

        public GroupByItem()
        {
            this.ColumnName = string.Empty;
            this.UseForGroup = false;
            this.SortOrder = 0;
        }
    }
}
