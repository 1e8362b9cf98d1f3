/*
 * AppAssets pairs an application name with its AssetGroup, a visual group and a background colour.
 * It also exposes derived properties that a WPF view can bind to directly.
 */
using RepackageMsix.Statics;
using System.Windows;

namespace RepackageMsix.Interfaces
{
    public class AppAssets
    {
        public string? Application { get; set; }
        public AssetGroup? AppAssetGroup { get; set; }
        public string? VisualGroup { get; set; }
        public string? BackgroundColor { get; set; }


        /// <summary>
        /// A null or empty colour is shown as "Transparent", a colour name WPF recognises.
        /// </summary>
        public string DisplayBackgroundColor
        {
            get
            {
                if ((BackgroundColor != null) && (BackgroundColor.Length > 0))
                    return BackgroundColor;

                return "Transparent";
            }
        }

        /// <summary>
        /// True only when VisualGroup holds at least one character.
        /// </summary>
        public bool IsVisualGroupVisible
        {
            get
            {
                if ((VisualGroup != null) && (VisualGroup.Length > 0))
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Returns Collapsed rather than Hidden, so an absent visual group takes up no layout
        /// space.
        /// </summary>
        public Visibility Visibility_ForVisualGroupVisible
        {
            get
            {
                if (IsVisualGroupVisible)
                    return Visibility.Visible;

                return Visibility.Collapsed;
            }

        }
    }
}
