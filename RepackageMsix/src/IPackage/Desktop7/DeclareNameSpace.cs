/*
 * Holds the desktop7 manifest namespace URI, an upper-cased copy, and its prefix.
 */
namespace RepackageMsix.IPackage.Desktop7
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/7";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop7";
    }

}
