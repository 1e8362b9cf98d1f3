/*
 * Holds the uap15 manifest namespace URI, an upper-cased copy of it, and the prefix paired with
 * it.
 */
using RepackageMsix.Statics;
using System;

namespace RepackageMsix.IPackage.Uap15
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/15";
        public static string URI = uri.ToUpper();
        public static string prefix = "uap15";
    }
}
