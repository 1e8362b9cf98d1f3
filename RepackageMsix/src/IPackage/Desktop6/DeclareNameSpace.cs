/*
 * Holds the desktop6 manifest namespace URI, an upper-cased copy, and the prefix used when
 * registering it.
 */
namespace RepackageMsix.IPackage.Desktop6
{
   public static class DeclareNameSpace
   {
      public static string uri = @"http://schemas.microsoft.com/appx/manifest/desktop/windows10/6";
      public static string URI = uri.ToUpper();
      public static string prefix = "desktop6";
   }
}
