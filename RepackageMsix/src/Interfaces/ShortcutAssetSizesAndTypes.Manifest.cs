/*
 * Holds two asset-size indexes and one shortcut classification. LogoAssetSizes and
 * SplashAssetSizes both run 0 to 4 over the same scales (100, 125, 150, 200 and 400), so one index
 * picks the same scale in either enum.
 */
namespace RepackageMsix.Interfaces
{
    public enum LogoAssetSizes
    {
        Square50x50_100 = 0,           // Square50x50Logo.scale-100.png
        /// <summary>
        /// 50 times 1.25 is 62.5, listed here as 63.
        /// </summary>
        Square63x63_125 = 1,           // Square63x63Logo.scale-125.png
        Square75x75_150 = 2,           // Square75x75Logo.scale-150.png
        Square100x100_200 = 3,         // Square100x100Logo.scale-200.png
        Square150x150_400 = 4,         // Square150x150Logo.scale-400.png
    }

    public enum SplashAssetSizes
    {
        /// <summary>
        /// Each splash size is 620x300 times the scale, so index 2 at scale 150 gives 930x450 and
        /// index 4 at scale 400 gives 2480x1200.
        /// </summary>
        Splash620x300 = 0,            // SplashScreen.scale-100.png
        Splash775x375 = 1,            // SplashScreen.scale-125.png
        Splash930x450 = 2,            // SplashScreen.scale-150.png
        Splash1240x600 = 3,           // SplashScreen.scale-200.png
        Splash2480x1200 = 4,          // SplashScreen.scale-400.png
    }

    /// <summary>
    /// Lnk at 0 is the default for an unset value, and Other at 6 is the last member.
    /// </summary>
    public enum StartMenuItemType
    {
        Lnk = 0,
        LnkWithAdv = 1,
        Url = 2,
        Website = 3,
        LnkToUrl = 4,
        LnkToWebsite = 5,
        Other = 6
    }
}
