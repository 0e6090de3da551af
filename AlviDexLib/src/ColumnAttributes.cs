using System;
using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// Holds a list of all the column attributes and those of them that can be mapped
    /// </summary>
    public class ColumnAttributes
    {
        public List<ColumnAttribute> columnAttributes { get; set; }
        public List<ColumnAttribute> canMapColAttributes { get; set; }
        
        public ColumnAttributes()
        {
            columnAttributes = new List<ColumnAttribute>();
            canMapColAttributes = new List<ColumnAttribute>();
        }

        /// <summary>
        /// This method will take the list of all the column attributes and pull out those that can be mapped
        /// </summary>
        public void GetCanMapColumnAttributes()
        {
            // Nothing is cleared first, so calling this twice adds every mappable attribute a
            // second time.
            foreach (ColumnAttribute ca in columnAttributes)
            {
                if (ca.CanMap)
                {
                    canMapColAttributes.Add(ca);
                }
            }
        }

        /// <summary>
        /// Given a string of the column attribute, find the column attribute in the list of all column attributes and return the 
        /// current DBDataType.
        /// </summary>
        /// <param name="colAttribute"></param>
        /// <returns></returns>
        public string FindDBDataTypeFromColumnAttribute(string colAttribute)
        {
            // The match ignores case on both sides. Both colAttribute and each stored ColAttribute
            // must be non-null, or ToLower throws.
            colAttribute = colAttribute.ToLower();
            foreach(ColumnAttribute ca in columnAttributes)
            {
                // The first match wins, so only the earliest of two duplicate attributes is ever
                // returned.
                if (ca.ColAttribute.ToLower() == colAttribute)
                {
                    return ca.DBDataType;
                }
            }

            // An empty string means the attribute was not found. It cannot be told apart from an
            // attribute whose DBDataType is empty.
            return ""; 
        }

        /// <summary>
        /// Given a column attribute, returna a default value
        /// </summary>
        /// <param name="colAttribute"></param>
        /// <returns></returns>
        public string FindDefaultValueFromColumnAttribute(string colAttribute)
        {
            colAttribute = colAttribute.ToLower();
            foreach (ColumnAttribute ca in columnAttributes)
            {
                if (ca.ColAttribute.ToLower() == colAttribute)
                {
                    return ca.DefaultValue;
                }
            }
            // When the attribute is not found, this returns two single quotes, an empty SQL string
            // literal, rather than an empty string.
            return "\'\'";
        }

    }
}
