using System;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Iot2
{
	/// <summary>
	/// Second iot schema namespace, kept separate from the first because the uri differs.
	/// </summary>
	public static class DeclareNameSpace
	{
		public static string	uri = @"http://schemas.microsoft.com/appx/manifest/iot/windows10/2";
		public static string	URI = uri.ToUpper();
		public static string	prefix = @"iot2";
	} // end of class DeclareNameSpace
} // end of namespace
