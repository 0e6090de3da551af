/*
 * Reads a delimited parts file, works out its separator (asking the user when the content doesn't
 * settle it) and walks the user through a modal sequence of pages: a start page for header rows to
 * skip and the suggestion source, one page per file column to pick an attribute and cutlist name,
 * and a summary that validates the result. Every page is rebuilt from scratch by ShowStep. Its
 * controls read from and write straight back to the shared fields choices and rowsToSkip, so
 * moving back and forth never loses an answer. Finish turns those answers into a PartsFileMap and
 * hands it to MappingCreator.Create in the parts file's folder, closing with DialogResult true
 * only when that succeeds.
 */
using Microsoft.Win32;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using AlviDexLib;

namespace AlviDex
{
    /// <summary>
    /// Guided, step-by-step mapping creator: one focused question at a time,
    /// suggestions pre-filled to approve or change, and a plain summary at
    /// the end.
    /// </summary>
    public partial class WindowMappingWizard : Window
    {
        /// <summary>
        /// Source file; its folder receives the mapping database and its extension is recorded in
        /// the map.
        /// </summary>
        private readonly string partsFilePath;
        /// <summary>
        /// Passed through unchanged to MappingCreator.Create when the mapping is built.
        /// </summary>
        private readonly RG3ColumnAttributes columnAttributes;
        /// <summary>
        /// Supplies the attribute vocabulary offered on each column page, and is also passed to
        /// MappingCreator.Create.
        /// </summary>
        private readonly PartsMapColumnOptions columnOptions;
        private readonly PartsCriteriaSQLDef criteriaTemplate;
        /// <summary>
        /// May be null; then the Dashboard AI choice and the Configure button are not offered.
        /// </summary>
        private readonly DashboardSuggestionService suggestionService;
        /// <summary>
        /// Kept in a field so the last suggestion message reappears when the start page is rebuilt.
        /// </summary>
        private string suggestionStatus = "";

        /// <summary>
        /// Every line of the file, blank ones included; used only to build the suggestion sample.
        /// </summary>
        private readonly List<string> rawLines;
        private readonly string separator;
        /// <summary>
        /// Split non-blank lines with header rows still included; row 0 supplies the header text
        /// shown on column pages.
        /// </summary>
        private readonly List<List<string>> parsedRows;
        /// <summary>
        /// Width of the widest row, so shorter rows simply lack the trailing columns.
        /// </summary>
        private readonly int columnCount;
        /// <summary>
        /// One entry per file column, indexed by column number minus one, edited in place by the
        /// column-page handlers.
        /// </summary>
        private readonly ColumnChoice[] choices;
        private readonly List<string> attributeOptions;

        /// <summary>
        /// Set from the start-page combo (0–10) or taken from a suggestion.
        /// </summary>
        private int rowsToSkip;
        /// <summary>
        /// 0 is the start page, 1..columnCount the column pages, columnCount+1 the summary.
        /// </summary>
        private int step;
        /// <summary>
        /// Must match one of the names in the provider switch; anything else means no suggestions.
        /// </summary>
        private string suggestionSource;


        /// <summary>
        /// Defaults to unmapped with an empty name; Name holds the trimmed text from the name box.
        /// </summary>
        private class ColumnChoice
        {
            public string Attribute = "DO NOT MAP";
            public string Name = "";
        }


