/*
 * Holds the XML namespace URI, an uppercased copy, and the rescap6 prefix.
 */
namespace RepackageMsix.IPackage.Rescap6
{
	public static class DeclareNameSpace
	{
		public static string uri = "http://schemas.microsoft.com/appx/manifest/foundation/windows10/restrictedcapabilities/6";
		public static string URI = uri.ToUpper();
		public static string prefix = "rescap6";
	}
}
