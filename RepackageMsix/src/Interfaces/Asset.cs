/*
 * Asset describes a single image asset: its package and source filenames, its pixel width and
 * height, a percentage scale that defaults to 100, and an image that is loaded lazily. The
 * DisplayScale property turns the integer scale into text for display, using 0 as the marker for
 * an invalid scale.
 */
using RepackageMsix.Statics;
using System;
using System.Windows;
using System.Windows.Media;

namespace RepackageMsix.Interfaces
{
    public class Asset
    {
        // Held as object so that the class loads where WPF is absent (Mono).
        private object _imagesource = null;

        public string? package_filename { get; set; }
        public string? source_filename { get; set; }
        public int width { get; set; }
        public int height { get; set; }
        public ImageSource? imagesource
        {
            get
            {
                // The first get loads the image from source_filename and caches it. If loading
                // throws, or if the cast fails, the getter returns null and the cache stays empty,
                // so the next get tries again.
                try
                {
                    if (_imagesource != null)
                        return (ImageSource)_imagesource;

                    _imagesource = StaticClass.GetImageSourceFromFile(source_filename);
                    return (ImageSource)_imagesource;
                }
                catch 
                {
                    return null;
                }
            }
            set
            {
                // Replaces the cached image. Setting null makes the next get reload it from
                // source_filename.
                _imagesource = value;
            }
        }
        public int scale { get; set; } = 100;

        /// <summary>
        /// return default string value if the display value is invalid (ie. 0)
        /// </summary>
        public string DisplayScale
        {
            get
            {
                // A scale of 0 marks an invalid value, such as one left by a failed parse in the
                // setter.
                if (scale == 0)
                    return "N/A";

                return scale.ToString();
            }
            set
            {
                try
                {
                    // Convert.ToInt32 turns "150" into 150 and null into 0. Text that is not a
                    // number, such as "abc", throws, and the catch block then stores 0, which is
                    // displayed as "N/A".
                    int convertScale = System.Convert.ToInt32(value);
                    scale = convertScale;
                }
                catch
                {
                    scale = 0;
                };
            }
        }






    }//Asset
}
