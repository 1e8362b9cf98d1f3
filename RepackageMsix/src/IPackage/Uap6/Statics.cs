/*
 * Validation helpers for uap6 values: empty or file-name checks, and regex checks for three
 * comma-separated numbers.
 */
using System;
using System.Text.RegularExpressions;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap6
{
    using IPackage = global::RepackageMsix.IPackage;
	public class Statics
	{
		// Validation statics
		public bool Validate_Empty_String(string test)
		{
			// Reads Length directly, so test must not be null.
			if (test.Length == 0)
			{
				return true;
			}
			return false;
		}
		public bool Validate_FileNameOrEmpty_String(string test)
		{
			if (Validate_Empty_String(test)) return true;
			if (IPackage.GeneralTypes.Statics.Validate_FileName_String(test)) return true;
			return false;
		}



		public static bool Validate_Vector3_String(string test)
		{
			if (!IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test)) return false;

			// value regex is (-)?x.y,(-)?x.y,(-)?x.y
			Regex re = new Regex(@"\-?[0-9]*\.?[0-9]+,\-?[0-9]*\.?[0-9]+,\-?[0-9]*\.?[0-9]+");

			// For example, "-1.5,0,.25" matches: each part is an optional minus, optional digits
			// and dot, then at least one digit.
			if (re.IsMatch(test)) return true;

			return false;
		}
		public static bool Validate_Vector3PositiveOrAuto_String(string test)
		{
			if (!IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(test)) return false;
			// Exact, case-sensitive match.
			if (test.Equals("Auto")) return true;

			Regex re = new Regex(@"([1-9][0-9]*(\.[0-9]+)?|[0-9]*\.[0-9]*[1-9]),([1-9][0-9]*(\.[0-9]+)?|[0-9]*\.[0-9]*[1-9]),([1-9][0-9]*(\.[0-9]+)?|[0-9]*\.[0-9]*[1-9])"); // positive numbers "x.y,x.y,x.y"

			// Each part must be above zero: "1,0.5,2" matches, while a part of "0" matches neither
			// alternative.
			if (re.IsMatch(test)) return true;

			return false;
		}

	}
}
