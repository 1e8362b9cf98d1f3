/*
 * Holds the wincap3 namespace URI and prefix; URI is the upper-cased form, computed once from uri
 * when the class initializes.
 */
using System;

namespace RepackageMsix.IPackage.Wincap3
{
	public static class DeclareNameSpace
	{

		// xmlns:wincap3="http://schemas.microsoft.com/appx/manifest/foundation/windows10/windowscapabilities/3"
		public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/windowscapabilities/3";
		public static string URI = uri.ToUpper();
		public static string prefix = "wincap3";
	}
}
