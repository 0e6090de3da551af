/*
 * Holds a column's name, number and attribute text as public settable properties.
 */
using Newtonsoft.Json;

namespace AlviDex
{
    public class MappedColumn
    {
        public string ColumnName { get; set; }
        public string ColumnAttribute { get; set; }
        public int ColumnNum { get; set; }

        public MappedColumn(string columnName, int columnNum, string columnAttribute)
        {
            ColumnName = columnName;
            ColumnNum = columnNum;
            ColumnAttribute = columnAttribute;
        }

        /// <summary>
        /// Unset instances get empty strings and -1.
        /// </summary>
        public MappedColumn()
        {
            ColumnName = string.Empty;
            ColumnAttribute = string.Empty;
            ColumnNum = -1;
        }
    }
}
