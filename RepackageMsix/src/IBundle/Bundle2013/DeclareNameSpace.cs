/*
 * Holds the 2013 bundle namespace URI, an upper-cased copy, and prefix "b".
 */
namespace RepackageMsix.IBundle.Bundle2013
{
    public static class DeclareNameSpace
    {
        public static string uri = @"http://schemas.microsoft.com/appx/2013/bundle";
        public static string URI = uri.ToUpper();
        public static string prefix = "b";
    }
}
