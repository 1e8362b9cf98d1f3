/*
 * Holds the uap4 manifest namespace URI, an upper-cased copy, and prefix.
 */
namespace RepackageMsix.IPackage.Uap4
{
	public static class DeclareNameSpace
	{
		public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/4";
		public static string URI = uri.ToUpper();
		public static string prefix = "uap4";
	}
}
