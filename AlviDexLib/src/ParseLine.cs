using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace AlviDexLib
{
    public class ParseLine
    {
        /// <summary>
        /// The line passed consists of values separated by the given separator.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseALine(string separator, string aLine)
        {
            // Any separator other than ",", ";" or a tab gives an empty list, not an error.
            switch(separator)
            {
                case ",":
                    return ParseLineByComma(aLine);
                case ";":
                    return ParseLineBySemiColon(aLine);
                case "\t":
                    return ParseLineByTab(aLine);
                default:
                    return new List<string>();
            }
        }

        /// <summary>
        /// The line passed consists of comma separates values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineByComma(string aLine)
        {
            // For example, a,"b",,c gives ["a","b","","c"] and "b,c",d gives ["b,c","d"]. Empty
            // fields are kept, so the column positions stay the same.
            return SplitOutsideQuotes(aLine, ',');

        }
        /// <summary>
        /// The line passed consists of semicolon separated values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineBySemiColon(string aLine)
        {
            return SplitOutsideQuotes(aLine, ';');

        }
        /// <summary>
        /// The line passed consists of tab separated values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineByTab(string aLine)
        {
            return SplitOutsideQuotes(aLine, '\t');
        }
        /// <summary>
        /// Splits at each separator outside a quoted field, so a quoted field keeps the separators
        /// it holds. A field is quoted when it starts with a double quote; every double quote is
        /// dropped from the values.
        /// </summary>
        private static List<string> SplitOutsideQuotes(string aLine, char separator)
        {
            List<string> columns = new List<string>();
            StringBuilder column = new StringBuilder();
            bool quotedField = false;
            bool inQuotes = false;
            foreach (char c in aLine)
            {
                if (c == '"')
                {
                    quotedField = quotedField || column.Length == 0;
                    inQuotes = quotedField && !inQuotes;
                }
                else if (c == separator && !inQuotes)
                {
                    columns.Add(column.ToString());
                    column.Clear();
                    quotedField = false;
                }
                else
                {
                    column.Append(c);
                }
            }
            columns.Add(column.ToString());
            return columns;
        }
    }
}
