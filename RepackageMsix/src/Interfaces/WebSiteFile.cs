using System;
using System.Collections.Generic;
using System.IO;

namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// Class for reading IE style .web shortcuts
    /// </summary>
    public class WebSiteFile
    {
        /// <summary>
        /// Path to the original .web file
        /// </summary>
        private string _OriginalFileName;

        /// <summary>
        /// URL
        /// </summary>
        public string TargetPath { get; set; }

        /// <summary>
        /// IconFile
        /// </summary>
        public string IconLocation { get; set; }

        /// <summary>
        /// IconIndex
        /// </summary>
        public string IconIndex { get; set; }

        /// <summary>
        /// Title
        /// </summary>
        public string Title { get; set; }


        /// <summary>
        /// Returns a combined path to the tagetIcon <paramref name="IconLocation"/> .
        /// <paramref name="IconIndex"/>
        /// </summary>
        public string GetIndexedIconLocation
        {
            get
            {
                string retval = this.IconLocation;

                // "shell32.dll" with index "3" gives "shell32.dll,3"; with no location the result
                // is null even if an index exists.
                if (retval != null && this.IconIndex != null)
                {
                    retval += "," + this.IconIndex;
                }

                return retval;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="WebSiteFile"></see> class.
        /// </summary>
        public WebSiteFile()
        {
            this.Clear();
        }

        /// <summary>
        /// Clears all properties of the <see cref="WebSiteFile"></see> instance.
        /// </summary>
        public void Clear()
        {
            this._OriginalFileName = null;
            this.TargetPath = null;
            this.IconLocation = null;
            this.IconIndex = null;
            this.Title = null;
        }

        /// <summary>
        /// Reads an IE style .web file
        /// </summary>
        /// <param name="filepath">Path to the .web file to be read.</param>
        /// <returns>
        /// <b>True</b> if it was successful; otherwise <b>false.</b>
        /// </returns>
        public bool ReadWebSiteFile(string filepath)
        {
            // Clearing first keeps a failed read from leaving values of an earlier file behind.
            this.Clear();
            this._OriginalFileName = filepath;

            try
            {
                Dictionary<string, Dictionary<string, string>> attributes = this.Parse(filepath);
                
                if (attributes.ContainsKey("InternetShortcut"))
                {
                    Dictionary<string, string> webinfo = attributes["InternetShortcut"];

                    if (webinfo.ContainsKey("URL"))
                    {
                        this.TargetPath = webinfo["URL"];
                    }

                    if (webinfo.ContainsKey("Title"))
                    {
                        this.Title = webinfo["Title"];
                    }

                    if (webinfo.ContainsKey("IconFile"))
                    {
                        this.IconLocation = webinfo["IconFile"];
                    }

                    if (webinfo.ContainsKey("IconIndex"))
                    {
                        this.IconIndex = webinfo["IconIndex"];
                    }
                }

                // Only the URL decides success; Title and icon fields may be set even when this
                // returns false.
                return this.TargetPath != null;
            }
            catch
            {
                // Any read or parse error, such as a missing file, yields false with the fields
                // still cleared.
                return false;
            }
        }

        /// <summary>
        /// Builds a section-to-key map. Section and key lookups ignore case, so "url" in the file
        /// still matches "URL".
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> Parse(string path)
        {
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>(StringComparer.OrdinalIgnoreCase);
            string currentSection = null;

            foreach (string originalLine in File.ReadAllLines(path))
            {
                string line = originalLine.Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                // Section header: [SectionName]
                if (line.StartsWith("[") && line.EndsWith("]"))
                {
                    currentSection = line.Substring(1, line.Length - 2);
                    // A repeated section header reuses the existing map, so its keys merge with
                    // the earlier block.
                    if (!result.ContainsKey(currentSection))
                    {
                        result[currentSection] = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                    }
                    continue;
                }

                // Key=value pair
                int equalsIndex = line.IndexOf('=');
                // Lines before the first section header, and lines starting with '=', are ignored.
                if (equalsIndex > 0 && currentSection != null)
                {
                    string key = line.Substring(0, equalsIndex);
                    // Only the first '=' splits the line, so a URL query such as "a=1&b=2" stays
                    // whole in the value.
                    string value = line.Substring(equalsIndex + 1);
                    // A repeated key overwrites the earlier one, so the last occurrence wins.
                    result[currentSection][key] = value;
                }
            }

            return result;
        }

    }
}
