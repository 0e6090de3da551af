using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This object will hold the group by list for a given RG3 project file
    /// </summary>
    public class GroupByList
    {
        public List<GroupByItem> groupByList { get; set; }

        /// <summary>
        /// The list passed in is kept as it is, not copied.
        /// </summary>
        public GroupByList(List<GroupByItem> groupByList)
        {
            this.groupByList = groupByList;
        }

        public GroupByList()
        {
            this.groupByList = new List<GroupByItem>();
        }

        /// <summary>
        /// This method will find the given column name and set the order that it should be displayed in the
        /// group results.
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="sortOrder"></param>
        public void SetGroupByItem(string columnName, int sortOrder)
        {
            // Only the first item with that name, matched case-sensitively, is updated. An unknown
            // name changes nothing.
            foreach(GroupByItem gbi in groupByList)
            {
                if (gbi.ColumnName == columnName)
                {
                    gbi.UseForGroup = true;
                    gbi.SortOrder = sortOrder;
                    return;
                }
            }
        }
    }
}
