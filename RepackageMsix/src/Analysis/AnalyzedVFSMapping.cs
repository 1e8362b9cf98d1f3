/*
 * Pairs a bad path with its replacement and lists entries found under the bad path.
 */
namespace RepackageMsix.Analysis
{
    using System.Collections.Generic;

    public class AnalyzedVFSMapping
    {
        public string BadPath { get; set; }
        public string GoodPath { get; set; }
        public List<string> BadEntries { get; set; } = new List<string>();


    }


}
