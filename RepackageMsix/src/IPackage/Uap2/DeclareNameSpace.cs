/*
 * Holds the uap2 namespace URI, its upper-case form and the prefix uap2 that the uap2 classes
 * declare and match.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;

namespace RepackageMsix.IPackage.Uap2
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/2";
        public static string URI = uri.ToUpper();
        public static string prefix = "uap2";
    }
}
