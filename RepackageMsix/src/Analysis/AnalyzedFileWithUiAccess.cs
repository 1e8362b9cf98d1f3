/*
 * Holds a single settable Ingredient reference and has no behavior.
 */
namespace RepackageMsix.Analysis
{
    public class AnalyzedFileWithUiAccess
    {
        public Ingredient ingredient { get; set; }

    }
}
