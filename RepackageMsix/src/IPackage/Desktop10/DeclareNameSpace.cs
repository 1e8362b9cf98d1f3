/*
 * Holds the desktop10 namespace URI, an upper-case copy, and its prefix for manifest elements.
 */
namespace RepackageMsix.IPackage.Desktop10
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/10";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop10";
    }
}
