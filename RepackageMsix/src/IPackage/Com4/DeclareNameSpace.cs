/*
 * Supplies the com4 prefix and namespace URI, with an upper-cased copy, for writing elements.
 */
namespace RepackageMsix.IPackage.Com4
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/com/windows10/4";
        public static string URI = uri.ToUpper();
        public static string prefix = "com4";
    }
}
