using System.Collections.Generic;

namespace AlviDexLib
{
    /// <summary>
    /// What a suggestion provider is asked: the file's delimiter as a word, a sample of its lines
    /// and the attribute names the wizard offers.
    /// </summary>
    public class MappingSuggestionRequest
    {
        public string Delimiter { get; set; }
        public string Sample { get; set; }
        public List<string> Vocabulary { get; set; }

        /// <summary>
        /// "," gives "comma", ";" "semicolon" and a tab "tab". Any other separator is read as
        /// comma, as the wizard reads it.
        /// </summary>
        public static string DelimiterWord(string separator)
        {
            switch (separator)
            {
                case ";":
                    return "semicolon";
                case "\t":
                    return "tab";
                default:
                    return "comma";
            }
        }
    }
}
