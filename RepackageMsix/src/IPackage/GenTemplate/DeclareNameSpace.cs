/*
 * Static genTemplate namespace values. URI is derived from uri, so uri must stay declared first.
 */
using System;

namespace RepackageMsix.IPackage.GenTemplate
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/developer/templatestudio";
        public static string URI = uri.ToUpper();
        public static string prefix = "genTemplate";
    }
}
