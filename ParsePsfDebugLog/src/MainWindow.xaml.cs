/*
 * Loads a log file on a BackgroundWorker, groups its valid lines by process ID into the
 * DisplayClass model, and binds that list to the main list view; a second worker searches the
 * grouped events and marks the matching processes. Both jobs share the single backgroundWorker
 * field, which is non-null while either runs and blocks starting another load or search until the
 * completed handler clears it. A repeated search with unchanged text steps to the next marked row
 * instead of searching again. Clicking a row's View button marks that row and opens a
 * ProcessEventsWindow for its process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using Microsoft.Win32;

namespace ParsePsfDebugLog
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Created along with the window, so it reads the brush resources from App.Current then;
        /// its list is the one every handler and both workers read and change.
        /// </summary>
        DisplayClass TheDisplayClass = new DisplayClass(); // Display class defined below

        /// <summary>
        /// Holds whichever worker is running, load or search; null means idle.
        /// </summary>
        private BackgroundWorker backgroundWorker;

        public MainWindow()
        {
            InitializeComponent();
        }

        private void Button_SelectFileClick(object sender, RoutedEventArgs e)
        {
            // Refuses a new load while a load or search is still running.
            if (backgroundWorker != null)
                return;

            OpenFileDialog dialog = new OpenFileDialog();

            dialog.Filter = "Log Files (*.log)|*.log|Txt Files (*.txt)|*.txt|All Files (*.*)|*.*";
            dialog.Multiselect = false;
            dialog.Title = "Select PSF Log file to parse";

            if (dialog.ShowDialog() == true)
            {
                SelectedFileTB.Text = dialog.FileName;

                backgroundWorker = new BackgroundWorker();
                backgroundWorker.WorkerSupportsCancellation = false;
                backgroundWorker.WorkerReportsProgress = true;
                backgroundWorker.DoWork += new DoWorkEventHandler(loadWorker_DoWork);
                backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(loadWorker_ProgressChanged);
                backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(loadWorker_RunWorkerCompleted);

                ProcessingProgressBar.Maximum = 100;
                ProcessingProgressBar.Value = 0;
                ProcessingProgressBar.Visibility = Visibility.Visible;
                
                // Unbinding the list before the worker starts keeps the view from reading
                // ProcessLinesList while ProcessFile clears and refills it.
                DetailsListView.ItemsSource = null;
                backgroundWorker.RunWorkerAsync(dialog.FileName);
            }

        }

        private void loadWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;

            // Names the worker thread only when it has no name yet, keeping any name it already
            // has.
            if (Thread.CurrentThread.Name == null || Thread.CurrentThread.Name.Length == 0)
            { Thread.CurrentThread.Name = "Processing Thread"; }

            ProcessFile((string)e.Argument, worker);
        }

        private void loadWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // ProcessFile reports hundredths of a percent (0 to 10,000), so dividing by 100 fits
            // the bar's Maximum of 100; e.g. 4500 shows as 45.
            ProcessingProgressBar.Value = e.ProgressPercentage / 100.0;
        }

        private void loadWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // A failed load still binds whatever lines were parsed before the error.
            if (e.Error != null)
                MessageBox.Show(e.Error.Message);
            DetailsListView.ItemsSource = TheDisplayClass.ProcessLinesList;
            // The list is unbound while a log loads, so this binds it afresh and re-reads the rows.
            DetailsListView.Items.Refresh();

            ProcessingProgressBar.Visibility = Visibility.Hidden;
            SearchLabel.Visibility = Visibility.Visible;
            SearchStringTB.Visibility = Visibility.Visible;
            SearchButton.Visibility = Visibility.Visible;
            SearchProgressBar.Visibility = Visibility.Hidden;

            // Clearing the field lets the select and search buttons start new work.
            backgroundWorker = null;
        }


        private void Button_ViewDetailClick(object sender, RoutedEventArgs e)
        {
            // Nothing to show until a load has finished and bound the list.
            if (DetailsListView.ItemsSource == null)
                return;

            // Only one row carries the select highlight at a time.
            foreach (ProcessLines processLines in TheDisplayClass.ProcessLinesList)
            {
                processLines.HighlightForSelect = false;
            }

            // The row whose View button was clicked, which need not be the selected row.
            int index = TheDisplayClass.ProcessLinesList.IndexOf((sender as FrameworkElement)?.DataContext as ProcessLines);

            if ((index >= 0) && (index  < TheDisplayClass.ProcessLinesList.Count))
            {
                TheDisplayClass.ProcessLinesList[index].HighlightForSelect = true;

                // Re-reads the rows so the changed HighlightForSelect flags show.
                DetailsListView.Items.Refresh();

                ProcessEventsWindow childWindow = new ProcessEventsWindow(TheDisplayClass.ProcessLinesList[index]);
                childWindow.Show();
            }
        }

        private void Button_FindTextClick(object sender, RoutedEventArgs e)
        {
            // Ignored while a load or search runs.
            if (backgroundWorker == null)
            {
                if (SearchStringTB.Text.Length > 0)
                {
                    if (!SearchStringTB.Text.Equals(TheDisplayClass.RememberedSearch))
                    {
                        backgroundWorker = new BackgroundWorker();
                        backgroundWorker.WorkerSupportsCancellation = false;
                        backgroundWorker.WorkerReportsProgress = true;
                        backgroundWorker.DoWork += new DoWorkEventHandler(searchWorker_DoWork);
                        backgroundWorker.ProgressChanged += new ProgressChangedEventHandler(searchWorker_ProgressChanged);
                        backgroundWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(searchWorker_RunWorkerCompleted);

                        SearchProgressBar.Maximum = 100;
                        SearchProgressBar.Value = 0;
                        SearchProgressBar.Visibility = Visibility.Visible;

                        backgroundWorker.RunWorkerAsync(SearchStringTB.Text);
                    }
                    else
                    {
                        // ShowingSearchAt is the 1-based place of the match on show, so +1 asks
                        // for the next one; e.g. from 2 of 5 it moves to match 3.
                        PositionNearNextSearch(TheDisplayClass.ShowingSearchAt+1);
                    }
                }
                else
                {
                    // Removes every search mark and forgets the remembered text, so the next
                    // non-empty search runs afresh even with the old text.
                    TheDisplayClass.ClearSearch();
                }
            }
        }

        private void searchWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            BackgroundWorker worker = sender as BackgroundWorker;

            if (Thread.CurrentThread.Name == null || Thread.CurrentThread.Name.Length == 0)
            { Thread.CurrentThread.Name = "Search Thread"; }

            // Runs on the worker thread and changes the flags of the shared model; the list view
            // is only refreshed in the completed handler.
            TheDisplayClass.SearchFor((string)e.Argument, worker);
        }

        private void searchWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // SearchFor reports whole percents, so unlike the load bar no scaling is needed.
            SearchProgressBar.Value = e.ProgressPercentage;
        }

        private void searchWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {

            SearchProgressBar.Value = 100;

            // Remembering the text only after the search ends is what makes the next click with
            // the same text step through matches.
            TheDisplayClass.RememberedSearch = SearchStringTB.Text;
            // Zero, like one, selects the first marked row, since that match's count of 1 already
            // reaches it.
            PositionNearNextSearch(0);

            SearchCount.Visibility = Visibility.Visible;
            DetailsListView.Items.Refresh();

            SearchProgressBar.Visibility = Visibility.Hidden;
            backgroundWorker = null;
        }

        /// <summary>
        /// Counts rows marked by the search, selects the first whose 1-based match number is at
        /// least LookingForMatch, scrolls the outer ScrollViewer near it and shows "n of total". If
        /// LookingForMatch is past the last match nothing is reselected and ShowingSearchAt keeps
        /// its value, so after 5 of 5 another click still shows 5 of 5.
        /// </summary>
        internal void PositionNearNextSearch(int LookingForMatch)
        {
            int LookingResultCount = 0;
            bool bSetIndex = false;

            // 36 is kept when the list is empty or not yet laid out taller than that.
            double itemHeight = 36; // End value if anomolous
            if ((TheDisplayClass.ProcessLinesList.Count > 0) &&
                (DetailsListView.ActualHeight > 36))
            {
                // Estimates one row's height by spreading the list's height, less 24 for its
                // header, over the rows; e.g. 3624 high with 100 rows gives 36.
                itemHeight = (DetailsListView.ActualHeight - 24) / TheDisplayClass.ProcessLinesList.Count;
            }

            // The loop runs to the end even after a row is chosen, because LookingResultCount must
            // reach the total for the label.
            for (int i = 0; i < TheDisplayClass.ProcessLinesList.Count; i++)
            {
                ProcessLines processLines = TheDisplayClass.ProcessLinesList[i];
                if (processLines.HighlightForSearch)
                {
                    LookingResultCount++;
                    if (!bSetIndex)
                    {
                        if (LookingResultCount >= LookingForMatch)
                        {
                            double vOffset = 0;
                            DetailsListView.SelectedIndex = i;
                            if (i > 0)
                            {
                                // E.g. a match at row 10 with 36-high rows scrolls to 324, leaving
                                // row 9 showing above it.
                                vOffset = (itemHeight * (i-1));    // -1 to keep a header line visible   
                            }
                            SV.ScrollToVerticalOffset(vOffset);

                            TheDisplayClass.ShowingSearchAt = LookingResultCount;
                            bSetIndex = true;
                        }
                    }
                }
            }
            SearchCount.Content = TheDisplayClass.ShowingSearchAt.ToString() + " of " + LookingResultCount.ToString();

        }



        /// <summary>
        /// Clears the model, then reads the file line by line, adding each valid LineEntry to
        /// DisplayClass and reporting progress in hundredths of a percent.
        /// </summary>
        private void ProcessFile(string FilePath, BackgroundWorker worker) // Holds ProcessLines (PID) | EventLines (ThreadIDs) | LineEntries
        {
            TheDisplayClass.Clear();

            long totalByteCount = 0;
            long byteCount = 0;
            long reportBreakup = 2000;
            System.IO.FileInfo fileInfo = new System.IO.FileInfo(FilePath);
            long fileSize = fileInfo.Length;

            // Files up to 20,000 bytes report every 2000 characters; larger ones about every
            // hundredth of their size, e.g. 1,000,000 bytes gives a report every 10,000
            // characters.
            if (fileSize > 20000)
                reportBreakup = fileSize / 100; // 100 calls to worker

            string line = "";
            using (System.IO.TextReader reader = new System.IO.StreamReader(FilePath))
            {
                while ((line = reader.ReadLine()) != null)
                {
                    LineEntry lineEntry = new LineEntry(line);
                    if (!lineEntry.IsInvalid) // Some invalid? e.g. 08-29 16:03:08.788  4300  6824 D mfd_debug: 0
                    {
                        TheDisplayClass.AddEntry(lineEntry);
                    }

                    if (worker != null)
                    {
                        // Counts the characters of each line without its line break and sets them
                        // against the file's length in bytes, so the reported progress is an
                        // estimate.
                        totalByteCount += line.Length;
                        byteCount += line.Length;

                        if (byteCount >= reportBreakup)
                        {
                            // E.g. 250,000 characters into a 1,000,000-byte file gives 2500, shown
                            // as 25 on the bar.
                            double val = totalByteCount * 10000.0 / fileSize; // max is 10,000
                            worker.ReportProgress((int)val);
                            // Only the count since the last report resets; totalByteCount keeps
                            // growing.
                            byteCount = 0;
                        }
                    }
                }
            }
        }

        private void Button_Info_Click(object sender, RoutedEventArgs e)
        {
            AboutWindow aboutWindow = new AboutWindow();
            aboutWindow.Show();
        }
    }

    /// <summary>
    /// Groups line entries by process ID into ProcessLines, kept in the order each PID first
    /// appears, and holds the main window's search position and last search text.
    /// </summary>
    class DisplayClass // Manages ProcessLines which manage EventLines
    {
        public List<ProcessLines> ProcessLinesList { get; internal set; } = new List<ProcessLines>();
        /// <summary>
        /// 1-based number of the search match on show; 0 when none is.
        /// </summary>
        public int ShowingSearchAt = 0;
        public string RememberedSearch = "";

        /// <summary>
        /// Looked up once per DisplayClass and handed to every ProcessLines it makes, which uses
        /// them for its row backgrounds.
        /// </summary>
        private SolidColorBrush YellowBrush = App.Current.Resources["YellowBrush"] as SolidColorBrush;
        private SolidColorBrush BlueishBrush = App.Current.Resources["BlueishBrush"] as SolidColorBrush;
        private SolidColorBrush TransparentBrush = App.Current.Resources["TransBrush"] as SolidColorBrush;


        internal void Clear()
        {
            ProcessLinesList.Clear();
            ShowingSearchAt = 0;
            RememberedSearch = "";
        }

        internal void AddEntry(LineEntry entry)
        {
            // Linear scan by PID, so each added entry costs more as the number of distinct
            // processes grows.
            ProcessLines processLines = FindMatchingProcess(entry);

            if (processLines != null)
            {
                processLines.AddEvent(entry);
            }
            else
            { 
                // The first entry for a PID creates its group and goes into it before the group
                // joins the list.
                processLines = new ProcessLines(entry.PID, YellowBrush, BlueishBrush, TransparentBrush);
                processLines.AddEvent(entry);
                ProcessLinesList.Add(processLines);
            }
        }

        internal ProcessLines FindMatchingProcess(LineEntry entry)
        {
            foreach (ProcessLines px in ProcessLinesList)
            {
                if (entry.PID == px.PID)
                    return px;
            }
            return null;
        }


        internal void ClearSearch()
        {
            foreach (ProcessLines px in ProcessLinesList)
            {
                px.ClearHighlightForSearch();
            }
            ShowingSearchAt = 0;
            RememberedSearch = "";
        }

        internal void SearchFor(string searchString, BackgroundWorker worker)
        {
            // Clears the marks of the previous search first, so only events matching this text
            // stay marked.
            ClearSearch();
            int cnt = 0; // Standby, just for progress bar
            int iDiv = 25;
            int totCount = 0;
            // totCount counts events, not lines, since the loop below steps over events.
            foreach(ProcessLines pl in ProcessLinesList)
            {
                totCount += pl.GetEventLinesCount;
            }
            if (totCount > 1000) 
            { 
                // Reports about every fiftieth of the events; e.g. 5000 events gives a report each
                // 100 events, as 0%, 2%, 4% and so on. With 1000 or fewer, every 25th event
                // reports.
                iDiv = totCount / 50;
            }

            foreach (ProcessLines pl in ProcessLinesList)
            {
                foreach (EventLines el in pl.EventLinesList)
                {
                    // A process is marked as soon as any one of its events matches.
                    if (el.SearchFor(searchString))
                    {
                        el.HighlightForSearch = true;
                        pl.HighlightForSearch = true;
                    }

                    // Progress bar load
                    if (worker != null && (cnt % iDiv) == 0)
                    {
                        worker.ReportProgress((cnt*100) / totCount);
                    }
                    cnt++;
                }
            }


        }

    }
}
