using System;

namespace RepackageMsix.Analysis
{

    // A crude representation of a Java version.  Not that good for working with Java 9, but not sure if they'll invest in many more versions
    public class AnalyzedJavaVersion
    {
        public int majorVersion;
        public int minorVersion; //  3 for Java 8.3
        public int updateVersion;// 191 for Java 8.3.191

        /// <summary>
        /// Digits are read at fixed offsets: position 12 gives the major, 13 the minor, and 21 to
        /// 23 the update. A shorter string throws ArgumentOutOfRangeException and non-digits throw
        /// FormatException. With no clsid all three stay 0.
        /// </summary>
        public AnalyzedJavaVersion(string clsid = null)
        {
            if (clsid != null)
            {
                majorVersion = Convert.ToInt32(clsid.Substring(12, 1));
                minorVersion = Convert.ToInt32(clsid.Substring(13, 1));
                updateVersion = Convert.ToInt32(clsid.Substring(21, 3));
            }
        }
    }
}
