/*
 * Checks HeuristicSuggestionProvider, the local mapping suggester, on small samples. Suggest wraps
 * lines into a MappingSuggestionRequest through CutlistSampleBuilder and DelimiterWord and waits
 * on the result. Describe prints each suggested column as its number, attribute and name, so a
 * whole suggestion compares as one string.
 */
using AlviDexLib;

namespace AlviDex.Tests
{
    public class SuggestionTests
    {
        private static readonly List<string> Vocabulary = new List<string> { "DO NOT MAP", "PART DESC", "QUANTITY", "LENGTH", "UF-TEXT", "UF-NUMBER" };

        private static MappingSuggestion Suggest(string separator, List<string> lines, List<string> vocabulary)
        {
            var request = new MappingSuggestionRequest
            {
                Delimiter = MappingSuggestionRequest.DelimiterWord(separator),
                Sample = CutlistSampleBuilder.Build(lines),
                Vocabulary = vocabulary
            };
            return new HeuristicSuggestionProvider().SuggestAsync(request, CancellationToken.None).Result;
        }

        private static string Describe(MappingSuggestion suggestion) =>
            string.Join("; ", suggestion.Columns.Select(c => $"{c.Column} {c.Attribute} [{c.Name}]"));

        [Fact]
        public void HeadedCommaSampleSkipsTheHeaderAndMapsByHeaderText()
        {
            // The sample begins with a blank line and has another in the middle, yet the expected
            // skip count is 1, for the header row alone.
            var lines = new List<string> { "", "Part Name,Colour,Qty,Cut Length", "Side,oak,2,30.5", "", "Shelf,oak,3,21.25" };

            MappingSuggestion suggestion = Suggest(",", lines, Vocabulary);

            Assert.Equal(1, suggestion.RowsToSkip);
            // Names come from the header text. Colour is not mapped even though UF-TEXT is in the
            // vocabulary.
            Assert.Equal("1 PART DESC [Part Name]; 3 QUANTITY [Qty]; 4 LENGTH [Cut Length]", Describe(suggestion));
            // Lengths of 30.5 and 21.25 are taken as inches.
            Assert.Equal("inches", suggestion.ApparentUnits);
            Assert.Equal("", suggestion.Model);
            Assert.Equal("local heuristic", new HeuristicSuggestionProvider().Name);
        }

        [Theory]
        [InlineData("\t")]
        [InlineData(";")]
        public void HeaderlessSampleMapsByValuesAndSeesMetricLengths(string separator)
        {
            // With no header, each suggested name falls back to its attribute, and lengths of
            // 812.5, 540 and 1200 are read as millimetres. A null vocabulary is accepted.
            var lines = new List<string> { "Side;oak;2;812.5", "Shelf;oak;3;540", "Top;pine;1;1200" }
                .Select(l => l.Replace(";", separator)).ToList();

            MappingSuggestion suggestion = Suggest(separator, lines, null);

            Assert.Equal(0, suggestion.RowsToSkip);
            Assert.Equal("1 PART DESC [PART DESC]; 3 QUANTITY [QUANTITY]; 4 LENGTH [LENGTH]", Describe(suggestion));
            Assert.Equal("millimeters", suggestion.ApparentUnits);
        }

        [Fact]
        public void TabRowsWithAnEmptyFirstColumnKeepTheirColumns()
        {
            // The empty leading field on the later rows is kept, so quantity and length stay at
            // columns 3 and 4.
            var lines = new List<string> { "Kitchen\tSide\t2\t812.5", "\tShelf\t3\t540", "\tTop\t1\t1200" };

            Assert.Equal("1 PART DESC [PART DESC]; 3 QUANTITY [QUANTITY]; 4 LENGTH [LENGTH]", Describe(Suggest("\t", lines, null)));
        }

        [Fact]
        public void AttributesOutsideTheVocabularyAreNotSuggested()
        {
            var lines = new List<string> { "Description,Qty,Length", "Side,2,30.5" };

            // With only DO NOT MAP and LENGTH offered, Description and Qty go unmapped.
            MappingSuggestion suggestion = Suggest(",", lines, new List<string> { "DO NOT MAP", "LENGTH" });

            Assert.Equal("3 LENGTH [Length]", Describe(suggestion));
        }

        [Fact]
        public void SampleHoldsABoundedNumberOfFirstLines()
        {
            var lines = Enumerable.Range(1, 100).Select(i => "line " + i).ToList();

            string[] sample = CutlistSampleBuilder.Build(lines).Split('\n');

            // A hundred lines are cut to MaxLines, and the first line keeps its place at the
            // start.
            Assert.Equal(CutlistSampleBuilder.MaxLines, sample.Length);
            Assert.Equal("line 1", sample[0]);
        }

        [Fact]
        public void DelimiterWordNamesEachSeparator()
        {
            Assert.Equal(new[] { "comma", "semicolon", "tab" },
                         new[] { ",", ";", "\t" }.Select(MappingSuggestionRequest.DelimiterWord));
        }
    }
}
