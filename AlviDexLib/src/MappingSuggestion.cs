using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// A suggested mapping: the rows to skip and the file columns to map. Columns not listed stay
    /// DO NOT MAP.
    /// </summary>
    public class MappingSuggestion
    {
        public int RowsToSkip { get; set; }
        public List<MappingSuggestionColumn> Columns { get; set; }
        public string Model { get; set; }
        /// <summary>
        /// "inches" or "millimeters", as the LENGTH values look.
        /// </summary>
        public string ApparentUnits { get; set; }

        public MappingSuggestion()
        {
            RowsToSkip = 0;
            Columns = new List<MappingSuggestionColumn>();
            Model = string.Empty;
            ApparentUnits = "inches";
        }
    }

    /// <summary>
    /// One suggested column: its 1-based position in the file, the attribute and the cut-list
    /// name.
    /// </summary>
    public class MappingSuggestionColumn
    {
        public int Column { get; set; }
        public string Attribute { get; set; }
        public string Name { get; set; }
    }
}
