/*
 * Holds the com5 manifest namespace URI, an upper-case copy of it, and its prefix.
 */
using System;

namespace RepackageMsix.IPackage.Com5
{  // http://schemas.microsoft.com/appx/manifest/com/windows10/5
    public static class DeclareNameSpace
    {
        // <DeclareNameSpace>
        public static string uri = "http://schemas.microsoft.com/appx/manifest/com/windows10/5";
        /// <summary>
        /// Computed once from uri when the class is initialized; later changes to uri do not update
        /// it.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "com5";
        // </DeclareNameSpace>
    }
}
