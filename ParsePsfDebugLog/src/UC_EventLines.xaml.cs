/*
 * A card showing one event's summary: row and time ranges, line count, intercept, and first and
 * last lines. Refresh tints the text fields yellow when the event carries a search mark; the
 * details button marks this card bluish among its siblings and opens an EventDetailWindow for the
 * event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ParsePsfDebugLog
{
    /// <summary>
    /// Interaction logic for UC_EventLines.xaml
    /// </summary>
    public partial class UC_EventLines : UserControl
    {
        public EventLines _EventLines { get; set; }

        /// <summary>
        /// Pass-throughs to the wrapped event's search brush and flag text.
        /// </summary>
        public SolidColorBrush GetSearchBackground { get { return _EventLines.GetSearchBackground; } }
        public string GetSearch { get { return _EventLines.HighlightForSearch.ToString(); } }

        // Get App colors
        private SolidColorBrush YellowBrush = App.Current.Resources["YellowBrush"] as SolidColorBrush;
        private SolidColorBrush BlueishBrush = App.Current.Resources["BlueishBrush"] as SolidColorBrush;
        private SolidColorBrush TransparentBrush = App.Current.Resources["TransBrush"] as SolidColorBrush;

        public UC_EventLines(EventLines eventlines)
        {
            InitializeComponent();

            _EventLines = eventlines;

            TB_GetIndexRange.Text = _EventLines.GetIndexRange;
            TB_GetTimeRange.Text = _EventLines.GetTimeRange;
            TB_EventListCount.Text = _EventLines.EventList.Count.ToString();
            TB_Intercept.Text = _EventLines.Intercept;
            TB_FirstLine.Text = _EventLines.FirstDetail;
            TB_LastLine.Text = _EventLines.LastDetail;
            // Shows the marks the main window's search left on this event.
            Refresh();
        }

        public void Refresh()
        {
            // Resetting the card's own background also drops the bluish selection mark set by the
            // details button.
            SolidColorBrush colrSearch = TransparentBrush;
            this.Background = colrSearch;
            // Fields stay transparent unless the event is marked, then take the event's own search
            // brush.
            if (_EventLines.HighlightForSearch) colrSearch = _EventLines.GetSearchBackground;

            TB_GetIndexRange.Background = colrSearch;
            TB_GetTimeRange.Background = colrSearch;
            TB_EventListCount.Background = colrSearch;

            TB_Intercept.Background = colrSearch;
            TB_FirstLine.Background = colrSearch;
            TB_LastLine.Background = colrSearch;
        }


        private void Button_DetailsClick(object sender, RoutedEventArgs e)
        {
            // Expects its parent to be a VirtualizingStackPanel holding only UC_EventLines cards;
            // clearing them all first leaves just this card marked.
            foreach (UC_EventLines ucel in (this.Parent as VirtualizingStackPanel).Children)
            {
                ucel.Background = TransparentBrush;
            }

            this.Background = BlueishBrush;

            EventDetailWindow childWindow = new EventDetailWindow(_EventLines);
            childWindow.Show();
        }

    }
}
