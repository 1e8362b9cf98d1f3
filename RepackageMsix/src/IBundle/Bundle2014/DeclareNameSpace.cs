/*
 * Holds the bundle namespace URI, an upper-cased copy of it, and the prefix "b2".
 */
using System;

namespace RepackageMsix.IBundle.Bundle2014
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/2014/bundle";
        public static string URI = uri.ToUpper();
        public static string prefix = "b2";
    }
}
