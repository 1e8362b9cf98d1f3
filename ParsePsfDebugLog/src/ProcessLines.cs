/*
 * Holds the events of one process ID, each an EventLines, and the two flags that pick the row's
 * search and select backgrounds. Entries are routed by their Instance into an existing event or
 * start a new one, which also takes the yellow brush passed in.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace ParsePsfDebugLog
{
    // Holds EventList's for one PID

    public class ProcessLines
    {
        public int PID { get; internal set; }
        public bool HighlightForSearch { get; set; }
        public bool HighlightForSelect { get; set; }
        public List<EventLines> EventLinesList { get; internal set; } = new List<EventLines>();

        public ProcessLines(int Pid,
            SolidColorBrush yellowBrush, SolidColorBrush bluishBrush, SolidColorBrush transparentBrush)
        {
            PID = Pid;
            YellowBrush = yellowBrush;
            BluishBrush = bluishBrush;
            TransparentBrush = transparentBrush;
            HighlightForSearch = false;
        }

        public void AddEvent(LineEntry entry)
        {
            // A matching Instance adds the entry to that event; otherwise the new event is built
            // from this entry rather than having it added afterwards.
            EventLines eventLines = FindMatching(entry);

            if (eventLines != null)
            {
                eventLines.Add(entry);
            }
            else
            {
                eventLines = new EventLines(entry, YellowBrush);
                EventLinesList.Add(eventLines);
            }
        }

        public void ClearHighlightForSearch()
        {
            foreach (EventLines evt in EventLinesList)
            {
                evt.HighlightForSearch = false;
            }
            HighlightForSearch = false;
        }

        private SolidColorBrush YellowBrush;
        private SolidColorBrush BluishBrush;
        private SolidColorBrush TransparentBrush;

        /// <summary>
        /// Yellow when marked by a search, else transparent; GetSelectBackground below does the
        /// same with the bluish brush for the selected row.
        /// </summary>
        public SolidColorBrush GetSearchBackground
        {
            get
            {
                if (HighlightForSearch) { return YellowBrush; }
                return TransparentBrush;
            }
        }

        public SolidColorBrush GetSelectBackground
        {
            get
            {
                if (HighlightForSelect) { return BluishBrush; }
                return TransparentBrush;
            }
        }

        // Used in ProcessLines panel

        public int GetEventLinesCount 
        {
            get { return EventLinesList.Count; }
        }
        /// <summary>
        /// Counts lines across all events, whereas GetEventLinesCount above counts events.
        /// </summary>
        public int GetTotalEventLinesCount
        {
            get {
                int cnt = 0;
                foreach (EventLines evt in EventLinesList)
                {
                    cnt += evt.EventList.Count;
                }
                return cnt;
            }
        }

        internal EventLines FindMatching(LineEntry entry)
        {
            // Picks the end to scan from by comparing Instance with half the event count; e.g.
            // with 10 events Instance 3 scans from the front and Instance 8 from the back. Either
            // scan returns the first event it meets with an equal Instance, or null when none has
            // it.
            if (entry.Instance <= EventLinesList.Count / 2)
            {
                for (int i = 0; i < EventLinesList.Count; i++)
                {
                    EventLines eventLines = EventLinesList[i];
                    if (entry.Instance == eventLines.Instance)
                        return eventLines;
                }
            }
            else
            {
                for (int i = EventLinesList.Count - 1; i >= 0; i--)
                {
                    EventLines eventLines = EventLinesList[i];
                    if (entry.Instance == eventLines.Instance)
                        return eventLines;
                }
            }

            return null;
        }
    }
}
