/*
 * Holds the uap6 namespace URI, an uppercase copy of it, and the uap6 prefix.
 */
using System;

namespace RepackageMsix.IPackage.Uap6
{
	public static class DeclareNameSpace
	{
		public static String uri = @"http://schemas.microsoft.com/appx/manifest/uap/windows10/6";
		public static String URI = uri.ToUpper();

		public static String prefix = "uap6";
	}
}
