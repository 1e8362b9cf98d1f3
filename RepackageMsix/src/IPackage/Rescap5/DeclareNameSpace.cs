/*
 * Holds the XML namespace URI, an uppercased copy, and the rescap5 prefix.
 */
namespace RepackageMsix.IPackage.Rescap5
{
	public static class DeclareNameSpace
	{
		public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/5";
		public static string URI = uri.ToUpper();
		public static string prefix = "rescap5";
	}
}
