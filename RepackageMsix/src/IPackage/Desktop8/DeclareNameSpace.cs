/*
 * Holds the desktop8 manifest namespace URI, an upper-cased copy of it, and its prefix.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/8";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop8";
    }
}//Namespace
