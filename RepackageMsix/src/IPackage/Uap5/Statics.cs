/*
 * Adds to the shared validators a case-sensitive check accepting exactly two identity type values.
 */
namespace RepackageMsix.IPackage.Uap5
{
    public class Statics : GeneralTypes.Statics
    {
        public static bool Validate_IdentityType_String(string test)
        {
            if (test.Equals("activateAsPackage")) return true;
            if (test.Equals("activateAsActivator")) return true;
            return false;
        }
    }
}
