/*
 * Holds the build namespace URI, an upper-cased copy of it, and the prefix "build".
 */
namespace RepackageMsix.IPackage.Build
{
    static public class DeclareNameSpace
    {
        static public string uri = "http://schemas.microsoft.com/developer/appx/2015/build";
        static public string URI = uri.ToUpper();
        static public string prefix = "build";
    }
}
