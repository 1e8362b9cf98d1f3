using System;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix
{
	public class SplitFilePathAndArguments
	{
		public string FilePath { get; set; }
		public string Arguments { get; set; }

		public SplitFilePathAndArguments(string inputString)
		{

			if (inputString != null)
			{
				if (inputString[0] == '"' || inputString[0] == '“')
				{
					// The closing quote is searched for as the match of the character that opened, so a
					// string that opens with a curly left quote must close with a curly right quote.
					// Without a closing quote the path runs to the end of the string. For example,
					// in "\"C:\a b.exe\" /x" the closing quote is at 11, so the path is chars
					// 1..10.
					int endOfQuote = inputString.IndexOf(inputString[0] == '“' ? '”' : '"', 1);
					if (endOfQuote < 0)
					{
						endOfQuote = inputString.Length;
					}
					FilePath = ConvertRegistryRelativeToVFSRelativeFilePath(inputString.Substring(1, endOfQuote - 1));
					if (inputString.Length > endOfQuote)
					{
						Arguments = inputString.Substring(endOfQuote + 1);
						Arguments = Arguments.TrimStart();
					}
				}
				else
				{
					// First trim left
					FilePath = inputString.TrimStart();

					// Find occurance of first space.
					int firstSpace = FilePath.IndexOf(' ');
					// Find position of .exe
					int exeDot = FilePath.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
					int dllDot = FilePath.IndexOf(".dll", StringComparison.OrdinalIgnoreCase);

					// When ".dll" comes before any ".exe", nothing is split: FilePath stays the
					// trimmed input and Arguments stays null.
					if ((exeDot >= 0) || (dllDot >= 0))
					{
						if ((exeDot >= 0) && ((dllDot < 0) || exeDot < dllDot))
						{
							if (FilePath.Length > (exeDot + 3))
							{
								// exeDot + 3 + 1 is the index just past ".exe". For "C:\a.exe /s",
								// exeDot is 4, so the path is "C:\a.exe" (8 chars) and the
								// arguments are "/s" after trimming.
								Arguments = FilePath.Substring(exeDot + 3 + 1);
								Arguments = Arguments.TrimStart();
								FilePath = ConvertRegistryRelativeToVFSRelativeFilePath(FilePath.Substring(0, exeDot + 3 + 1));
							}
						}
					}
					else
					{
						// Without ".exe" or ".dll" anywhere, the text before the first space is
						// checked as an executable name.
						if (firstSpace >= 0)
						{
							// Must parse onwards
							if (FilePath.Substring(0, firstSpace).ToLower().EndsWith(".exe"))
							{
								Arguments = FilePath.Substring(firstSpace + 1);
								Arguments = Arguments.TrimStart();
								FilePath = ConvertRegistryRelativeToVFSRelativeFilePath(FilePath.Substring(0, firstSpace));
							}
							else
							{
								Arguments = null;
							}
						}
						else
						{
							Arguments = null;
						}

					}
				}

			}
			else
			{
				FilePath = null;
				Arguments = null;
			}

		}
	}
}
