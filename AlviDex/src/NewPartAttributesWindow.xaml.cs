/*
 * Shows a shared DataTable in a grid, sorted by the column named in the static
 * PartsCriteriaColumnName, and lets the user mark the listed parts as no longer new. The
 * constructor starts a 300 ms timer whose first tick stops it and loads the grid. So
 * GV.PassAroundDataTable and PartsCriteriaColumnName must be set before that tick, not just before
 * construction. Clicking Done clears New Part on the rows in the view, hands the table back
 * through GV.PassAroundDataTable and closes the window.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Windows.Interop;
using System.Runtime.InteropServices;

namespace AlviDex
{
    /// <summary>
    /// Interaction logic for NewPartAttributesWindow.xaml
    /// </summary>
    public partial class NewPartAttributesWindow : Window
    {
        /// <summary>
        /// Win32 index of the window style value, and the style bit that gives the title bar its
        /// system menu and close button.
        /// </summary>
        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;

        [DllImport("user32.dll", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public static string PartsCriteriaColumnName;
        DataTable PartsCriteriaDT;
        DataView dv;
        DispatcherTimer hideColumns;

        /// <summary>
        /// If this parameter is false then only records with New Part = 1 are displayed.
        /// If this parameter is true then all records are displayed.
        /// </summary>
        public bool EditAttributesOnly { get; set; }

        public NewPartAttributesWindow(bool editAttributesOnly = false)
        {
            InitializeComponent();
            this.EditAttributesOnly = editAttributesOnly;
            this.DataContext = this;
            hideColumns = new DispatcherTimer();
            hideColumns.Tick += new EventHandler(hideColumns_Tick);

            // The 300 ms delay lets the window finish loading before the grid is bound.
            hideColumns.Interval = new TimeSpan(0, 0, 0, 0, 300);

            hideColumns.Start();
        }

        private void RunAtStartUp()
        {
            // Read at tick time, so a table assigned after construction but before the first tick
            // is the one shown.
            PartsCriteriaDT = GV.PassAroundDataTable;
            dv = new DataView(PartsCriteriaDT);
            if (!EditAttributesOnly)
            {
                dv.RowFilter = "[New Part] = 1";
            }
            // Brackets let column names containing spaces work in the sort expression.
            dv.Sort = "[" + PartsCriteriaColumnName + "] Asc";

            // Binding to an empty string first makes the grid drop its old binding before it
            // rebinds to the view.
            DGPartsCriteria.ItemsSource = "";
            DGPartsCriteria.ItemsSource = dv;

            // Pumps queued work so the grid generates its columns before Columns[1] is indexed;
            // with fewer than two columns the indexing throws.
            DoEvents();

            DGPartsCriteria.Columns[1].Visibility = Visibility.Hidden;
        }

        public void HideColumn()
        {
        }

        public void hideColumns_Tick(Object sender, EventArgs e)
        {
            // Stopping first makes the load run once instead of every 300 ms.
            this.hideColumns.Stop();
            RunAtStartUp();
        }

        private void BtnDone_Click(object sender, RoutedEventArgs e)
        {
            Done();
            this.Close();
        }

        private void Done()
        {
                foreach (DataRowView drv in dv)
                {
                    drv.Row["New Part"] = 0;
                }
                // Stores the same table instance, now with the edited rows.
                GV.PassAroundDataTable = PartsCriteriaDT;
        }

        /// <summary>
        /// Halt down code execution to allow the system to refresh
        /// </summary>
        public static void DoEvents() //this allows the refreshing of datagrid
        {
            DispatcherFrame frame = new DispatcherFrame();
            // A Background-priority callback runs only after higher-priority work such as layout
            // and rendering; it ends the nested loop that PushFrame starts.
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }

        public static object ExitFrame(object f)
        {
            ((DispatcherFrame)f).Continue = false;
            return null;
        }

        private void StackPanel_Loaded(object sender, RoutedEventArgs e)
        {
            var hwnd = new System.Windows.Interop.WindowInteropHelper(this).Handle;
            // Removes only the system-menu bit and keeps the other style bits, which hides the
            // title-bar close button.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }
    }
}
