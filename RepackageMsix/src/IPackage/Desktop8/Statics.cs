/*
 * Holds the string validators used by the desktop8 setters. Some are exact-match checks against
 * fixed word lists, and others are regular-expression checks for 0x-prefixed hex numbers named for
 * 8-, 32- and 64-bit widths. Each returns true to accept a value and false to reject it.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Text.RegularExpressions;

    public class Statics
    {


        /// <summary>
        /// Matching is exact and case-sensitive, so "Admin" is rejected. A null argument would
        /// throw on Equals; the setters avoid this by testing value == null first.
        /// </summary>
        public static bool Validate_ChannelType_String(string test)
        {
            // ChannelType="admin | operational | analytic | debug "
            if (test.Equals("admin")) { return true; }
            if (test.Equals("operational")) { return true; }
            if (test.Equals("analytic")) { return true; }
            if (test.Equals("debug")) { return true; }
            return false;
        }
        public static bool Validate_Isolation_String(string test)
        {
            // Isolation="application | system | custom"
            if (test.Equals("application")) { return true; }
            if (test.Equals("system")) { return true; }
            if (test.Equals("custom")) { return true; }
            return false;
        }

        public static bool Validate_SidType_String(string test)
        {
            // SidType="none | publishing"
            if (test.Equals("none")) { return true; }
            if (test.Equals("publishing")) { return true; }
            return false;
        }

        public static bool Validate_ClockType_String(string test)
        {
            // ClockType="systemTime | queryPerformanceCounter"
            if (test.Equals("systemTime")) { return true; }
            if (test.Equals("queryPerformanceCounter")) { return true; }
            return false;
        }

        /// <summary>
        /// Rejects empty input first, then requires a 0x or 0X prefix followed by hex digits. For
        /// example, "0xFF" passes and "FF" fails.
        /// </summary>
        public static bool Validate_HexInt8_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,2}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }

        public static bool Validate_HexInt32_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            // The pattern allows one to eight hex digits after the prefix, for example "0x1000".
            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,8}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }

        public static bool Validate_HexInt64_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,16}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }

        /// <summary>
        /// Uses the same 0x hex form as Validate_HexInt8_String, so decimal text such as "8" is
        /// rejected.
        /// </summary>
        public static bool Validate_UInt8_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,2}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }

        /// <summary>
        /// Used by the Publishing buffer, file-count and latency setters.
        /// </summary>
        public static bool Validate_UInt32_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,8}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }

        /// <summary>
        /// Used by the Publishing Keywords setter; the pattern allows up to sixteen hex digits.
        /// </summary>
        public static bool Validate_UInt64_String(string test)
        {
            if (IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return false; }

            Regex expression = new Regex(@"0[xX][0-9A-Fa-f]{1,16}");
            if (expression.IsMatch(test)) { return true; }
            return false;
        }
    }
}
