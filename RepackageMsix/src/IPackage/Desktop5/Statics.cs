/*
 * Checks ItemType's Type value: a non-empty string of at most 64 characters that is a directory
 * keyword or a file-type pattern.
 */
using System.Text.RegularExpressions;

namespace RepackageMsix.IPackage.Desktop5
{
   public class Statics
   {
      #region Validation Functions
      public static bool Validate_FileTypeOrStarWithDirectory_String(string test)
      {
         if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test) == false) { return (false); }

         if (test.Length > 64) { return (false); }
         if (test.Equals("Directory")) { return (true); }
         if (test.Equals("Directory\\Background")) { return (true); }

         // The pattern is unanchored, so "*", ".txt" and "a.txt" all pass.
         Regex validFileType = new Regex(@"(\*|(\.[^.\\]+))");
         if (validFileType.IsMatch(test) == true) { return (true); }

         return (false);
      }
      #endregion Validation Functions
   }
}
