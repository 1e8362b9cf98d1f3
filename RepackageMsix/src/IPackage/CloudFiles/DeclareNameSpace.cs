/*
 * Holds the cloudfiles manifest namespace URI, its upper-case form computed once at type
 * initialization, and the prefix used when that namespace is declared.
 */
using System;

namespace RepackageMsix.IPackage.CloudFiles
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/cloudfiles/windows10";
        public static string URI = uri.ToUpper();
        public static string prefix = "cloudfiles";
    }//class
}//namespace
