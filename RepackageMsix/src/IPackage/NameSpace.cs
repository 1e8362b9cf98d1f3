/*
 * Pairs an XML namespace prefix (Key) with its URI (Value).
 */
namespace RepackageMsix.IPackage
{
	public class NameSpace
	{
		public	string			Key				{ get; set; }
		public	string			Value			{ get; set; }
	}
}
