/*
 * Shows one process's events, one UC_EventLines card each, with a search that marks the matching
 * events of this process only and counts them. The marks are the HighlightForSearch flags of the
 * same EventLines objects the main window's search uses, so a search here replaces those marks for
 * this process.
 */
using System.Windows;
using System.Windows.Controls;

namespace ParsePsfDebugLog
{
    public partial class ProcessEventsWindow : Window
    {
        public ProcessLines _ProcessLines { get; internal set; }
        public string RememberedSearch { get; set; } = "";

        public ProcessEventsWindow(ProcessLines processLines)
        {
            InitializeComponent();

            _ProcessLines = processLines;

            UpdateTheLabel(_ProcessLines);

            // Create a UC for each Event
            foreach (EventLines eventLines in _ProcessLines.EventLinesList)
            {
                UC_EventLines uc_EventLines = new UC_EventLines(eventLines);
                EventDetailsSP.Children.Add(uc_EventLines);
            }

            EventDetailsSP.UpdateLayout();
        }

        internal void UpdateTheLabel(ProcessLines processLines)
        {
            TheLabel.Content = $"Process ID: {processLines.PID.ToString()}";
        }

        private void Button_FindTextClick(object sender, RoutedEventArgs e)
        {
            if (SearchStringTB.Text.Length > 0)
            {
                int i = 0;
                foreach (EventLines eventLines in _ProcessLines.EventLinesList)
                {
                    // Resets each flag before testing, so events that matched an earlier search
                    // but not this one lose their mark.
                    eventLines.HighlightForSearch = false;
                    if (eventLines.SearchFor(SearchStringTB.Text))
                    {
                        eventLines.HighlightForSearch = true;
                        i++;
                    }
                }

                // Each card re-reads its event's flag; every child here is a UC_EventLines added
                // in the constructor.
                foreach (UC_EventLines uc in EventDetailsSP.Children)
                {
                    uc.Refresh();
                }

                SearchCount.Content = i.ToString() + " found.";
                SearchCount.Visibility = Visibility.Visible;
            }
            else
            {
                // An empty box only hides the count; event marks stay as they were.
                SearchCount.Visibility = Visibility.Collapsed;
            }
        }
    }
}
