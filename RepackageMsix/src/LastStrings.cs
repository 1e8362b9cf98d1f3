/*
 * Holds the last file names recorded by the extract and analyze steps.
 */
namespace RepackageMsix
{
    public class LastStrings
    {
        public LastStrings() { }
        public string? LastExtractProcessedFile;
        public string? LastAnalyzeProcessedFile;
    }
}
