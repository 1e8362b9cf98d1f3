/*
 * Validators for desktop9 ExtensionHandler values. The type must be non-null, pass
 * Validate_NonEmpty_String and be 1 to 64 characters long; the CLSID must be non-null and pass
 * Validate_GUID_String.
 */
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop9
{
    public class Statics
    {
        //ExtensionHandlerType
        public static bool Validate_ExtensionHandlerType_String(string test) //SUCCESS if returns true
        {
            if (test == null)
                return false;
            if (!global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test))
                return false;
            {
                // A 65-character type fails; a 64-character one passes.
                if (test.Length < 1 || test.Length > 64)
                    return false;
            }
            return true;
        }
        //ExtensionHandlerClsid
        public static bool Validate_ExtensionHandlerClsid_String(string test) //SUCCESS if returns true
        {
            if (test == null)
                return false;
            if (!global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(test))
                return false;
            return true;
        }
    }
}
