namespace RepackageMsix.Analysis
{
    /// <summary>
    /// A .pkgdef file in the package.
    /// </summary>
    public class AnalyzedPkgDef
    {
        public string relativeFilePath { get; set; }
        public bool IsFixed { get; set; }
    }
}
