/*
 * Collects the package's image assets as the manifest names them. The constructor walks the
 * Properties logo and each application's visual elements. It calls Group to turn each manifest
 * path into every ingredient file that shares its stem and extension. Group relies on the
 * Ingredients held in _ingredients and calls ReadPngSize on each hit to record pixel dimensions.
 * Each application gets one group holding its 44x44 and 150x150 logos, while the badge and splash
 * groups come from the first application naming them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;

namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// The image assets the manifest names, each with every qualified variant in the package
    /// ("Assets\Logo.png" also finds "Assets\Logo.scale-200.png"): the package logo, each
    /// application's logos, and the badge and splash images of the first application that has them.
    /// </summary>
    public class IAssets
    {
        public AssetGroup LogoGroup { get; set; }
        public AssetGroup BadgeGroup { get; set; }
        public AssetGroup SplashGroup { get; set; }
        public List<AppAssets> AppList { get; set; } = new List<AppAssets>();

        Ingredients _ingredients;

        public IAssets(Ingredients ingredients, AppXManifest manifest)
        {
            _ingredients = ingredients;
            IPackage.IPackage pkg = manifest?.IManifestPackage;
            // Without a manifest package nothing is collected and every group stays null.
            if (pkg == null) return;
            LogoGroup = Group(pkg.man_Properties?.Logo);
            if (pkg.man_Applications == null) return;
            foreach (IPackage.Foundation.Application app in pkg.man_Applications.ApplicationsList)
            {
                IPackage.Uap.VisualElementsChoice ve = app.Uap_VisualElementsChoice ?? app.Uap3_VisualElementsChoice?.Uap_VisualElementsChoice;
                if (ve == null) continue;
                // The 150x150 variants are appended to the 44x44 group so one group holds both
                // logos; an app without a 44x44 logo still gets a group.
                AssetGroup group = Group(ve.Square44x44Logo) ?? new AssetGroup();
                AssetGroup group150 = Group(ve.Square150x150Logo);
                if (group150 != null) group.AssetList.AddRange(group150.AssetList);
                AppList.Add(new AppAssets { Application = app.Id, AppAssetGroup = group, VisualGroup = app.Uap3_VisualElementsChoice?.VisualGroup, BackgroundColor = ve.BackgroundColor });
                // ??= fixes these on the first application whose path is non-empty, even when no
                // files match and the group is empty.
                BadgeGroup ??= Group(ve.LockScreen?.BadgeLogo);
                SplashGroup ??= Group(ve.SplashScreen?.Image);
            }
        }

        /// <summary>The variants of one manifest image, or null when the manifest names none.</summary>
        private AssetGroup Group(string packagePath)
        {
            if (string.IsNullOrEmpty(packagePath) || _ingredients == null) return null;
            string name = packagePath.Replace('/', '\\');
            // Example: "Assets/Logo.png" becomes Assets\Logo.png with stem Assets\Logo.
            string stem = name.Substring(0, name.Length - Path.GetExtension(name).Length);
            AssetGroup group = new AssetGroup();
            foreach (Ingredient ing in _ingredients.IngredientList)
            {
                if (!ing.PackageName.StartsWith(stem, StringComparison.OrdinalIgnoreCase) ||
                    !Path.GetExtension(ing.PackageName).Equals(Path.GetExtension(name), StringComparison.OrdinalIgnoreCase))
                    continue;
                // The text between stem and extension: ".scale-200" for Assets\Logo.scale-200.png,
                // empty for Assets\Logo.png, "Wide" for Assets\LogoWide.png.
                string qualifiers = ing.PackageName.Substring(stem.Length, ing.PackageName.Length - stem.Length - Path.GetExtension(name).Length);
                // Qualifiers must begin with a dot, which rejects a file such as
                // Assets\LogoWide.png that only shares a prefix with the stem.
                if (qualifiers.Length > 0 && !qualifiers.StartsWith(".")) continue;
                Asset asset = new Asset { package_filename = ing.PackageName, source_filename = ing.SourceName };
                Match scale = Regex.Match(qualifiers, @"scale-(\d+)", RegexOptions.IgnoreCase);
                // ".scale-200" gives 200, no qualifiers gives 100, and qualifiers without a scale,
                // such as ".targetsize-24", give 0.
                asset.scale = scale.Success ? int.Parse(scale.Groups[1].Value) : (qualifiers.Length > 0 ? 0 : 100);
                ReadPngSize(asset);
                group.AssetList.Add(asset);
            }
            return group;
        }

        /// <summary>Width and height from a PNG's IHDR chunk; other files keep 0.</summary>
        private static void ReadPngSize(Asset asset)
        {
            try
            {
                byte[] head = new byte[24];
                using (FileStream fs = File.OpenRead(asset.source_filename))
                {
                    // Bytes 1 to 3 of the PNG signature spell PNG; a shorter or non-PNG file
                    // returns with width and height left unchanged.
                    if (fs.Read(head, 0, 24) < 24 || head[1] != 'P' || head[2] != 'N' || head[3] != 'G') return;
                }
                // IHDR data starts at offset 16, after the 8-byte signature and the chunk's length
                // and type fields; width and height are 4-byte big-endian values.
                asset.width = (head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19];
                asset.height = (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23];
            }
            catch { }
        }
    }
}
