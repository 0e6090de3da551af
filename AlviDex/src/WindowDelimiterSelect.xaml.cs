/*
 * Offers comma, semicolon and tab as the choices, each item carrying its delimiter in Tag.
 * Selecting an item copies that Tag into SelectedDelimiter, which the caller reads after the
 * window closes.
 */
using System.Windows;
using System.Windows.Controls;

namespace AlviDex
{
    /// <summary>
    /// Interaction logic for WindowDelimiterSelect.xaml
    /// </summary>
    public partial class WindowDelimiterSelect : Window
    {
        /// <summary>
        /// Stays empty until the selection handler stores a Tag.
        /// </summary>
        public string SelectedDelimiter = "";

        public WindowDelimiterSelect()
        {
            InitializeComponent();

            ListBoxDelimiterSelect.Items.Add(new ListBoxItem() { Tag = ",", Content = "Comma (,)", IsSelected = true });
            ListBoxDelimiterSelect.Items.Add(new ListBoxItem() { Tag = ";", Content = "Semicolon (;)" });
            // The Tag is the actual tab character; the label only names it.
            ListBoxDelimiterSelect.Items.Add(new ListBoxItem() { Tag = "\t", Content = "Tab (0x0009)" });
        }


        private void BtnSelectDelimiter_Click(object sender, RoutedEventArgs e)
        {
            // Closing does no check; SelectedDelimiter keeps the last value that the selection
            // handler stored.
            this.Close();
        }

        private void ListBoxDelimiterSelect_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var lb = sender as ListBox;
            ListBoxItem lbi = lb.SelectedItem as ListBoxItem;
            // A Ctrl-click clears the selection; the last selected Tag is kept.
            if (lbi != null)
                SelectedDelimiter = lbi.Tag as string;
        }
    }
}
