/*
 * Checks a virtualization setting; only the exact, case-sensitive strings "enabled" and "disabled"
 * pass, and null throws.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;

namespace RepackageMsix.IPackage.Com5
{
    public static class Statics
    {
        public static Boolean Validate_Virtualization_String(string test)
        {
            if (test.Equals("enabled")) return true;
            if (test.Equals("disabled")) return true;
            return false;
        }

    }
}
