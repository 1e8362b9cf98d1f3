/*
 * Holds the wincap namespace URI and prefix that Capability.CreateNode registers; URI is an
 * upper-cased copy made at type initialization.
 */
using System;

namespace RepackageMsix.IPackage.Wincap
{
	public static class DeclareNameSpace
	{

		// xmlns:wincap="http://schemas.microsoft.com/appx/manifest/foundation/windows10/windowscapabilities"
		public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/windowscapabilities";
		public static string URI = uri.ToUpper();
		public static string prefix = "wincap";
	}
}
