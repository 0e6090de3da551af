using System.Collections.Generic;
using System.Linq;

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
            List<string> columns = new List<string>();   
            switch(separator)
            {
                case ",":
                    return (columns = ParseLineByComma(aLine));
                case ";":
                    return (columns = ParseLineBySemiColon(aLine));
                case "\t":
                    return (columns = ParseLineByTab(aLine));
                default:
                    return columns;
            }
        }

        /// <summary>
        /// The line passed consists of comma separates values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineByComma(string aLine)
        {
            List<string> columns = new List<string>();
            // Every double quote is removed before splitting, so a quoted field that contains the
            // separator is still split into several columns.
            string newCommaStr = aLine.Replace("\"", "");
            // For example, a,"b",,c gives ["a","b","","c"]. Empty fields are kept, so the column
            // positions stay the same.
            return newCommaStr.Split(',').ToList();

        }
        /// <summary>
        /// The line passed consists of semicolon separated values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineBySemiColon(string aLine)
        {
            List<string> columns = new List<string>();
            string newSemicolonStr = aLine.Replace("\"", "");
            return newSemicolonStr.Split(';').ToList();

        }
        /// <summary>
        /// The line passed consists of tab separated values.  Separate them into the columns
        /// </summary>
        /// <param name="aLine"></param>
        /// <returns></returns>
        public static List<string> ParseLineByTab(string aLine)
        {
            string newTabStr = aLine.Replace("\"", "");
            return newTabStr.Split('\t').ToList();
        }
    }
}
