/*
 * Holds the uap namespace URI, an upper-case copy of it, and the prefix the manifest classes use.
 */
namespace RepackageMsix.IPackage.Uap
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10";
        public static string URI = uri.ToUpper();
        public static string prefix = "uap";
    }
}
