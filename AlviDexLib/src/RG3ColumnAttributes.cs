using System;
using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// This is a list of all the RG3 Column Attributes
    /// </summary>
    public class RG3ColumnAttributes
    {
        public List<RG3ColumnAttribute> rG3ColumnAttributes { get; set; }

        public RG3ColumnAttributes()
        {
            rG3ColumnAttributes = new List<RG3ColumnAttribute>();
        }

        /// <summary>
        /// This method will take the provided colAttribute and return the complete Column Attribute
        /// record.
        /// </summary>
        /// <param name="colAttribute"></param>
        /// <returns></returns>
        public RG3ColumnAttribute GetColDefFromColumnAttribute(string colAttribute)
        {
            // The match ignores case. colAttribute must not be null. The first match is returned.
            colAttribute = colAttribute.ToLower();
            foreach (RG3ColumnAttribute ca in rG3ColumnAttributes)
            {
                if (ca.ColumnAttribute.ToLower() == colAttribute)
                {
                    return ca;
                }
            }

            // When nothing is found, this returns a new empty record rather than null. Callers
            // test ColumnAttribute == string.Empty to detect it.
            return new RG3ColumnAttribute();
        }

        /// <summary>
        /// This method will take the provided colAttribute and return the current database data type
        /// </summary>
        /// <param name="colAttribute"></param>
        /// <returns></returns>
        public string FindDBDataTypeFromColumnAttribute(string colAttribute)
        {
            colAttribute = colAttribute.ToLower();
            foreach (RG3ColumnAttribute ca in rG3ColumnAttributes)
            {
                if (ca.ColumnAttribute.ToLower() == colAttribute)
                {
                    return ca.DBDataType;
                }
            }

            // An empty result cannot be told apart from an attribute whose DBDataType is empty.
            return "";
        }

        /// <summary>
        /// This method will return default value
        /// </summary>
        /// <param name="colAttribute"></param>
        /// <returns></returns>
        public string FindDefaultValueFromColumnAttribute(string colAttribute)
        {
            colAttribute = colAttribute.ToLower();
            foreach (RG3ColumnAttribute ca in rG3ColumnAttributes)
            {
                if (ca.ColumnAttribute.ToLower() == colAttribute)
                {
                    return ca.DefaultValue;
                }
            }
            // When not found, this returns four quotes (an SQL literal holding one quote).
            // ColumnAttributes returns two quotes in the same case.
            return "''''";
        }
    }
}
