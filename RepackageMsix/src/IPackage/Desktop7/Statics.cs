using System.Text.RegularExpressions;

namespace RepackageMsix.IPackage.Desktop7
{
    /// <summary>
    /// Validation helpers for desktop7 manifest strings. Each returns false rather than throwing on
    /// a value it rejects.
    /// </summary>
    public class Statics
    {
        /// <summary>
        /// Returns false for null or empty input before any pattern is applied. Otherwise the value
        /// passes only when every character is in the pattern's set.
        /// </summary>
        public static bool Validate_FileNameCharSetAndColonAndStar_String(string test)
        {
            if (!GeneralTypes.Statics.Validate_NonEmpty_String(test))
                return false;
            Regex r = new Regex(@"^[^<>""%\|\?\x01-\x1f]+$");
            if (r.IsMatch(test))
                return true;
            else
                return false;
        }

        /// <summary>
        /// Accepts a value written with either backslash or forward-slash separators. Each
        /// separator style has its own pattern, and the value passes if either one matches it whole.
        /// </summary>
        public static bool Validate_ShadowCopyExcludeFile_String(string test)
        {
            if (!GeneralTypes.Statics.Validate_NonEmpty_String(test))
                return false;
            // Each segment must end in a character other than a dot or a slash, and one trailing
            // separator is allowed.
            string pattern = @"^([^/\\]*[^./\\]+)(\\[^/\\]*[^./\\]+)*(\\?)$";
            string pattern2 = @"^([^/\\]*[^./\\]+)(/[^/\\]*[^./\\]+)*(/?)$";
            Regex r = new Regex(pattern);
            Regex r2 = new Regex(pattern2);
            if (r.IsMatch(test) || r2.IsMatch(test))
                return true;
            else
                return false;
        }

        /// <summary>
        /// The comparison is ordinal and case-sensitive, so "Auto" is rejected. A null argument
        /// throws here instead of returning false.
        /// </summary>
        public static bool Validate_StartupType_String(string test)
        {
            if (test.Equals("auto")) return true;
            if (test.Equals("manual")) return true;
            if (test.Equals("disabled")) return true;
            if (test.Equals("delayedstart")) return true;
            return false;
        }
    }
}
