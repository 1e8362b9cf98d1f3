/*
 * Describes one shell verb registered for a file extension or a ProgId and compares it with the
 * package manifest. The Get* properties split the stored command lines into executable path and
 * arguments, and turn the booleans into lowercase text for the XML output. The warn-brush
 * properties and their Why texts explain mismatches between the registry and the manifest, using
 * IsInManifest and IsInManifestAsDefault as set by other code. The classification properties
 * decide between file type and ProgId, with a non-null FromPid always meaning ProgId, and
 * GetSourceReference builds an XML attribute from that choice.
 */
using System.Linq;

namespace RepackageMsix.Interfaces
{
    public class RegistryFTAShellEntryPoint
    {
        /// <summary>
        /// The command line as first read, parsed by GetOriginalFilepath; filepathandarguments is
        /// the copy parsed by GetFilepath and GetArguments.
        /// </summary>
        public string originalfilepathandarguments { get; set; }
        public string filepathandarguments { get; set; }
        public string DotExt { get; set; }
        public string ShellVerb { get; set; }
        public string ShellVerbDisplayName { get; set; }
        public bool IsDefaultVerbWithinFtaShellInRegistry { get; set; } = false;
        public string FromPid { get; set; }
        public bool IsInManifest { get; set; }
        public bool IsInManifestAsDefault { get; set; }

