using System;
using System.Collections.Generic;
using System.Linq;

namespace SharedLib
{
    public class DisplayColumnsList
    {
        public List<DisplayColumnItem> displayColumnsList { get; set; }

        /// <summary>
        /// Constructor with existing list of DisplayColumnItems
        /// </summary>
        /// <param name="displayColumnsList"></param>
        public DisplayColumnsList(List<DisplayColumnItem> displayColumnsList)
        {
            // The list passed in is stored as it is, not copied, so later changes through either
            // reference are seen by both. A null argument leaves displayColumnsList null and the
            // query methods will throw.
            this.displayColumnsList = displayColumnsList;
        }

        /// <summary>
        /// Constructor with no parameters
        /// </summary>
        public DisplayColumnsList()
        {
            displayColumnsList = new List<DisplayColumnItem>();
        }

        /// <summary>
        /// Method to return the columns to display in order
        /// </summary>
        public List<DisplayColumnItem> ColumnsToDisplayInOrder()
        {
            // Return the columns where displayCOlumn = true
            return displayColumnsList.Where(DisplayColumnItem => DisplayColumnItem.DisplayColumn == true).OrderBy(DisplayColumnItem => DisplayColumnItem.DisplayOrder).ToList();
        }

        /// <summary>
        /// Method to return columns which don't need to be displayed
        /// </summary>
        public List<DisplayColumnItem> ColumnsToHide()
        {
            // Hidden items come back in list order, not sorted by DisplayOrder.
            return displayColumnsList.Where(DisplayColumnItem => DisplayColumnItem.DisplayColumn == false).ToList();
        }

        /// <summary>
        /// Method to set a DisplayColumnItem in the displayColumnsList. 
        /// This method is called to check whether the column should be visible and the order to display the columns.
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="displayOrder"></param>
        public void SetDisplayColumnItem(string columnName, int displayOrder)
        {
            // Loop displayColumnsList to find which DisplayColumnItem needs to be set with the values in this method.
            foreach (DisplayColumnItem displayColumnItemIn in displayColumnsList)
            {
                // If we found the matching one
                if (displayColumnItemIn.ColumnName == columnName)
                {
                    // Set the displayColumn to true, as it's a column to display
                    displayColumnItemIn.DisplayColumn = true;

                    // Set the display order
                    displayColumnItemIn.DisplayOrder = displayOrder;
                    // Only the first item with this exact, case-sensitive name is changed.
                    // Duplicates after it keep their old values, and an unknown name changes
                    // nothing.
                    break;
                }
            }
        }

        /// <summary>
        /// Method to set a DisplayColumnItem in the displayColumnsList. 
        /// This method is called to define a column that doesn't need to be shown.
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="displayOrder"></param>
        public void SetHideColumnItem(string columnName, int displayOrder)
        {
            // Loop displayColumnsList to find which DisplayColumnItem needs to be set with the values in this method.
            foreach (DisplayColumnItem displayColumnItemIn in displayColumnsList)
            {
                // If we found the matching one
                if (displayColumnItemIn.ColumnName == columnName)
                {
                    // Set the displayColumn to false, as it's a column to hide.
                    displayColumnItemIn.DisplayColumn = false;

                    // Set the display order
                    displayColumnItemIn.DisplayOrder = displayOrder;
                    // The display order is still stored for a hidden column, but ColumnsToHide
                    // returns items in list order and ignores it.
                    break;
                }
            }
        }

        /// <summary>
        /// Comparison ignores case, unlike SetDisplayColumnItem and SetHideColumnItem, which match
        /// names exactly. When no name matches, a new empty item is returned instead of null, so
        /// callers can't tell a miss from a real column except by its empty ColumnName.
        /// </summary>
        public DisplayColumnItem GetDisplayColumnItemByColumnName(string columnName)
        {
            foreach (DisplayColumnItem displayColumnItemIn in displayColumnsList)
            {
                // If we found the matching one
                if (displayColumnItemIn.ColumnName.ToLower() == columnName.ToLower())
                {
                    return displayColumnItemIn;
                }
            }

            return new DisplayColumnItem();
        }
    }

    /// <summary>
    /// This class defines the DisplayColums setting for a particular column
    /// </summary>
    public class DisplayColumnItem
    {
        public string ColumnName { get; set; }
        public bool DisplayColumn { get; set; }
        public int DisplayOrder { get; set; }

        public DisplayColumnItem(string columnName, bool displayColumn, int displayOrder)
        {
            ColumnName = columnName;
            DisplayColumn = displayColumn;
            DisplayOrder = displayOrder;
        }

        /// <summary>
        /// The defaults make an item that is hidden, has order 0 and has an empty name. This is the
        /// same shape that GetDisplayColumnItemByColumnName returns on a miss.
        /// </summary>
        public DisplayColumnItem()
        {
            ColumnName = string.Empty;
            DisplayColumn = false;
            DisplayOrder = 0;
        }
    }
}
