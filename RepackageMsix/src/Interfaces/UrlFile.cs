/*
 * Loads an internet shortcut file into a target URL and icon location. The shortcut is first read
 * through the Windows Script Host shortcut object. If that gives no target, the file is parsed as
 * INI-style text instead. Each read resets the earlier result, and any exception makes the read
 * return false.
 */
using IWshRuntimeLibrary;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;

namespace RepackageMsix.Interfaces
{
	public class UrlFile
	{
		string _OriginalFileName;
		public string TargetPath {  get; set; }
		public string TargetArguments { get; set; }
		public string IconLocation { get; set; }


		public UrlFile()
		{
			Clear();
		}

		public void Clear()
		{
			_OriginalFileName = null;
			TargetPath = null;
			TargetArguments = null;
			IconLocation = null;
		}

		public bool ReadUrlFile(string filepath)
		{
			Clear();
			_OriginalFileName = filepath;

			try
			{
				IWshURLShortcut lpLnk = StaticClass.ReadUrlFile(filepath);
				if(lpLnk != null)
				{
					TargetPath = lpLnk.TargetPath;
					// Clear has just set IconLocation to null, so this always assigns the default
					// browser icon once the shortcut object loads.
					if(IconLocation == null)
					{
						IconLocation = StaticClass.GetDefaultBrowserIcon();
					}
				}
				// An empty target from the shortcut object falls back to text parsing, where an
				// IconFile entry replaces the browser icon.
				if(TargetPath == null || TargetPath.Length == 0)
				{
					if(AlternateReadUrlFile(filepath))
					{
						return true;
					}
				}
				else
				{
					return true;
				}

				return false;
			}
			catch { return false; }
		}

		private bool AlternateReadUrlFile(string filepath)
		{
			try
			{
				Dictionary<string, Dictionary<string, string>> parsed = Parse(filepath);

				if(parsed.ContainsKey("InternetShortcut"))
				{
					Dictionary<string, string> content = parsed["InternetShortcut"];

					if(content.ContainsKey("URL"))
					{
						TargetPath = content["URL"];
					}

					if(content.ContainsKey("IconFile"))
					{
						IconLocation = content["IconFile"];
					}
				}

				// An empty URL value still counts as success, because only null is rejected.
				if(TargetPath == null)
				{
					return false;
				}

				return true;
			}
			catch { return false; }
		}

		private Dictionary<string, Dictionary<string, string>> Parse(string path)
		{
			// Sections and keys match case-insensitively, so "[internetshortcut]" and "url=" are
			// still found.
			var data = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
			string currentSection = null;

			foreach (var line in File.ReadAllLines(path))
			{
				var trimmed = line.Trim();

				if (trimmed.Length == 0)
				{
					continue;
				}
				if (trimmed.StartsWith("[") && trimmed.EndsWith("]"))
				{
					currentSection = trimmed.Substring(1, trimmed.Length - 2);
					if (!data.ContainsKey(currentSection))
					{
						data[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					}
				}
				else
				{
					int split = trimmed.IndexOf('=');
					// Lines with no '=' or an empty key are dropped, and so are pairs that come
					// before any section header; a repeated key keeps its last value.
					if (split > 0 && currentSection != null)
					{
						string key = trimmed.Substring(0, split);
						string value = trimmed.Substring(split + 1);
						data[currentSection][key] = value;
					}
				}
			}

			return data;
		}
	}
}
