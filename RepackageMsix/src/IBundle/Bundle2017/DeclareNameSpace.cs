/*
 * Holds the namespace URI and prefix of the 2017 bundle schema. URI is an upper-cased copy of uri,
 * set when the type initializes. This works because static initializers run in text order.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;

namespace RepackageMsix.IBundle.Bundle2017
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/2017/bundle";
        public static string URI = uri.ToUpper();
        public static string prefix = "b4";

    }
}
