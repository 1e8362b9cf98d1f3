/*
 * Extends the general Statics with the case-sensitive Property check that accepts only fullDetails
 * and previewDetails.
 */
namespace RepackageMsix.IPackage.Desktop3
{
    public class Statics : GeneralTypes.Statics
    {
        public static bool Validate_Property_String(string test)
        {
            if (test.Equals("fullDetails"))
                return true;

            if (test.Equals("previewDetails"))
                return true;

            return false;
        }
    }
}
