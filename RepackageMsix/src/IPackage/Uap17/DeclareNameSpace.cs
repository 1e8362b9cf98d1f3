/*
 * Holds the uap17 namespace URI, an upper-cased copy of it, and the uap17 prefix.
 */
using System;

namespace RepackageMsix.IPackage.Uap17
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/17";
        public static string URI = uri.ToUpper();
        public static string prefix = "uap17";
    }
}