        /// <summary>
        /// The order matters: the file is read, the separator is fixed (possibly through a dialog,
        /// which can throw out of this constructor), rows are parsed with it, and only then is
        /// choices sized to the column count.
        /// </summary>
        public WindowMappingWizard(string partsFilePath,
                                   RG3ColumnAttributes columnAttributes,
                                   PartsMapColumnOptions columnOptions,
                                   PartsCriteriaSQLDef criteriaTemplate,
                                   DashboardSuggestionService suggestionService = null)
        {
            this.InitializeComponent();

            this.partsFilePath = partsFilePath;
            this.columnAttributes = columnAttributes;
            this.columnOptions = columnOptions;
            this.criteriaTemplate = criteriaTemplate;
            this.suggestionService = suggestionService;
            // Dashboard AI is preselected only when the service is both enabled and has a
            // credential; otherwise the local heuristic is.
            this.suggestionSource = suggestionService?.Enabled == true
                                        && suggestionService.HaveCredential
                                        ? "Dashboard AI" : "Local heuristic";

            // Throws straight out of the constructor if the file can't be read.
            this.rawLines = File.ReadAllLines(partsFilePath).ToList();

            // Blank and whitespace-only lines are dropped before sniffing and parsing, so
            // parsedRows indices don't line up with rawLines. The suggestion sample is built from
            // rawLines instead. Lines are not trimmed: a leading tab is an empty first column.
            var contentLines = this.rawLines.Where(l => l.Trim() != "").ToList();
            // Must run before parsing, because Split dispatches on this field.
            this.separator = SniffSeparator(contentLines);
            this.parsedRows = contentLines.Select(l => this.Split(l)).ToList();
            // Example: rows of 3, 5 and 4 fields give 5 columns; an empty file gives 0, so the
            // wizard goes straight from the start page to the summary.
            this.columnCount = this.parsedRows.Count == 0 ? 0 : this.parsedRows.Max(r => r.Count);

            // Select builds a fresh ColumnChoice for each column, so no two columns share an
            // object.
            this.choices = Enumerable.Range(0, this.columnCount).Select(_ => new ColumnChoice()).ToArray();
            this.attributeOptions = columnOptions.partsMapColumnOptions.Select(o => o.ColumnAttribute).ToList();

            this.LblFile.Content = Path.GetFileName(partsFilePath);
            this.LblDelimiter.Content = "Delimiter: " + (this.separator == "\t" ? "tab" : this.separator);

            this.ShowStep(0);
        }


        /// <summary>
        /// Any separator other than semicolon or tab is parsed as comma-separated.
        /// </summary>
        private List<string> Split(string line)
        {
            switch (this.separator)
            {
                case ";":
                    return ParseLine.ParseLineBySemiColon(line);
                case "\t":
                    return ParseLine.ParseLineByTab(line);
                default:
                    return ParseLine.ParseLineByComma(line);
            }
        }


        /// <summary>
        /// Scores each candidate separator by how many of the first 40 non-blank lines it splits
        /// into two or more fields. Example: 40 comma lines scoring 40/0/0 pick ","; a 40/40 tie
        /// between comma and tab, or all zeros, falls through to asking the user.
        /// </summary>
        private static string SniffSeparator(List<string> contentLines)
        {
            var sample = contentLines.Take(40).ToList();

            int Score(Func<string, List<string>> split) =>
                sample.Count(l => split(l).Count >= 2);

            var scores = new[]
            {
                (",", Score(ParseLine.ParseLineByComma)),
                (";", Score(ParseLine.ParseLineBySemiColon)),
                ("\t", Score(ParseLine.ParseLineByTab))
            }.OrderByDescending(s => s.Item2).ToList();

            // The winner must score above zero and strictly beat the runner-up.
            if (scores[0].Item2 > 0 && scores[0].Item2 > scores[1].Item2)
                return scores[0].Item1;

            // Modal; an empty choice aborts with an exception.
            var dialog = new WindowDelimiterSelect();
            dialog.ShowDialog();

            if (string.IsNullOrEmpty(dialog.SelectedDelimiter))
                throw new InvalidOperationException("No delimiter was selected!");

            return dialog.SelectedDelimiter;
        }


        /// <summary>
        /// Clamps the requested step into 0..columnCount+1 and rebuilds that page from current
        /// state. Example: with 3 columns the label runs "Step 1 of 5" to "Step 5 of 5", and Next
        /// is hidden on step 4, the summary, where Finish takes over.
        /// </summary>
        private void ShowStep(int newStep)
        {
            this.step = Math.Max(0, Math.Min(newStep, this.columnCount + 1));

            this.LblStep.Content = $"Step {this.step + 1} of {this.columnCount + 2}";
            this.BtnPrev.IsEnabled = this.step > 0;
            this.BtnNext.Visibility = this.step <= this.columnCount
                ? Visibility.Visible : Visibility.Collapsed;

            if (this.step == 0)
                this.StepContent.Content = this.BuildStartStep();
            else if (this.step <= this.columnCount)
                this.StepContent.Content = this.BuildColumnStep(this.step);
            else
                this.StepContent.Content = this.BuildSummaryStep();
        }


