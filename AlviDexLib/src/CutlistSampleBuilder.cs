using System.Collections.Generic;
using System.Linq;

namespace AlviDexLib
{
    /// <summary>
    /// Builds the sample of a parts file that is sent with a suggestion request.
    /// </summary>
    public class CutlistSampleBuilder
    {
        /// <summary>
        /// The most lines a sample holds.
        /// </summary>
        public const int MaxLines = 40;

        /// <summary>
        /// The file's first lines, at most MaxLines of them, joined with "\n".
        /// </summary>
        public static string Build(List<string> rawLines)
        {
            return string.Join("\n", rawLines.Take(MaxLines));
        }
    }
}
