/*
 * Indexes twenty variants of the 44x44 app icon: five scaled sizes at 0 to 4, then three blocks of
 * five target sizes (16, 24, 32, 48 and 256 pixels) in plain, unplated and light unplated forms.
 * Each block starts at a multiple of five, so the block start plus the size position gives the
 * member; for example, 10 plus 3 is Unplated48x48 and 15 plus 4 is LightUnplated256x256.
 */
namespace RepackageMsix.Interfaces
{
    public enum TileAppSizes
    {
        /// <summary>
        /// Scaled sizes are 44 times the scale factor, so scale 125 gives 55 and scale 400 gives
        /// 176.
        /// </summary>
        Square44x44_100 = 0,        // Square44x44Logo.scale-100.png
        Square55x55_125 = 1,        // Square55x55Logo.scale-125.png
        Square66x66_150 = 2,        // Square66x66Logo.scale-150.png
        Square88x88_200 = 3,        // Square88x88Logo.scale-200.png
        Square176x176_400 = 4,      // Square176x176Logo.scale-400.png
        /// <summary>
        /// Target sizes stay fixed in pixels instead of scaling, and this plain block runs from 5
        /// to 9.
        /// </summary>
        Target16x16 = 5,            // Square44x44Logo.targetsize-16.png
        Target24x24 = 6,            // Square44x44Logo.targetsize-24.png
        Target32x32 = 7,            // Square44x44Logo.targetsize-32.png
        Target48x48 = 8,            // Square44x44Logo.targetsize-48.png
        Target256x256 = 9,          // Square44x44Logo.targetsize-256.png
        Unplated16x16 = 10,         // Square44x44Logo.targetsize-16_altform-unplated.png
        Unplated24x24 = 11,         // Square44x44Logo.targetsize-24_altform-unplated.png
        Unplated32x32 = 12,         // Square44x44Logo.targetsize-32_altform-unplated.png
        Unplated48x48 = 13,         // Square44x44Logo.targetsize-48_altform-unplated.png
        Unplated256x256 = 14,       // Square44x44Logo.targetsize-256_altform-unplated.png
        LightUnplated16x16 = 15,    // Square44x44Logo.targetsize-16_altform-lightunplated.png
        LightUnplated24x24 = 16,    // Square44x44Logo.targetsize-24_altform-lightunplated.png
        LightUnplated32x32 = 17,    // Square44x44Logo.targetsize-32_altform-lightunplated.png
        LightUnplated48x48 = 18,    // Square44x44Logo.targetsize-48_altform-lightunplated.png
        LightUnplated256x256 = 19,  // Square44x44Logo.targetsize-256_altform-lightunplated.png
    }
}
