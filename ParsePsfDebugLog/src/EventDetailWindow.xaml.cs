/*
 * Shows every line of one event as its own text block in a stack panel, under a label giving the
 * event's row range, process/thread and intercept. The find button tints matching lines a
 * half-transparent yellow and remembers the search text, so pressing it again with the same text
 * changes nothing, while an empty box clears all tints.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace ParsePsfDebugLog
{
    public partial class EventDetailWindow : Window
    {

        private string RememberedSearch = "";
        SolidColorBrush YellowBrush = new SolidColorBrush(System.Windows.Media.Color.FromArgb(128, 255, 255, 128));


        public EventDetailWindow(EventLines eventLines)
        {
            InitializeComponent();

            // Clearing first leaves only the TextBlocks added below, which is what lets the search
            // loops cast every child to TextBlock.
            TheSP.Children.Clear();

            UpdateTheLabel(eventLines);
            foreach (LineEntry itm in eventLines.EventList)
            {
                TextBlock tb = new TextBlock();
                tb.Text = itm.line;
                TheSP.Children.Add(tb);
            }
        }

        private void Button_FindTextClick(object sender, RoutedEventArgs e)
        {
            if (SearchStringTB.Text.Length > 0)
            {
                if (!SearchStringTB.Text.Equals(RememberedSearch))
                {
                    foreach (TextBlock tb in TheSP.Children)
                    {
                        // Contains is case-sensitive, so a search for "Error" does not match
                        // "error".
                        if (tb.Text.Contains(SearchStringTB.Text))
                            tb.Background = YellowBrush;
                        else
                            tb.Background = null;

                    }
                }
            }
            else
            {
                foreach (TextBlock tb in TheSP.Children)
                {
                    tb.Background = null;
                }

            }
            RememberedSearch = SearchStringTB.Text;
        }

        private void UpdateTheLabel(EventLines eventLines)
        {
            TheLabel.Content = $"Rows: {eventLines.GetIndexRange}  Pid/Thread: {eventLines.GetPidAsString}  Intercept: {eventLines.Intercept}";
        }

    }
}
