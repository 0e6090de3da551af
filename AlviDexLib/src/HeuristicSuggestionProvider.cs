using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace AlviDexLib
{
    /// <summary>
    /// Works a suggestion out of the request's sample on this machine: whether the first line is
    /// a header, which columns are PART DESC, QUANTITY and LENGTH, and the apparent units.
    /// </summary>
    public class HeuristicSuggestionProvider : IMappingSuggestionProvider
    {
        public string Name { get { return "local heuristic"; } }

        public Task<MappingSuggestion> SuggestAsync(MappingSuggestionRequest request, CancellationToken cancellationToken)
        {
            return Task.FromResult(Suggest(request));
        }

        private static MappingSuggestion Suggest(MappingSuggestionRequest request)
        {
            MappingSuggestion suggestion = new MappingSuggestion();
            // Blank lines are dropped before splitting, as the wizard reads the file, so the column
            // numbers and rows to skip match its own. Lines are not trimmed: a leading tab is an
            // empty first column.
            string separator = request.Delimiter == "semicolon" ? ";" : request.Delimiter == "tab" ? "\t" : ",";
            List<List<string>> rows = request.Sample.Split('\n')
                .Where(l => l.Trim() != "")
                .Select(l => ParseLine.ParseALine(separator, l).Select(c => c.Trim()).ToList())
                .ToList();
            if (rows.Count == 0)
            {
                return suggestion;
            }

            bool haveHeader = IsHeader(rows);
            suggestion.RowsToSkip = haveHeader ? 1 : 0;
            List<List<string>> body = rows.Skip(suggestion.RowsToSkip).ToList();
            int columnCount = rows.Max(r => r.Count);

            for (int col = 0; col < columnCount; col++)
            {
                List<string> values = Values(body, col);
                string headerText = haveHeader && col < rows[0].Count ? rows[0][col] : "";
                string attribute = haveHeader ? AttributeFromHeader(headerText) : AttributeFromValues(values);
                // Each attribute goes to the first column that reads as it, and only when the
                // wizard offers it.
                if (attribute == "" ||
                    suggestion.Columns.Any(c => c.Attribute == attribute) ||
                    (request.Vocabulary != null && !request.Vocabulary.Contains(attribute)))
                {
                    continue;
                }
                suggestion.Columns.Add(new MappingSuggestionColumn()
                {
                    Column = col + 1,
                    Attribute = attribute,
                    Name = headerText != "" ? headerText : attribute
                });
                if (attribute == "LENGTH" && LooksMetric(values))
                {
                    suggestion.ApparentUnits = "millimeters";
                }
            }
            return suggestion;
        }

        /// <summary>
        /// The first row is a header when it has no number in any column whose lines below are
        /// all numbers, and there is at least one such column.
        /// </summary>
        private static bool IsHeader(List<List<string>> rows)
        {
            List<List<string>> below = rows.Skip(1).ToList();
            bool belowHasNumbers = false;
            for (int col = 0; col < rows[0].Count; col++)
            {
                List<string> values = Values(below, col);
                if (values.Count > 0 && values.All(IsNumber))
                {
                    if (IsNumber(rows[0][col]))
                    {
                        return false;
                    }
                    belowHasNumbers = true;
                }
            }
            return belowHasNumbers;
        }

        private static string AttributeFromHeader(string headerText)
        {
            // Quantity and length come first, so "Part Qty" is a quantity, not a description.
            string text = headerText.ToLower();
            if (text.Contains("qty") || text.Contains("quant") || text.Contains("pcs") || text.Contains("count"))
            {
                return "QUANTITY";
            }
            if (text.Contains("length") || text == "len")
            {
                return "LENGTH";
            }
            if (text.Contains("desc") || text.Contains("name") || text.Contains("part"))
            {
                return "PART DESC";
            }
            return "";
        }

        /// <summary>
        /// Text is PART DESC, small whole numbers QUANTITY, decimals or larger numbers LENGTH.
        /// </summary>
        private static string AttributeFromValues(List<string> values)
        {
            if (values.Count == 0)
            {
                return "";
            }
            if (!values.All(IsNumber))
            {
                return "PART DESC";
            }
            List<double> numbers = values.Select(ToNumber).ToList();
            return numbers.All(n => n % 1 == 0 && n < 100) ? "QUANTITY" : "LENGTH";
        }

        /// <summary>
        /// Metric when the middle of the LENGTH values is in the hundreds or more.
        /// </summary>
        private static bool LooksMetric(List<string> values)
        {
            List<double> numbers = values.Where(IsNumber).Select(ToNumber).OrderBy(n => n).ToList();
            return numbers.Count > 0 && numbers[numbers.Count / 2] >= 100;
        }

        /// <summary>
        /// The non-empty cells of one column.
        /// </summary>
        private static List<string> Values(List<List<string>> rows, int col)
        {
            return rows.Where(r => col < r.Count && r[col] != "").Select(r => r[col]).ToList();
        }

        private static bool IsNumber(string text)
        {
            double number;
            return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number);
        }

        private static double ToNumber(string text)
        {
            return double.Parse(text, NumberStyles.Float, CultureInfo.InvariantCulture);
        }
    }
}
