/*
 * Indexes the small, medium, wide and large tile images, each enum running 0 to 4 over scales 100,
 * 125, 150, 200 and 400, so the same index selects the same scale in all four.
 */
namespace RepackageMsix.Interfaces
{
    public enum TileAssetSmallSizes
    {
        Square71x71_100 = 0,       // Square71x71Logo.scale-100.png
        /// <summary>
        /// Small sizes are 71 times the scale, rounded up when fractional; for example, scale 125
        /// gives 88.75, listed as 89, and scale 150 gives 106.5, listed as 107.
        /// </summary>
        Square89x89_125 = 1,       // Square89x89Logo.scale-125.png
        Square107x107_150 = 2,     // Square107x107Logo.scale-150.png
        Square142x142_200 = 3,     // Square142x142Logo.scale-200.png
        Square284x284_400 = 4      // Square284x284Logo.scale-400.png
    }

    public enum TileAssetMediumSizes
    {
        /// <summary>
        /// At scale 100 the medium tile is 150x150, and index 1 at scale 125 gives 187.5, listed as
        /// 188.
        /// </summary>
        Square150x150_100 = 0,     // Square150x150Logo.scale-100.png
        Square188x188_125 = 1,     // Square188x188Logo.scale-125.png
        Square225x225_150 = 2,     // Square225x225Logo.scale-150.png
        Square300x300_200 = 3,     // Square300x300Logo.scale-200.png
        Square450x450_400 = 4      // Square450x450Logo.scale-400.png
    }

    public enum TileAssetWideSizes
    {
        /// <summary>
        /// At scale 125, 310x150 becomes 387.5x187.5, listed as 388x188.
        /// </summary>
        Wide310x150_100 = 0,       // Wide310x150Logo.scale-100.png
        Wide388x188_125 = 1,       // Wide388x188Logo.scale-125.png
        Wide465x225_150 = 2,       // Wide465x225Logo.scale-150.png
        Wide620x300_200 = 3,       // Wide620x300Logo.scale-200.png
        Wide1240x450_400 = 4       // Wide1240x450Logo.scale-400.png
    }

    public enum TileAssetLargeSizes
    {
        /// <summary>
        /// Large sizes are 310 times the scale, so scale 150 gives 465 and scale 400 gives 1240.
        /// </summary>
        Square310x310_100 = 0,    // LargeTile.scale-100.png
        Square388x388_125 = 1,    // LargeTile.scale-125.png
        Square465x465_150 = 2,    // LargeTile.scale-150.png
        Square620x620_200 = 3,    // LargeTile.scale-200.png
        Square1240x1240_400 = 4   // LargeTile.scale-400.png
    }
}
