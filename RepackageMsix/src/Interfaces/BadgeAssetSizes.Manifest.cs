/*
 * Indexes five badge image sizes from 0 to 4 in ascending pixel size, and each member comment
 * gives the unplated target-size file name for that size.
 */
namespace RepackageMsix.Interfaces
{
    public enum BadgeAssetSizes
    {
        Square24x24 = 0,                // Square24x24Logo.targetsize-24_altform-unplated.png
        Square30x30 = 1,                // Square30x30Logo.targetsize-30_altform-unplated.png
        Square36x36 = 2,                // Square36x36Logo.targetsize-36_altform-unplated.png
        Square48x48 = 3,                // Square48x48Logo.targetsize-48_altform-unplated.png
        Square96x96 = 4,                // Square96x96Logo.targetsize-96_altform-unplated.png
    }
}
