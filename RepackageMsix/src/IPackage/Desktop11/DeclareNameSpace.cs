/*
 * Holds the URI and prefix for the desktop11 manifest namespace; URI is the same string in upper
 * case.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap10;
using RepackageMsix.IPackage.Uap16;
using RepackageMsix.Statics;
using System;

namespace RepackageMsix.IPackage.Desktop11
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/desktop/windows10/11";
        public static string URI = uri.ToUpper();
        public static string prefix = "desktop11";
    }
}
