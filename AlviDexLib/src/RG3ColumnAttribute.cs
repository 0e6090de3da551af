/*
 * Holds one attribute definition that RG3ColumnAttributes finds by case-insensitive
 * ColumnAttribute; AddUserMapColumns copies its DefaultValue, DBDataType, SqlStart and SqlEnd into
 * a cut-list column.
 */
using System;

namespace AlviDexLib
{
    /// <summary>
    /// This object contains a single Column Attribute definition
    /// </summary>
    public class RG3ColumnAttribute
    {
        public string ColumnAttribute { get; set; }
        public string DataType { get; set; }
        public string DBDataType { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultColumnName { get; set; }
        public string SqlStart { get; set; }
        public string SqlEnd { get; set; }

        public RG3ColumnAttribute()
        {
            // An empty ColumnAttribute marks the not-found record, which AddUserMapColumns skips.
            ColumnAttribute = "";
            DataType = "";
            DBDataType = "";
            DefaultColumnName = "";
            DefaultValue = "";
            SqlStart = string.Empty;
            SqlEnd = string.Empty;
        }
    }
}