        /// <summary>
        /// Prev is disabled on step 0 and Next hidden on the summary; the clamp in ShowStep keeps
        /// the step in range regardless.
        /// </summary>
        private void BtnPrev_Click(object sender, RoutedEventArgs e) => this.ShowStep(this.step - 1);
        private void BtnNext_Click(object sender, RoutedEventArgs e) => this.ShowStep(this.step + 1);

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Reports that no mapping was created.
            this.DialogResult = false;
            this.Close();
        }


        /// <summary>
        /// Builds the start page; its handlers write rowsToSkip and suggestionSource directly, and
        /// the suggestion button can overwrite every column choice.
        /// </summary>
        private UIElement BuildStartStep()
        {
            var panel = new StackPanel();

            panel.Children.Add(new TextBlock
            {
                Text = $"This file has {this.columnCount} column(s). The wizard walks each one: "
                     + "pick what it is (or DO NOT MAP) and what to call it in the cutlist. "
                     + "Suggestions pre-fill the choices; you review every column either way.",
                TextWrapping = TextWrapping.Wrap,
                Margin = new Thickness(0, 0, 0, 12)
            });

            var skipRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 12) };
            skipRow.Children.Add(new Label { Content = "Header/preamble rows to skip (not parts):" });

            var skipCombo = new ComboBox { MinWidth = 60, VerticalAlignment = VerticalAlignment.Center };
            for (int i = 0; i <= 10; i++)
                skipCombo.Items.Add(i);
            // The combo shows the current value so returning to this page keeps the earlier
            // answer.
            skipCombo.SelectedItem = this.rowsToSkip;
            skipCombo.SelectionChanged += (s, e) =>
            {
                // Only int selections are stored, so a cleared selection leaves rowsToSkip as it
                // was.
                if (skipCombo.SelectedItem is int value)
                    this.rowsToSkip = value;
            };

            skipRow.Children.Add(skipCombo);
            panel.Children.Add(skipRow);

            var suggestRow = new StackPanel { Orientation = Orientation.Horizontal };
            suggestRow.Children.Add(new Label { Content = "Suggestions:" });

            // The AI option is listed (greyed if not configured would be
            // cleaner, but a choice that silently produces nothing is worse
            // than one that answers with setup instructions).
            var sources = new List<string>();
            // Offered whenever the service is enabled, even without a credential.
            if (suggestionService?.Enabled == true) sources.Add("Dashboard AI");
            sources.Add("Local heuristic");
            sources.Add("None");
            // If the stored source isn't on offer, the combo displays Local heuristic instead.
            var sourceCombo = new ComboBox
            {
                ItemsSource = sources,
                SelectedItem = sources.Contains(suggestionSource) ? suggestionSource : "Local heuristic",
                MinWidth = 140,
                VerticalAlignment = VerticalAlignment.Center,
                Margin = new Thickness(0, 0, 8, 0)
            };
            sourceCombo.SelectionChanged += (s, e) => suggestionSource = sourceCombo.SelectedItem as string;
            suggestRow.Children.Add(sourceCombo);

            var suggestBtn = new Button
            {
                Content = "GET SUGGESTIONS",
                Padding = new Thickness(10, 4, 10, 4)
            };
            var status = new TextBlock
            {
                Text = suggestionStatus,
                Margin = new Thickness(10, 6, 0, 0),
                TextWrapping = TextWrapping.Wrap
            };

            // Async so the window stays responsive; the button is disabled for the duration so
            // overlapping requests can't start.
            suggestBtn.Click += async (s, e) =>
            {
                // "None", or any unrecognised name, yields no provider.
                IMappingSuggestionProvider provider = suggestionSource switch
                {
                    "Dashboard AI" => new CloudSuggestionProvider(this.suggestionService),
                    "Local heuristic" => new HeuristicSuggestionProvider(),
                    _ => null
                };

                if (provider == null)
                {
                    status.Text = "Suggestions are set to None.";
                    return;
                }

                suggestBtn.IsEnabled = false;
                status.Text = provider is CloudSuggestionProvider
                    ? "Asking the dashboard (this can take up to half a minute)..."
                    : "Getting suggestions...";

                try
                {
                    // The sample comes from rawLines, so blank lines are part of what the provider
                    // sees.
                    var request = new MappingSuggestionRequest
                    {
                        Delimiter = MappingSuggestionRequest.DelimiterWord(this.separator),
                        Sample = CutlistSampleBuilder.Build(this.rawLines),
                        Vocabulary = this.attributeOptions
                    };

                    // The request is never cancelled by the wizard.
                    var suggestion = await provider.SuggestAsync(
                        request, System.Threading.CancellationToken.None);

                    // Replaces rowsToSkip and every column choice with the suggestion's.
                    this.ApplySuggestion(suggestion);

                    // Stored in the field so the message survives a rebuild of this page; a
                    // "millimeters" reading adds the metric warning.
                    this.suggestionStatus =
                        $"Applied {suggestion.Columns.Count} column suggestion(s) from {provider.Name}"
                        + (string.IsNullOrEmpty(suggestion.Model) ? "." : $" ({suggestion.Model}).")
                        + (suggestion.ApparentUnits == "millimeters"
                            ? " NOTE: this list looks METRIC — confirm the machine's unit mode." : "");

                    status.Text = this.suggestionStatus;
                    // Shows the suggested skip count; the combo's handler writes the same value
                    // back.
                    skipCombo.SelectedItem = this.rowsToSkip;
                }
                catch (SuggestionUnavailableException ex)
                {
                    status.Text = ex.Message;
                }
                catch (Exception ex)
                {
                    status.Text = "Suggestions unavailable: " + ex.Message;
                }
                finally
                {
                    // Re-enabled whether the request succeeded or failed.
                    suggestBtn.IsEnabled = true;
                }
            };

            suggestRow.Children.Add(suggestBtn);

            // Suggestion setup has to be reachable from here, not only once.
            if (this.suggestionService != null)
            {
                var configureBtn = new Button
                {
                    Content = "Configure…",
                    Padding = new Thickness(8, 4, 8, 4),
                    Margin = new Thickness(8, 0, 0, 0)
                };

                configureBtn.Click += (s, e) =>
                {
                    new WindowSuggestionSettings(this.suggestionService)
                    { Owner = this }.ShowDialog();

                    // Refresh the listing: credentials may have changed which
                    // options are offered.
                    this.ShowStep(0);
                };

                suggestRow.Children.Add(configureBtn);
            }

            panel.Children.Add(suggestRow);
            panel.Children.Add(status);

            return panel;
        }


        /// <summary>
        /// Pre-fills the per-column choices from a suggestion. Anything the
        /// suggestion doesn't mention, or maps to an attribute the wizard
        /// doesn't offer, stays DO NOT MAP. Columns outside this
        /// file are ignored; the user sees and can change every one of them
        /// on the following steps.
        /// </summary>
        private void ApplySuggestion(MappingSuggestion suggestion)
        {
            // Taken unchanged from the suggestion.
            this.rowsToSkip = suggestion.RowsToSkip;

            // Resetting first ensures no choice from an earlier suggestion or manual edit survives
            // for columns the suggestion omits.
            foreach (var choice in this.choices)
            {
                choice.Attribute = "DO NOT MAP";
                choice.Name = "";
            }

            // Columns are 1-based. Example: with 4 columns, an entry for column 5, or for column 2
            // with an attribute not in the vocabulary, is dropped; two entries for one column
            // leave the later one.
            foreach (var column in suggestion.Columns.Where(c => c.Column >= 1 && c.Column <= this.columnCount
                                                                 && this.attributeOptions.Contains(c.Attribute)))
            {
                this.choices[column.Column - 1].Attribute = column.Attribute;
                this.choices[column.Column - 1].Name = column.Name;
            }
        }


        /// <summary>
        /// Builds the page for one 1-based column; edits go straight into that column's
        /// ColumnChoice.
        /// </summary>
        private UIElement BuildColumnStep(int columnNumber)
        {
            var choice = this.choices[columnNumber - 1];
            // Header text is read from the first parsed row only when at least one row is skipped,
            // and only if that row reaches this column.
            string headerText = (this.rowsToSkip > 0 && this.parsedRows.Count > 0
                                 && this.parsedRows[0].Count >= columnNumber)
                ? this.parsedRows[0][columnNumber - 1].Trim() : "";

            var panel = new StackPanel();

            panel.Children.Add(new TextBlock
            {
                Text = $"File column {columnNumber}"
                     + (headerText != "" ? $" — header: \"{headerText}\"" : " (no header)"),
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 6)
            });

            var samples = new ListBox { MaxHeight = 220, Margin = new Thickness(0, 0, 0, 10) };
            // Previews up to 10 rows after the skipped ones; rows too short for this column get a
            // placeholder.
            foreach (var row in this.parsedRows.Skip(this.rowsToSkip).Take(10))
                samples.Items.Add(row.Count >= columnNumber ? row[columnNumber - 1] : "(row has no such column)");
            panel.Children.Add(samples);

            var attrRow = new StackPanel { Orientation = Orientation.Horizontal, Margin = new Thickness(0, 0, 0, 8) };
            attrRow.Children.Add(new Label { Content = "This column is:", Width = 170 });
            var attrCombo = new ComboBox
            {
                ItemsSource = this.attributeOptions,
                SelectedItem = this.attributeOptions.Contains(choice.Attribute) ? choice.Attribute : "DO NOT MAP",
                MinWidth = 200,
                VerticalAlignment = VerticalAlignment.Center
            };
            attrRow.Children.Add(attrCombo);
            panel.Children.Add(attrRow);

            var nameRow = new StackPanel { Orientation = Orientation.Horizontal };
            nameRow.Children.Add(new Label { Content = "Cutlist column name:", Width = 170 });
            // Disabled for unmapped columns, whose name is ignored when the map is built.
            var nameBox = new TextBox
            {
                Text = choice.Name,
                MinWidth = 240,
                VerticalContentAlignment = VerticalAlignment.Center,
                IsEnabled = choice.Attribute != "DO NOT MAP"
            };
            nameRow.Children.Add(nameBox);
            panel.Children.Add(nameRow);

            // UF-NUMBER silently converts anything non-numeric to 0 in the
            // database. Warn here, while the choice is still cheap to
            // change, but let it stand: a fixed-width numeric column really
            // can be perfectly safe.
            var ufNumberCaution = new TextBlock
            {
                Text = "Caution: a UF-NUMBER column silently converts any non-numeric value to 0. "
                     + "If whoever writes future cutlists might put text here, prefer UF-TEXT — "
                     + "UF-NUMBER only adds numeric sorting and comparisons.",
                TextWrapping = TextWrapping.Wrap,
                Foreground = System.Windows.Media.Brushes.DarkOrange,
                Margin = new Thickness(0, 8, 0, 0),
                Visibility = choice.Attribute == "UF-NUMBER" ? Visibility.Visible : Visibility.Collapsed
            };
            panel.Children.Add(ufNumberCaution);

            attrCombo.SelectionChanged += (s, e) =>
            {
                // A null selection counts as unmapped.
                string value = attrCombo.SelectedItem as string ?? "DO NOT MAP";
                choice.Attribute = value;
                nameBox.IsEnabled = value != "DO NOT MAP";
                ufNumberCaution.Visibility = value == "UF-NUMBER" ? Visibility.Visible : Visibility.Collapsed;

                if (value == "DO NOT MAP")
                {
                    // Clearing the box fires TextChanged, which empties choice.Name too.
                    nameBox.Text = "";
                }
                else if (nameBox.Text.Trim() == "")
                {
                    // Suggest the header's own text first, then the attribute
                    // name itself.
                    nameBox.Text = headerText != "" ? headerText : value;
                }
            };

            // Stored trimmed.
            nameBox.TextChanged += (s, e) => choice.Name = nameBox.Text.Trim();

            return panel;
        }


        /// <summary>
        /// Validates the current answers each time the page is built, showing the error and
        /// disabling Finish while it fails.
        /// </summary>
        private UIElement BuildSummaryStep()
        {
            var panel = new StackPanel();

            panel.Children.Add(new TextBlock
            {
                Text = "Summary",
                FontWeight = FontWeights.Bold,
                Margin = new Thickness(0, 0, 0, 6)
            });

            panel.Children.Add(new TextBlock
            {
                Text = $"Rows to skip: {this.rowsToSkip}",
                Margin = new Thickness(0, 0, 0, 6)
            });

            var list = new ListBox { MaxHeight = 260, Margin = new Thickness(0, 0, 0, 10) };
            for (int i = 1; i <= this.columnCount; i++)
            {
                var choice = this.choices[i - 1];
                list.Items.Add(choice.Attribute == "DO NOT MAP"
                    ? $"col {i}: (not mapped)"
                    : $"col {i}: {choice.Attribute}  →  [{choice.Name}]");
            }
            panel.Children.Add(list);

            var problem = new TextBlock
            {
                Foreground = System.Windows.Media.Brushes.DarkRed,
                TextWrapping = TextWrapping.Wrap
            };
            var createBtn = new Button
            {
                Content = "FINISH — CREATE MAPPING",
                Padding = new Thickness(14, 8, 14, 8),
                HorizontalAlignment = HorizontalAlignment.Left
            };

            try
            {
                // Any exception is treated as a validation message.
                MappingCreator.Validate(this.BuildPartsFileMap());
            }
            catch (Exception ex)
            {
                problem.Text = ex.Message;
                createBtn.IsEnabled = false;
            }

            // Finish builds the map again from the same choices rather than reusing this one.
            createBtn.Click += (s, e) => this.Finish();

            panel.Children.Add(createBtn);
            panel.Children.Add(problem);

            return panel;
        }


        /// <summary>
        /// Adds only mapped columns, with their 1-based file column numbers; FindParameters runs
        /// after all columns are added.
        /// </summary>
        private PartsFileMap BuildPartsFileMap()
        {
            var map = new PartsFileMap
            {
                Separator = this.separator,
                PartsFileExtension = Path.GetExtension(this.partsFilePath)
            };

            for (int i = 1; i <= this.columnCount; i++)
            {
                var choice = this.choices[i - 1];

                if (choice.Attribute != "DO NOT MAP")
                    map.AddANewMappedColumn(choice.Attribute, choice.Name.Trim(), i);
            }

            map.FindParameters();
            return map;
        }


        /// <summary>
        /// Writes into the parts file's own folder; declining the overwrite prompt, or any failure,
        /// leaves the wizard open for another try.
        /// </summary>
        private void Finish()
        {
            string folder = Path.GetDirectoryName(this.partsFilePath);

            if (File.Exists(Path.Combine(folder, MappingCreator.DBName)))
            {
                var confirm = MessageBox.Show(
                    "This folder already has an RG3Mapping.db. Creating a new mapping REPLACES it "
                    + "(saved part attributes, labels, and printing settings are lost). Continue?",
                    "Mapping Wizard", MessageBoxButton.YesNo);

                if (confirm != MessageBoxResult.Yes)
                    return;
            }

            try
            {
                // Relative path, resolved against the process's current working directory.
                var additional = JsonConvert.DeserializeObject<AdditionCutListTableColumns>(
                    File.ReadAllText(@"./Parameters/additionalCutListTableColumns.json"));

                MappingCreator.Create(
                    folder, this.BuildPartsFileMap(), this.columnAttributes,
                    this.columnOptions, this.criteriaTemplate, additional, this.rowsToSkip);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Creating the mapping failed: " + ex.Message, "Mapping Wizard");
                return;
            }

            MessageBox.Show("Mapping created. Convert a parts file from this folder to use it.", "Mapping Wizard");

            // True only after Create returned without throwing.
            this.DialogResult = true;
            this.Close();
        }
    }
}