        /// <summary>
        /// Strips one leading dot, so .txt gives txt; a value without a leading dot is returned as
        /// it is.
        /// </summary>
        public string GetExtNoDot
        {
            get
            {
                if (DotExt.StartsWith(@"."))
                    return DotExt.Substring(1);
                else
                    return DotExt;
            }
        }
        /// <summary>
        /// Same parsing as GetFilepath, applied to originalfilepathandarguments instead.
        /// </summary>
        public string GetOriginalFilepath
        {
            get
            {
                string inXmlFp = originalfilepathandarguments;
                if (inXmlFp.StartsWith("\"\""))
                {
                    inXmlFp = inXmlFp.Substring(2);//remove ""
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('"'));//keep up to but not including "
                }
                else if (inXmlFp.StartsWith("\""))
                {
                    inXmlFp = inXmlFp.Substring(1);//remove "
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('"'));//keep up to but not including "
                }
                else if (inXmlFp.StartsWith("'"))
                {
                    inXmlFp = inXmlFp.Substring(1);//remove '
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('\''));//keep up to but not including '
                }
                else if (inXmlFp.Contains(' '))
                {
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf(' '));//keep up to but not including space
                }
                return inXmlFp;
            }
        }

        /// <summary>
        /// A path opened by a doubled double quote, a double quote or a single quote runs to the
        /// next matching quote; otherwise it ends at the first space. So "C:\App\a.exe" "%1" gives
        /// C:\App\a.exe, and so does C:\App\a.exe %1. An unquoted path is therefore expected to
        /// hold no spaces.
        /// </summary>
        public string GetFilepath
        {
            get
            {
                string inXmlFp = filepathandarguments;
                if (inXmlFp.StartsWith("\"\""))
                {
                    inXmlFp = inXmlFp.Substring(2);//remove ""
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('"'));//keep up to but not including "
                }
                else if (inXmlFp.StartsWith("\""))
                {
                    inXmlFp = inXmlFp.Substring(1);//remove "
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('"'));//keep up to but not including "
                }
                else if (inXmlFp.StartsWith("'"))
                {
                    inXmlFp = inXmlFp.Substring(1);//remove '
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf('\''));//keep up to but not including '
                }
                else if (inXmlFp.Contains(' '))
                {
                    inXmlFp = inXmlFp.Substring(0, inXmlFp.IndexOf(' '));//keep up to but not including space
                }
                return inXmlFp;
            }
        }
        /// <summary>
        /// Returns what follows the executable path, trimmed of spaces and tabs. For a quoted path
        /// it keeps the text after the closing quote, so "C:\App\a.exe" /n %1 gives /n %1.
        /// </summary>
        public string GetArguments
        {
            get
            {
                string inXmlArgs = filepathandarguments;
                if (inXmlArgs.StartsWith("\"\""))
                {
                    inXmlArgs = inXmlArgs.Substring(2);//remove ""
                    inXmlArgs = inXmlArgs.Substring(inXmlArgs.IndexOf('"') + 2);//Keep the rest
                }
                else if (inXmlArgs.StartsWith("\""))
                {
                    inXmlArgs = inXmlArgs.Substring(1);//remove "
                    inXmlArgs = inXmlArgs.Substring(inXmlArgs.IndexOf('"') + 1);//Keep the rest
                }
                else if (inXmlArgs.StartsWith("'"))
                {
                    inXmlArgs = inXmlArgs.Substring(1);//remove '
                    inXmlArgs = inXmlArgs.Substring(inXmlArgs.IndexOf('\'') + 1);//Keep the rest
                }
                else if (inXmlArgs.ToLower().Contains(".exe"))
                {
                    // For an unquoted command the .exe test runs before the space test. So
                    // C:\Program Files\App\a.exe /n splits after .exe and gives /n, instead of
                    // cutting inside the folder name.
                    inXmlArgs = inXmlArgs.Substring(inXmlArgs.ToLower().IndexOf(".exe") + 4);//keep the rest not including .exe
                }
                else if (inXmlArgs.Contains(' '))
                {
                    // Without quotes or .exe, the arguments start after the first space, so tool
                    // %1 gives %1.
                    inXmlArgs = inXmlArgs.Substring(inXmlArgs.IndexOf(' ') + 1);//keep the rest
                }

                inXmlArgs = inXmlArgs.TrimStart(new[] { ' ', '\t' });
                inXmlArgs = inXmlArgs.TrimEnd(new[] { ' ', '\t' });

                if (inXmlArgs.Contains('"'))
                {
                    inXmlArgs.Replace("\"", "\\\"");
                }
                return inXmlArgs;
            }
        }
        /// <summary>
        /// Gives lowercase true or false text for the XML file, where bool.ToString would give True
        /// or False.
        /// </summary>
        public string GetIsDefaultVerbWithinFtaShellInRegistry
        {
            get
            {
                if (IsDefaultVerbWithinFtaShellInRegistry)
                    return "true";
                else
                    return "false";
            }
        }
        /// <summary>
        /// Builds an XML attribute naming the source: DotExt .txt gives FileType=".txt", and
        /// FromPid App.Doc gives ProgId="App.Doc". An entry that is neither gives an empty string.
        /// Because isFTA is false whenever FromPid is set, the ProgId form wins when both are
        /// present.
        /// </summary>
        public string GetSourceReference
        {
            get
            {
                if (isFTA)
                    return "FileType=\"" + DotExt + "\"";
                else if (FromPid != null)
                {
                    return "ProgId=\"" + FromPid + "\"";
                }
                else
                    return "";
            }
        }


        ///////////////// for the xml file /////////////
        public string GetIsInManifest
        {
            get
            {
                if (IsInManifest)
                    return "true";
                else
                    return "false";
            }
        }
        /// <summary>
        /// True exactly when the verb was not matched in the manifest, whether or not it was the
        /// registry default; WhyUseWarnBrushInManifest supplies the reason text.
        /// </summary>
        public bool UseWarnBrushInInManifest //the opposite of above
        {
            get
            {
                if (!IsInManifest)//if not found and is missing can be from default or non-default
                    return true;
                else
                    return false;
            }
        }
        public string WhyUseWarnBrushInManifest
        {
            get
            {
                if (!IsInManifest && IsDefaultVerbWithinFtaShellInRegistry)//if not found and is missing can be from default or non-default
                    return "Missing from Manifest and is Default in Registry";

                else if (!IsInManifest)
                    return "Missing from Manifest but is non-default in Registry";
                else
                    return "";
            }
        }



        public string GetIsInManifestAsDefault
        {
            get
            {
                if (IsInManifestAsDefault)
                    return "true";
                else
                    return "false";
            }
        }
        /// <summary>
        /// Flags a verb that the manifest makes default although the registry did not. Only matched
        /// entries are checked, so a verb absent from the manifest never trips this warning.
        /// </summary>
        public bool UseWarnBrushInInManifestAsDefault
        {
            get
            {
                if (IsInManifest && IsInManifestAsDefault && !IsDefaultVerbWithinFtaShellInRegistry)
                    return true;
                else
                    return false;
            }
        }
        public string WhyUseWarnBrushInInManifestAsDefault
        {
            get
            {
                if (IsInManifest && IsInManifestAsDefault && !IsDefaultVerbWithinFtaShellInRegistry)
                    return "Was not default in Registry but is default in Manifest";
                else
                    return "";
            }
        }
        /// <summary>
        /// A non-null FromPid decides first, so a ProgId entry is never a file type even when
        /// DotExt starts with a dot. Otherwise a leading dot, or a special extension recognised by
        /// Statics.StaticClass, makes it one.
        /// </summary>
        public bool isFTA
        {
            get
            {
                if (FromPid != null)
                    return false;
                else if (isDotNormalFTA)
                    return true;
                else if (isSpecialFTA)
                    return true;
                else
                    return false;
            }
        }
        public bool isDotNormalFTA
        {
            get
            {
                if (DotExt.StartsWith("."))
                    return true;
                else
                    return false;
            }
        }
        public bool isSpecialFTA
        {
            get
            {
                if (Statics.StaticClass.IsSpecialFTA(DotExt))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Delegates to Statics.StaticClass.IsAllowedSpecialFTA; isFTA does not use it, relying on
        /// isSpecialFTA alone.
        /// </summary>
        public bool isAllowedSpecialFTA
        {
            get
            {
                if (Statics.StaticClass.IsAllowedSpecialFTA(DotExt))
                    return true;
                else
                    return false;
            }
        }
        /// <summary>
        /// Always the negation of isFTA, so the three _NotProgId properties below amount to isFTA
        /// combined with the named check.
        /// </summary>
        public bool isProgId
        {
            get
            {
                if (!isFTA)
                    return true;
                else
                    return false;
            }
        }
        public bool isDotNormalFTA_NotProgId
        {
            get
            {
                if (!isProgId && isDotNormalFTA)
                    return true;
                else
                    return false;
            }
        }
        public bool isSpecialFTA_NotProgId
        {
            get
            {
                if (!isProgId && isSpecialFTA)
                    return true;
                else
                    return false;
            }
        }
        public bool isAllowedSpecialFTA_NotProgId
        {
            get
            {
                if (!isProgId && isAllowedSpecialFTA)
                    return true;
                else
                    return false;
            }
        }

    }
}
