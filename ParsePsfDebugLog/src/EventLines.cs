using System.Collections.Generic;
using System.Windows.Media;

namespace ParsePsfDebugLog
{
    // Holds the lines of one intercepted call (one Instance) of a PID

    public class EventLines
    {
        public int Instance { get; internal set; }
        public bool HighlightForSearch { get; set; }
        public List<LineEntry> EventList { get; internal set; } = new List<LineEntry>();

        private SolidColorBrush SearchBrush;

        public EventLines(LineEntry entry, SolidColorBrush searchBrush)
        {
            Instance = entry.Instance;
            SearchBrush = searchBrush;
            EventList.Add(entry);
        }

        public void Add(LineEntry entry)
        {
            EventList.Add(entry);
        }

        /// <summary>
        /// Ordinal, case-sensitive match on whole lines, as in EventDetailWindow; the caller sets
        /// HighlightForSearch.
        /// </summary>
        public bool SearchFor(string searchString)
        {
            foreach (LineEntry entry in EventList)
            {
                if (entry.line.Contains(searchString))
                    return true;
            }
            return false;
        }

        public SolidColorBrush GetSearchBackground
        {
            get
            {
                if (HighlightForSearch) { return SearchBrush; }
                return null;
            }
        }

        private LineEntry First { get { return EventList[0]; } }
        private LineEntry Last { get { return EventList[EventList.Count - 1]; } }

        public string GetIndexRange { get { return First.index + " - " + Last.index; } }
        public string GetTimeRange { get { return First.time + " - " + Last.time; } }
        public string GetPidAsString { get { return First.PID.ToString(); } }

        /// <summary>
        /// Name of the intercepted call: the first word of the first line's detail, e.g.
        /// "CreateFileW" from "CreateFileW: path=...".
        /// </summary>
        public string Intercept { get { return First.detail.Split(new char[] { ' ', ':', '(' }, 2)[0]; } }
        public string FirstDetail { get { return First.detail; } }
        public string LastDetail { get { return Last.detail; } }
    }
}
