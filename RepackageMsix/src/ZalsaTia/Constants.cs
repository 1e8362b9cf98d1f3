namespace ZalsaTia.Common
{
    public static class Constants
    {
        /// <summary>
        /// Passed as the event ID of DumpToEventlog.
        /// </summary>
        public enum EVENTLOG_TYPE
        {
            error = 1,
            warning = 2
        }
    }
}
