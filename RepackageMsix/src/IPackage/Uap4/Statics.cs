using System.Text.RegularExpressions;

namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// String validators for uap4 manifest values; the enumerated checks are case-sensitive and
	/// throw on null.
	/// </summary>
	public static class Statics
	{
		/// <summary>
		/// Checks to see if the string is a valid 'CustomCapability_String'.
		/// </summary>
		/// <param name="test"></param>
		/// <returns></returns>
		public static bool Validate_CustomCapability(string test)
		{
			// Null fails here before any length check; other validators in this class do not guard
			// against null.
			if (test == null)
				return false;
			// Length must be 15 to 255 characters inclusive.
			if (test.Length < 15 || test.Length > 255)
				return false;
			if (GeneralTypes.Statics.Validate_NonEmpty_String(test) == false)
				return false;

			// The pattern is unanchored, so a match anywhere in the string passes, for example
			// "abc_1234567890abc" and "!!Name_abcdefghk1234xyz".
			Regex NameMatch = new Regex("[A-Za-z0-9][-_.A-Za-z0-9]*_[a-hjkmnp-z0-9]{13}");
			if (NameMatch.IsMatch(test) == true)
				return true;

			return false;
		}
		
		/// <summary>
		/// Validate a 'KindValue_String' by checking for a list of specified values.
		/// </summary>
		/// <param name="test"></param>
		/// <returns></returns>
		public static bool Validate_KindValue_String(string test)
		{
			// searchfolder, webhistory, folder, feed, communication, program, document, calendar, game, link, video, contact, email, journal, note, instantmessage, or unknown.
			if (test.Equals("searchfolder") == true)
				return true;
			// Exact ordinal match; "Folder" or " folder" is rejected.
			if (test.Equals("webhistory") == true)
				return true;
			if (test.Equals("folder") == true)
				return true;
			if (test.Equals("feed") == true)
				return true;
			if (test.Equals("communication") == true)
				return true;
			if (test.Equals("program") == true)
				return true;
			if (test.Equals("document") == true)
				return true;
			if (test.Equals("calendar") == true)
				return true;
			if (test.Equals("game") == true)
				return true;
			if (test.Equals("link") == true)
				return true;
			if (test.Equals("video") == true)
				return true;
			if (test.Equals("contact") == true)
				return true;
			if (test.Equals("email") == true)
				return true;
			if (test.Equals("journal") == true)
				return true;
			if (test.Equals("note") == true)
				return true;
			if (test.Equals("instantmessage") == true)
				return true;
			if (test.Equals("unknown") == true)
				return true;

			return false;
		}

		/// <summary>
		/// Validate a 'LoopbackAccessDirection_String' by checking for a list of specified values.
		/// </summary>
		/// <param name="test"></param>
		/// <returns></returns>
		public static bool Validate_LoopbackAccessDirection_String(string test)
		{
			// Valid attributes are in and out.
			if (test.Equals("in") == true)
				return true;
			// Only these two lowercase values pass; "In" or "OUT" fail.
			if (test.Equals("out") == true)
				return true;

			return false;
		}

		/// <summary>
		/// Validate a 'MediaCodecCategory_String' by checking for a list of specified values.
		/// </summary>
		/// <param name="test"></param>
		/// <returns></returns>
		public static bool Validate_MediaCodecCategory_String(string test)
		{
			// audioDecoder, audioEncoder, videoDecoder, or videoEncoder
			if (test.Equals("audioDecoder") == true)
				return true;
			// Matching is case-sensitive, so the camel case must match exactly, for example
			// "audioencoder" fails.
			if (test.Equals("audioEncoder") == true)
				return true;
			if (test.Equals("videoDecoder") == true)
				return true;
			if (test.Equals("videoEncoder") == true)
				return true;

			return false;
		}
	}
}
