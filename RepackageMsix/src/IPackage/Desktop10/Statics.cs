/*
 * Static checks for Desktop10 manifest attribute strings, each returning true when a value is
 * acceptable and false otherwise. They come in three kinds. Some are exact, case-sensitive matches
 * against a fixed set of values. Some apply a length range after a GeneralTypes.Statics check.
 * Others parse an integer, with parse failures caught and turned into false. Property setters in
 * the Desktop10 types call these checks before storing a value, and VerifyRequirements calls some
 * of them again on stored values.
 */
using System;
using System.Runtime.Remoting.Lifetime;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop10
{
    public class Statics
    {
        // *** Methods ***
        public static bool Validate_Action_String(string test)
        {
            if (test != null)
            {
                // A string switch uses ordinal, case-sensitive equality, so "actionstart" is
                // rejected.
                switch (test)
                {
                    case "ActionStart":
                    case "ActionStop":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }
        public static bool Validate_AUMID_String(string test)
        {
            // Validate_NonEmpty_String runs first, and then the length must be 1 to 32767
            // characters, so a 40000-character value fails.
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 32767)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_CategoryCount_String(string test)
        {
            try
            {
                // Parses as a 64-bit integer and then checks the 32-bit signed range, so
                // "3000000000" parses but returns false. Non-numeric text throws FormatException
                // and values beyond the 64-bit range throw OverflowException; both are caught and
                // give false.
                long lValue = Convert.ToInt64(test);
                if (lValue >= -2147483648 && lValue <= 2147483647)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        public static bool Validate_CategoryMessageFile_String(string test)
        {
            // Needs a name that Validate_FileName_String accepts and a length of 1 to 256
            // characters.
            if (test != null && GeneralTypes.Statics.Validate_FileName_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 256)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_CustomEventLogName_String(string test)
        {
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 16384)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_Description_String(string test)
        {
            // Only null is rejected; no content or length check is made.
            if (test != null)
            {
                return true;
            }
            return false;
        }
        public static bool Validate_DisplayNameFile_String(string test)
        {
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 256)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_DisplayNameID_String(string test)
        {
            try
            {
                // Same parse-then-range pattern as Validate_CategoryCount_String.
                long lValue = Convert.ToInt64(test);
                if (lValue >= -2147483648 && lValue <= 2147483647)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        public static bool Validate_EventSourceName_String(string test)
        {
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 32767)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// app and pkg choose which category sets count. app allows only "windows.IconHandler", pkg
        /// allows six package categories, and with both false every value returns false. test must
        /// be non-null when either flag is set, because Equals is called on it; PackageExtension's
        /// Category setter checks for null before calling with (false, true).
        /// </summary>
        public static bool Validate_ExtensionCategory_Desktop10_String(string test, bool app, bool pkg)
        {
            if (app)
            {
                if (test.Equals("windows.IconHandler"))
                {
                    return true;
                }
            }
            if (pkg)
            {
                if (test.Equals("windows.Folder"))
                {
                    return true;
                }
                if (test.Equals("windows.DataShortcuts"))
                {
                    return true;
                }
                if (test.Equals("windows.CustomDesktopEventLog"))
                {
                    return true;
                }
                // "windows.IconHandler" is in both sets, so it passes with either flag set.
                if (test.Equals("windows.IconHandler"))
                {
                    return true;
                }
                if (test.Equals("windows.PredefinedTriggerEvents"))
                {
                    return true;
                }
                if (test.Equals("windows.SupportedProtocols"))
                {
                    return true;
                }
            }
            return false;
        }
        public static bool Validate_IconIndex_String(string test)
        {
            try
            {
                // Converted as a 32-bit integer and required to be 1 to 256, so "0" and "300"
                // fail. Text outside the Int32 range throws OverflowException, which is caught and
                // gives false.
                Int32 value = Convert.ToInt32(test);
                if (value >= 1 && value <= 256)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        public static bool Validate_KnownFolder_String(string test)
        {
            if (test != null)
            {
                // CompareTo uses a culture-sensitive comparison; a result of 0 for any of the
                // three names returns true.
                if (test.CompareTo("Common Programs") == 0)
                {
                    return true;
                }
                if (test.CompareTo("Programs") == 0)
                {
                    return true;
                }
                if (test.CompareTo("Desktop") == 0)
                {
                    return true;
                }
            }
            return false;
        }
        public static bool Validate_MaxSize_String(string test)
        {
            try
            {
                // Same parse-then-range pattern as Validate_CategoryCount_String.
                long lValue = Convert.ToInt64(test);
                if (lValue >= -2147483648 && lValue <= 2147483647)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        public static bool Validate_PrimaryModule_String(string test)
        {
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                if (test.Length >= 1)
                {
                    if (test.Length <= 32767)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_SupportedProtocol_String(string test)
        {
            if (test != null && GeneralTypes.Statics.Validate_NonEmpty_String(test))
            {
                // The minimum here is 2 characters, so a one-character protocol string fails even
                // though it is non-empty.
                if (test.Length >= 2)
                {
                    if (test.Length <= 2048)
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        public static bool Validate_Retention_String(string test)
        {
            try
            {
                // Same parse-then-range pattern as Validate_CategoryCount_String.
                long lValue = Convert.ToInt64(test);
                if (lValue >= -2147483648 && lValue <= 2147483647)
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
        }
        public static bool Validate_TriggerType_String(string test)
        {
            if (test != null)
            {
                switch (test)
                {
                    // Six trigger names, matched exactly; the TriggerType setter and
                    // VerifyRequirements in PredefinedTriggerEvents both use this list.
                    case "DeviceInterfaceArrival":
                    case "DomainJoin":
                    case "FirewallPortEvent":
                    case "GroupPolicy":
                    case "IPAddressAvailability":
                    case "NetworkEndpoint":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }
        public static bool Validate_TypeSupportedValue_String(string test)
        {
            if (test != null)
            {
                switch (test)
                {
                    // Accepted event-type names, matched case-sensitively.
                    case "auditFailure":
                    case "auditSuccess":
                    case "errorType":
                    case "informationType":
                    case "warningType":
                        return true;
                    default:
                        return false;
                }
            }
            return false;
        }
        public static bool Validate_WindowOption_String(string test)
        {
            if (test != null)
            {
                switch (test)
                {
                    case "minimized":
                    case "maximized":
                    case "normal":
                        // Accepted values break out of the switch and reach the return true after
                        // it, while any other value returns false inside the switch.
                        break;
                    default:
                        return false;
                }
                return true;
            }
            return false;
        }
    }
}
