using System.Collections.Generic;
using System.IO;
using System.Windows;

namespace AlviDex
{
    /// <summary>
    /// Prompt for choosing which example CSV to load. Skipping loads no file.
    /// </summary>
    public partial class WindowExampleCsvPrompt : Window
    {
        /// <summary>Set when the operator picked a CSV to load (null = skipped / nothing to load).</summary>
        public string SelectedFile { get; private set; }

        public WindowExampleCsvPrompt(IReadOnlyList<string> candidateFiles)
        {
            InitializeComponent();
            foreach (string path in candidateFiles)
                ListFiles.Items.Add(new FileItem { FullPath = path });   // paths hidden from display, full path used for loading
            // Preselects the first candidate so Load works straight away; with an empty list
            // nothing is selected and Load returns null.
            ListFiles.SelectedIndex = 0;
        }

        private sealed class FileItem { public string FullPath; public override string ToString() { return Path.GetFileName(FullPath); } }

        private void BtnLoad_Click(object sender, RoutedEventArgs e)
        {
            // No selection leaves SelectedFile null, the same result as Skip.
            SelectedFile = (ListFiles.SelectedItem as FileItem)?.FullPath;
            Close();
        }

        private void ListFiles_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Guard so a double-click on empty space does not load.
            if (ListFiles.SelectedItem != null) BtnLoad_Click(sender, e);
        }

        private void BtnSkip_Click(object sender, RoutedEventArgs e)
        {
            // Skip is also the Cancel button, so Escape ends here with no file chosen.
            SelectedFile = null;
            Close();
        }
    }
}
