/*
 * Adds to the general validators a check that accepts only the exact, case-sensitive strings
 * enabled and disabled for virtualization.
 */
namespace RepackageMsix.IPackage.Com4
{
    public class Statics : GeneralTypes.Statics
    {
        public static bool Validate_Virtualization_String(string test)
        {
            if (test.Equals("enabled"))
            {
                return true;
            }
            if (test.Equals("disabled"))
            {
                return true;
            }
            return false;
        }
    }
}
