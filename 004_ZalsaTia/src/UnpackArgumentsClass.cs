namespace ZalsaTia
{
    /// <summary>
    /// Carries the package file to unpack, plus an optional report path relative to the unpack temp
    /// folder; leave it null when no report is wanted.
    /// </summary>
    public class UnpackArgumentsClass
    {
        public string Filename;
        public string RelativeAnalysisReportFilename;
    }
}
