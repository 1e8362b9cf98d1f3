/*
 * Holds the second Windows capabilities namespace URI, an upper-case copy computed at type
 * initialization, and its prefix.
 */
namespace RepackageMsix.IPackage.Wincap2
{
    //*****************************************************
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/windowscapabilities/2";

        public static string URI = uri.ToUpper ();

        public static string prefix = "wincap2";
    }

    //*****************************************************
}
