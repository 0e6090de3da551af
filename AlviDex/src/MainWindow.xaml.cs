/*
 * The window keeps the path of the current parts file, set either from the Examples prompt shown
 * on load or from the open dialog, and both the wizard and attributes buttons refuse to run until
 * a path is set. The Mapping Wizard button reads three JSON parameter files and hands them, with
 * the suggestion service, to the wizard dialog. The Part Attributes button opens RG3Mapping.db
 * beside the parts file and loads the stored map, the row-skip count and the criteria table. It
 * adds a row for each file part the table lacks, shows the table for editing and writes it back
 * through the data adapter.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Windows;
using Microsoft.Win32;
using Newtonsoft.Json;
using AlviDexLib;
using SQLiteLib;

namespace AlviDex
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml: the current parts file and the way to the Mapping
    /// Wizard and the part attributes.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// One instance serves the whole window, so the same service object is passed to every
        /// wizard opened from it.
        /// </summary>
        private readonly DashboardSuggestionService suggestionService = new DashboardSuggestionService();
        /// <summary>
        /// Null until a file is chosen; both buttons test for null before using it.
        /// </summary>
        private string partsFilePath;

        public MainWindow()
        {
            InitializeComponent();
            this.Title = "AlviDex " + GV.GetVersionNumber();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The relative path resolves against the process's current directory; a missing folder
            // or one with no .csv files gives an empty list, and then no prompt is shown.
            string[] examples = Directory.Exists("./Examples")
                ? Directory.GetFiles(Path.GetFullPath("./Examples"), "*.csv") : new string[0];
            if (examples.Length == 0)
                return;

            var prompt = new WindowExampleCsvPrompt(examples) { Owner = this };
            prompt.ShowDialog();
            // A null SelectedFile leaves the parts file unset, so the user must still open one.
            if (prompt.SelectedFile != null)
                this.SetPartsFile(prompt.SelectedFile);
        }

        private void SetPartsFile(string path)
        {
            this.partsFilePath = path;
            this.LblPartsFile.Content = "Parts file: " + path;
        }

        private void BtnOpenPartsFile_Click(object sender, RoutedEventArgs e)
        {
            var dialog = new OpenFileDialog { Filter = "Parts files (*.csv;*.txt)|*.csv;*.txt|All files (*.*)|*.*" };
            // ShowDialog returns a nullable bool, so cancelling (false) and null both leave the
            // current file as it is.
            if (dialog.ShowDialog(this) == true)
                this.SetPartsFile(dialog.FileName);
        }

        private void BtnMappingWizard_Click(object sender, RoutedEventArgs e)
        {
            if (this.partsFilePath == null)
            {
                MessageBox.Show("Open a parts file first.", "Mapping Wizard");
                return;
            }

            // The try covers reading the parameter files as well as the wizard, so a missing file
            // or bad JSON is shown as a message instead of ending the program.
            try
            {
                // The parameter files are read anew each time, so each wizard starts from them.
                new WindowMappingWizard(this.partsFilePath,
                    ReadParameters<RG3ColumnAttributes>("rg3ColumnAttributes.json"),
                    ReadParameters<PartsMapColumnOptions>("partsMapColumnOptions.json"),
                    ReadParameters<PartsCriteriaSQLDef>("partsCriteriaSQLDef.json"),
                    this.suggestionService) { Owner = this }.ShowDialog();
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, "Mapping Wizard");
            }
        }

        private static T ReadParameters<T>(string fileName)
        {
            // The path is relative to the current directory, just as the Examples folder is.
            return JsonConvert.DeserializeObject<T>(File.ReadAllText("./Parameters/" + fileName));
        }

        private void BtnPartAttributes_Click(object sender, RoutedEventArgs e)
        {
            if (this.partsFilePath == null)
            {
                MessageBox.Show("Open a parts file first.", "Part Attributes");
                return;
            }

            // Joined as SQLiteMapping joins the folder and the database name.
            string dbFullName = Path.GetDirectoryName(this.partsFilePath) + @"\" + MappingCreator.DBName;
            if (!File.Exists(dbFullName))
            {
                MessageBox.Show("There is no " + MappingCreator.DBName + " beside this parts file: run the Mapping wizard first.", "Part Attributes");
                return;
            }

            // Each instance is read by its name from the JSON table that MappingCreator.Create
            // writes into the database.
            var converter = new Converter
            {
                MappingDBFullName = dbFullName,
                CurrPartsFileMap = JsonConvert.DeserializeObject<PartsFileMap>(SQLiteMapping.GetInstanceStoredAsJson(dbFullName, "PartsFileMap")),
                otherMappingParms = JsonConvert.DeserializeObject<OtherMappingParms>(SQLiteMapping.GetInstanceStoredAsJson(dbFullName, "OtherMappingParms"))
            };
            PartsFileMap map = converter.CurrPartsFileMap;
            // Create builds the criteria table only when HavePartsCriteria is true, so without it
            // there is no table to load.
            if (!map.HavePartsCriteria)
            {
                MessageBox.Show("This mapping has no PART DESC column, so its parts have no attributes.", "Part Attributes");
                return;
            }

            var criteria = JsonConvert.DeserializeObject<PartsCriteriaSQLDef>(SQLiteMapping.GetInstanceStoredAsJson(dbFullName, "PartsCriteriaSQLDef"));
            // AddWithKey reads the PART DESC primary key, so Rows.Find works and the command
            // builder can write updates.
            converter.PartsCriteriaDataAdapter = new SQLiteDataAdapter("SELECT * FROM [" + criteria.TableName + "]", "Data Source=" + dbFullName)
            {
                MissingSchemaAction = MissingSchemaAction.AddWithKey
            };
            // The builder attaches itself to the adapter when it is constructed, so the object
            // need not be kept; the adapter's Update uses the commands it generates.
            new SQLiteCommandBuilder(converter.PartsCriteriaDataAdapter);
            converter.PartsCriteriaDT = new DataTable();
            converter.PartsCriteriaDataAdapter.Fill(converter.PartsCriteriaDT);

            // Blank lines are dropped before the rows are skipped, as the wizard counted them.
            int added = 0;
            // For example, with a blank first line, then a header and PartsFileRowsToSkip = 1, the
            // blank line is dropped first and the header is the row that is skipped.
            foreach (string line in File.ReadAllLines(this.partsFilePath).Where(l => l.Trim() != "")
                                        .Skip(converter.otherMappingParms.PartsFileRowsToSkip))
            {
                // PartDescCol is 1-based. With PartDescCol = 3, index 2 is read, and a line with
                // only two fields gives null and is passed over.
                string partDesc = ParseLine.ParseALine(map.Separator, line).ElementAtOrDefault(map.PartDescCol - 1)?.Trim();
                // Find looks up the primary key, so a part already in the table is not added
                // again. That includes a part repeated later in the same file, because its first
                // row has already been added by then.
                if (string.IsNullOrEmpty(partDesc) || converter.PartsCriteriaDT.Rows.Find(partDesc) != null)
                    continue;

                DataRow row = converter.PartsCriteriaDT.NewRow();
                row[map.PartDescName] = partDesc;
                row["New Part"] = 1;
                converter.PartsCriteriaDT.Rows.Add(row);
                added++;
            }

            // The dialog receives the table through this static field; the Update below reads the
            // field again, not the local table.
            GV.PassAroundDataTable = converter.PartsCriteriaDT;
            // Static, so it must be set before the window is built.
            NewPartAttributesWindow.PartsCriteriaColumnName = map.PartDescName;
            // Only the new parts are shown when some were added, every part otherwise.
            new NewPartAttributesWindow(added == 0) { Owner = this }.ShowDialog();
            // Runs however the dialog was closed, inserting the added rows and writing any edits.
            converter.PartsCriteriaDataAdapter.Update(GV.PassAroundDataTable);
        }
    }
}
