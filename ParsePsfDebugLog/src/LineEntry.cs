using System.Text.RegularExpressions;

namespace ParsePsfDebugLog
{
    /// <summary>
    /// One line of a PSF debug log as saved from a debug output capture: row index, time, [PID],
    /// [Instance] of the intercepted call, then the detail text, separated by tabs or spaces, e.g.
    /// "00000012  0.01234560  [4300] [7] CreateFileW: path=C:\Data\a.txt".
    /// Any other line is IsInvalid.
    /// </summary>
    public class LineEntry
    {
        private static readonly Regex PsfLine = new Regex(@"^\s*(\d+)\s+(\S+)\s+\[(\d+)\]\s*\[(\d+)\]\s*(.*)$");

        public string line;
        public string index = "";
        public string time = "";
        public string detail = "";
        public int PID { get; internal set; }
        public int Instance { get; internal set; }
        public bool IsInvalid { get; internal set; } = true;

        public LineEntry(string line)
        {
            this.line = line;
            Match m = PsfLine.Match(line);
            if (m.Success && int.TryParse(m.Groups[3].Value, out int pid) && int.TryParse(m.Groups[4].Value, out int instance))
            {
                index = m.Groups[1].Value;
                time = m.Groups[2].Value;
                PID = pid;
                Instance = instance;
                detail = m.Groups[5].Value;
                IsInvalid = false;
            }
        }
    }
}
