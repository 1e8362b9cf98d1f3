/*
 * Classifies a packaged file that is a Visual C++ runtime library and turns that classification
 * into display strings, brushes and a suggested package dependency. The constructor takes an
 * Ingredient, reuses or creates its AnalyzedPeInfo, and matches the file version against
 * KnownVCRuntimeList to set vcRuntimeVersion. It then checks once per ingredient whether the file
 * carries a signing certificate, and decides replaceability. Every getter afterwards reads only
 * that stored state plus WasRemovedFromPackage and the public replaceability flag, which outside
 * code may set. KnownVCRuntime describes one version-range row of the lookup table, and
 * KnownVCRuntimeFilenames is a flat list of runtime DLL names.
 */
namespace RepackageMsix.Analysis
{
    using global::RepackageMsix.PeInfo;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    /// <summary>
    /// One row of the version lookup table. A file matches when its major version equals fileMajor,
    /// its minor version lies in fileMinorMin..fileMinorMax inclusive, and its build is at least
    /// fileBuild.
    /// </summary>
    public class KnownVCRuntime
    {
        public int fileMajor { get; set; }
        public int fileMinorMin { get; set; }
        public int fileMinorMax { get; set; }
        public int fileBuild { get; set; }
        public VCRuntimeVersions VCRuntimeVersion { get; set; }
        public bool IsBitSpecific { get; set; }
    }

    /// <summary>
    /// Names are stored in mixed case as written, so a case-sensitive lookup of MSVCR100.DLL would
    /// miss the entry Msvcr100.dll; callers need case-insensitive comparison to match reliably.
    /// </summary>
    public static class KnownVCRuntimeFilenames
    {
        public static List<string> Filenames = new List<string>()
        {
            //2005
            "ATL80.dll",
            "msdia80.dll",
            "mfc80.dll",
            "mfc80CHS.dll",
            "mfc80CHT.dl",
            "mfc80DEU.dll",
            "mfc80ENU.dll",
            "mfc80ESP.dll",
            "mfc80FRA.dll",
            "mfc80ITA.dll",
            "mfc80JPN.dll",
            "mfc80KOR.dll",
            "mfc80u.dll",
            "mfcm80.dll",
            "mfcm80u.dll",
            "msvcm80.dll",
            "msvcp80.dll",
            "msvcr80.dll",
            "vcomp.dll",

            //2008
            "msdia80.dll",
            "msdia90.dll",
            "install.res.2052.dll",
            "install.res.1028.dll",
            "install.res.1031.dll",
            "install.res.1033.dll",
            "install.res.3082.dll",
            "install.res.1036.dll",
            "install.res.1040.dll",
            "install.res.1041.dll",
            "install.res.1042.dll",
            "install.res.1049.dll",
            "atl90.dll",
            "mfc90.dll",
            "mfc90chs.dll",
            "mfc90cht.dll",
            "mfc90deu.dll",
            "mfc90enu.dll",
            "mfc90esn.dll",
            "mfc90esp.dll",
            "mfc90fra.dll",
            "mfc90ita.dll",
            "mfc90jpn.dll",
            "mfc90kor.dll",
            "mfc90rus.dll",
            "mfc90u.dll",
            "mfcm90.dll",
            "mfcm90u.dll",
            "msvcm90.dll",
            "msvcp90.dll",
            "msvcr90.dll",
            "vcomp90.dll",

            //VC2010
            "Msdia100.dll",
            "Atl100.dll",
            "Mfc100.dll",
            "Mfc100chs.dll",
            "Mfc100cht.dll",
            "Mfc100deu.dll",
            "Mfc100enu.dll",
            "Mfc100esn.dll",
            "Mfc100fra.dll",
            "Mfc100ita.dll",
            "Mfc100jpn.dll",
            "Mfc100kor.dll",
            "Mfc100rus.dll",
            "Mfc100u.dll",
            "Mfcm100.dll",
            "Mfcm100u.dll",
            "Msvcp100.dll",
            "Msvcr100.dll",
            "Vcomp100.dll",

            //2012
            "atl110.dll",
            "msvcp110.dll",
            "msvcr110.dll",
            "vccorlib110.dll",
            "mfc110.dll",
            "mfc110u.dll",
            "mfcm110.dll",
            "mscm110u.dll",
            "mfc110chs.dll",
            "mfc110cht.dll",
            "mfc110enu.dll",
            "mfc110esn.dll",
            "mfc110deu.dll",
            "mfc110fra.dll",
            "mfc110ita.dll",
            "mfc110jpn.dll",
            "mfc110kor.dll",
            "mfc110rus.dll",
            "vccomp110.dll",
            "msdia110.dll",
            "mfcmifc80.dll",

            //2013
            "msvcr120.dll",
            "msvcp120.dll",
            "vcamp120.dll",
            "vcomp120.dll",
            "vccorlib120.dll",
            "mfc120.dll",
            "mfc120u.dll",
            "mfc120chs.dll",
            "mfc120cht.dll",
            "mfc120deu.dll",
            "mfc120enu.dll",
            "mfc120esn.dll",
            "mfc120fra.dll",
            "mfc120ita.dll",
            "mfc120jpn.dll",
            "mfc120kor.dll",
            "mfc120rus.dll",

            //2015-2017-2019
            "vcruntime140.dll",
            "vcruntime140_1.dll",
            "mfc140.dll",
            "mfc140CHS.dll",
            "mfc140CHT.dll",
            "mfc140DEU.dll",
            "mfc140ENU.dll",
            "mfc140ESN.dll",
            "mfc140FRA.dll",
            "mfc140ITA.dll",
            "mfc140JPN.dll",
            "mfc140KOR.dll",
            "mfc140RUS.dll",
            "mfc140u.dll",
            "mfcm140.dll",
            "mfcm140u.dll",
            "msvcp140.dll",
            "msvcp140_1.dll",
            "msvcp140_2.dll",
            "msvcp140_atomix_wait.dll",
            "msvcp140_codecvt_ids.dll",
            "vcamp140.dll",
            "vccorlib140.dll",
            "vcomp140.dll",

        };
    }


    /// <summary>
    /// Per-file analysis record built from one Ingredient. Its getters are display-oriented and
    /// mostly return an empty string when the PE data they need is missing.
    /// </summary>
    public class AnalyzedVC_RuntimeFile
    {
        public Ingredient ingredient;
        /// <summary>
        /// Shared with the ingredient: the constructor either reuses ing.peinfo or stores its newly
        /// built one there, so both refer to the same object.
        /// </summary>
        public AnalyzedPeInfo peinfo;
        /// <summary>
        /// Stays null unless GetCertExistance finds a certificate, and that method only ever sets
        /// it to true. When the ingredient already had a signing result, the constructor does not
        /// copy it here, so this field stays null.
        /// </summary>
        public bool? isSigned;
        public VCRuntimeVersions vcRuntimeVersion { get; set; }
        public bool UsesArchitecture = false;
        /// <summary>
        /// Set by outside code once the file is dropped; it greys the file name, adds a tooltip and
        /// makes the colour brush transparent.
        /// </summary>
        public bool WasRemovedFromPackage { get; set; }

        /// <summary>
        /// Returns the text after the last backslash of PackageName, so a\b\msvcp140.dll gives
        /// msvcp140.dll. A name with no backslash is returned whole, and a null ingredient or name
        /// gives an empty string.
        /// </summary>
        public string GetFileName
        {
            get
            {
                if(this.ingredient != null)
                {
                    if(this.ingredient.PackageName != null)
                    {
                        string c = this.ingredient.PackageName;

                        if(c != null)
                        {
                            if(c.Contains('\\') == true)
                            {
                                return c.Substring(c.LastIndexOf('\\') + 1);
                            }
                            else
                            {
                                return c;
                            }
                        }
                    }
                }

                return "";

            }
        }

        public string GetPackageFilePath
        {
            get
            {
                if(this.ingredient != null)
                {
                    if(this.ingredient.PackageName != null)
                    {
                        return this.ingredient.PackageName;
                    }
                }

                return "";
            }
        }

        /// <summary>
        /// Maps PE bitness to a label and splits AnyCPU images by the prefer-32-bit flag. An empty
        /// string means there is no PE data at all, while "unknown" means the data had no
        /// recognised type.
        /// </summary>
        public string GetBitness
        {
            get
            {
                if(this.peinfo != null)
                {
                    switch(this.peinfo.bitwin.exebittype)
                    {
                        case PeInfo.ExeBitType.x86:
                            return "32-bit";
                        case PeInfo.ExeBitType.x64:
                            return "64-bit";
                        case PeInfo.ExeBitType.AnyCPU:
                            if(this.peinfo.bitwin.prefer32bit)
                            {
                                return "AnyCPU (prefer 32)";
                            }
                            else
                            {
                                return "AnyCPU (prefer 64)";
                            }
                        case PeInfo.ExeBitType.NOTPEFORMAT:
                            return "Not a winpe file";
                        case PeInfo.ExeBitType.Unknown:
                        default:
                            return "unknown";
                    }

                }

                return "";
            }
        }
        /// <summary>
        /// Subsystem label from the PE data; empty without PE data and "Unknown" for values not
        /// listed.
        /// </summary>
        public string GetWindowsType
        {
            get
            {
                if(this.peinfo != null)
                {
                    switch(this.peinfo.bitwin.exewintype)
                    {
                        case ExeWinType.Console:
                            return "Console";
                        case ExeWinType.Gui:
                            return "Gui";
                        case ExeWinType.Native:
                            return "Native";
                        case ExeWinType.NOTPEFORMAT:
                            return "Not WinPE";
                        case ExeWinType.Unknown:
                        default:
                            return "Unknown";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Known machine codes get a name plus the code; anything else is shown in uppercase hex,
        /// so 0x1C0 gives other (1C0).
        /// </summary>
        public string GetMachineType
        {
            get
            {
                if(this.peinfo != null)
                {
                    switch(this.peinfo.machineType)
                    {
                        case 0x14c:
                            return "I386 (0x14c)";
                        case 0x8664:
                            return "Amd64 (0x8664)";
                        case 0x0200:
                            return "IA64 (0x200)";
                        default:
                            return "other (" + this.peinfo.machineType.ToString("X") + ")";
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Returns lower-case "true" or "false" rather than bool.ToString(), which would give True
        /// or False.
        /// </summary>
        public string GetIsDotnet
        {
            get
            {
                if(this.peinfo != null)
                {
                    if(this.peinfo.isDotNet)
                    {
                        return "true";
                    }
                    else
                    {
                        return "false";
                    }
                }
                return "";
            }

        }

        /// <summary>
        /// Nullable bool text: True or False when a value is set, and an empty string while
        /// isSigned is null.
        /// </summary>
        public string GetIsSigned
        {
            get
            {
                return this.isSigned.ToString();
            }
        }

        /// <summary>
        /// Three outcomes: empty with no PE data, "No manifest." when the image has no analyzed
        /// manifest, and otherwise the requested execution level. Any unrecognised level is shown
        /// as Not Specified.
        /// </summary>
        public string GetManifestRunLevel
        {
            get
            {
                if(this.peinfo != null)
                {
                    if(this.peinfo.AnalyzedExeManifest != null)
                    {
                        switch(this.peinfo.AnalyzedExeManifest.ManifestHasElevation)
                        {
                            case ManifestRunLevels.AsInvoker:
                                return "As Invoker";
                            case ManifestRunLevels.HighestAvailable:
                                return "Highest Available";
                            case ManifestRunLevels.RequireAdministrator:
                                return "Require Administrator";
                            case ManifestRunLevels.NotSpecified:
                            default:
                                return "Not Specified";
                        }
                    }
                    else
                    {
                        return "No manifest.";
                    }
                }
                return "";

            }
        }

        /// <summary>
        /// Follows the same three-way pattern as GetManifestRunLevel, but for the uiAccess setting.
        /// </summary>
        public string GetManifestUIAccess
        {
            get
            {
                if(this.peinfo != null)
                {
                    if(this.peinfo.AnalyzedExeManifest != null)
                    {
                        switch(this.peinfo.AnalyzedExeManifest.ManifestUIAccess)
                        {
                            case ManifestUIAccesses.True:
                                return "true";
                            case ManifestUIAccesses.False:
                                return "false";
                            case ManifestUIAccesses.NotSpecified:
                            default:
                                return "Not Specified";
                        }
                    }
                    else
                    {
                        return "No manifest.";
                    }
                }
                return "";

            }
        }

        /// <summary>
        /// Starts true and is overwritten by the constructor. Its public setter lets outside code
        /// override that decision, which IsReplaceable, Get_VCRuntime_Info, ReplaceWith and the
        /// colour brush all read.
        /// </summary>
        public bool _IsActuallyReplaceable { get; set; } = true;
        public bool IsReplaceable
        {
            get
            {
                return this._IsActuallyReplaceable;
            }
        }

        /// <summary>
        /// Pure policy by runtime version: 2010 and older give false, 2012 and later give true, and
        /// any enum value not listed falls through to false.
        /// </summary>
        public bool TestIsReplacable
        {
            get
            {
                switch(this.vcRuntimeVersion)
                {
                    case VCRuntimeVersions.v2002:
                    case VCRuntimeVersions.v2003:
                    case VCRuntimeVersions.v2005:
                    case VCRuntimeVersions.v2008:
                    case VCRuntimeVersions.v2010:
                        //they're out of support, so can't really be synced. Since apps should've packacked these, I"m not just going to delete them.
                        //Not willing to risk an APP doing anything un-expected. Just leave them.
                        return false;

                    case VCRuntimeVersions.v2012:
                        return true;

                    case VCRuntimeVersions.v2013:
                        return true;

                    case VCRuntimeVersions.v2015:
                    case VCRuntimeVersions.v2017:
                    case VCRuntimeVersions.v2019:
                    case VCRuntimeVersions.v14_16:
                    case VCRuntimeVersions.v14_29:
                    case VCRuntimeVersions.v14_30:
                    case VCRuntimeVersions.v14_31:
                    case VCRuntimeVersions.v14_32:
                    case VCRuntimeVersions.v14_34:
                    case VCRuntimeVersions.v14_36:
                    case VCRuntimeVersions.v14_42:
                        return true;

                    case VCRuntimeVersions.v15:
                        return true;


                    case VCRuntimeVersions.v16:
                        return true;


                    case VCRuntimeVersions.v17:
                        //no known issues
                        return true;

                }
                return false;

            }
        }



        /// <summary>
        /// Removed files and non-replaceable files get a transparent brush. Replaceable files are
        /// red for 2012 and older and yellow for 2013 and newer. The 2002–2010 red cases are
        /// reached only when _IsActuallyReplaceable was set true from outside, since
        /// TestIsReplacable gives false for them. A new brush object is created on every read.
        /// </summary>
        public SolidColorBrush Get_VCRuntime_SolidColorBrush
        {
            get
            {
                // Removal is checked first, so a removed file shows transparent whatever its
                // version.
                if(this.WasRemovedFromPackage)
                {
                    return new SolidColorBrush(Colors.Transparent);
                }
                else if(this.IsReplaceable)
                {
                    switch(this.vcRuntimeVersion)
                    {
                        case VCRuntimeVersions.v2002:
                        case VCRuntimeVersions.v2003:
                        case VCRuntimeVersions.v2005:
                        case VCRuntimeVersions.v2008:
                        case VCRuntimeVersions.v2010:
                        case VCRuntimeVersions.v2012:
                            return new SolidColorBrush(Colors.Red);


                        case VCRuntimeVersions.v2013:
                        case VCRuntimeVersions.v2015:
                        case VCRuntimeVersions.v2017:
                        case VCRuntimeVersions.v2019:
                        case VCRuntimeVersions.v14_16:
                        case VCRuntimeVersions.v14_29:
                        case VCRuntimeVersions.v14_30:
                        case VCRuntimeVersions.v14_31:
                        case VCRuntimeVersions.v14_32:
                        case VCRuntimeVersions.v14_34:
                        case VCRuntimeVersions.v14_36:
                        case VCRuntimeVersions.v14_42:
                            return new SolidColorBrush(Colors.Yellow);

                        case VCRuntimeVersions.v15:
                            return new SolidColorBrush(Colors.Yellow);


                        case VCRuntimeVersions.v16:
                            return new SolidColorBrush(Colors.Yellow);


                        case VCRuntimeVersions.v17:
                            return new SolidColorBrush(Colors.Yellow);
                    }
                }
                return new SolidColorBrush(Colors.Transparent);

            }
        }

        /// <summary>
        /// Builds major.minor.build from the file version resource, for example 14.36.32532; the
        /// revision part is left out.
        /// </summary>
        public string Get_VCRuntime_VersionString
        {
            get
            {
                if(this.peinfo != null)
                {
                    if(this.peinfo.FileVersionInfo != null)
                    {
                        return this.peinfo.FileVersionInfo.FileMajorPart.ToString() + "." + this.peinfo.FileVersionInfo.FileMinorPart.ToString() + "." + this.peinfo.FileVersionInfo.FileBuildPart.ToString();
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Display name for the matched version only; a value not listed gives an empty string.
        /// </summary>
        public string Get_VCRuntime_VersionName
        {
            get
            {
                switch(this.vcRuntimeVersion)
                {
                    case VCRuntimeVersions.v2002:
                        return "VC++ 2002";

                    case VCRuntimeVersions.v2003:
                        return "VC++ 2003";

                    case VCRuntimeVersions.v2005:
                        return "VC++ 2005/SP1";

                    case VCRuntimeVersions.v2008:
                        return "VC++ 2008/SP1";

                    case VCRuntimeVersions.v2010:
                        return "VC++ 2010/SP1";

                    case VCRuntimeVersions.v2012:
                        return "VC++ 2012";


                    case VCRuntimeVersions.v2013:
                        return "VC++ 2013";

                    case VCRuntimeVersions.v2015:
                        return "VC++ 2015";


                    case VCRuntimeVersions.v2017:
                        return "VC++ 2017";


                    case VCRuntimeVersions.v2019:
                        return "VC++ 2019";


                    case VCRuntimeVersions.v14_16:
                        return "VC++ 140.16";


                    case VCRuntimeVersions.v14_29:
                        return "VC++ 140.29";


                    case VCRuntimeVersions.v14_30:
                        return "VC++ 140.30";


                    case VCRuntimeVersions.v14_31:
                        return "VC++ 140.31";


                    case VCRuntimeVersions.v14_32:
                        return "VC++ 140.32";


                    case VCRuntimeVersions.v14_34:
                        return "VC++ 140.34";


                    case VCRuntimeVersions.v14_36:
                        return "VC++ 140.36";


                    case VCRuntimeVersions.v14_42:
                        return "VC++ 140.42";


                    case VCRuntimeVersions.v15:
                        return "VC++ 2017 150";

                    case VCRuntimeVersions.v16:
                        return "VC++ 2019 160";

                    case VCRuntimeVersions.v17:
                        return "VC++ 2022 170";
                }
                return "";

            }
        }

        /// <summary>
        /// Advice text for replaceable files by version. Non-replaceable files, including every
        /// file under a .crt\ folder, always get the fixed message at the end.
        /// </summary>
        public string Get_VCRuntime_Info
        {
            get
            {
                if(this.IsReplaceable)
                {
                    switch(this.vcRuntimeVersion)
                    {
                        case VCRuntimeVersions.v2002:
                        case VCRuntimeVersions.v2003:
                        case VCRuntimeVersions.v2005:
                        case VCRuntimeVersions.v2008:
                        case VCRuntimeVersions.v2010:
                            return "Out of support; but probably should leave in the package.";


                        case VCRuntimeVersions.v2012:
                            return "Out of support; should be replaced with with Microsoft.VCLibs.110.00.UWPDesktop";


                        case VCRuntimeVersions.v2013:
                            return "Supported, but not for long; consider replacing with Microsoft.VCLibs.120.00.UWPDesktop";


                        case VCRuntimeVersions.v2015:
                        case VCRuntimeVersions.v2017:
                        case VCRuntimeVersions.v2019:
                            return "Supported, consider replacing with package dependency Microsoft.VCLibs.140.00.UWPDesktop";


                        case VCRuntimeVersions.v14_16:
                        case VCRuntimeVersions.v14_29:
                        case VCRuntimeVersions.v14_30:
                        case VCRuntimeVersions.v14_31:
                        case VCRuntimeVersions.v14_32:
                        case VCRuntimeVersions.v14_34:
                        case VCRuntimeVersions.v14_36:
                        case VCRuntimeVersions.v14_42:
                            return "Supported, consider replacing  with package dependency Microsoft.VCLibs.140.00.UWPDesktop";


                        case VCRuntimeVersions.v15:
                            return "Supported, consider replacing with package dependency";


                        case VCRuntimeVersions.v16:
                            return "Supported, consider replacing with package dependency";

                        case VCRuntimeVersions.v17:
                            return "Supported, consider replacing with package dependency";

                        default:
                            return "";
                    }

                }
                return "Not replaceable, required by internal manifest or mixed bitness.";
            }
        }

        /// <summary>
        /// Names the framework package to depend on, or null when there is none. For 2012, 2013 and
        /// the 14.x family it appends .x86 or .x64 from the PE bitness, so an x64 msvcp140.dll
        /// gives Microsoft.VCLibs.140.00.UWPDesktop.x64. AnyCPU gives the name without a suffix.
        /// </summary>
        public string ReplaceWith
        {
            get
            {
                if(this.IsReplaceable)
                {
                    switch(this.vcRuntimeVersion)
                    {
                        case VCRuntimeVersions.v2002:
                        case VCRuntimeVersions.v2003:
                        case VCRuntimeVersions.v2005:
                        case VCRuntimeVersions.v2008:
                        case VCRuntimeVersions.v2010:
                            //we don't have packages for the non supported, so just remove and warn the customer that packacking can't continue without replacing the APP's runtimes with supported (universal/system) versions.
                            return null;//should be deleted during cleanup, so this shouldn't be very important

                        case VCRuntimeVersions.v2012:
                            if(this.peinfo != null)
                            {
                                switch(this.peinfo.bitwin.exebittype)
                                {
                                    case ExeBitType.x86:
                                        return "Microsoft.VCLibs.110.00.UWPDesktop.x86";
                                    case ExeBitType.x64:
                                        return "Microsoft.VCLibs.110.00.UWPDesktop.x64";
                                    case ExeBitType.AnyCPU:
                                        return "Microsoft.VCLibs.110.00.UWPDesktop";
                                }
                            }
                            // Reached for bitness values not handled above, such as Unknown or
                            // NOTPEFORMAT, and when peinfo is null.
                            return "Microsoft.VCLibs.110.00.UWPDesktop";

                        case VCRuntimeVersions.v2013:
                            if(this.peinfo != null)
                            {
                                switch(this.peinfo.bitwin.exebittype)
                                {
                                    case ExeBitType.x86:
                                        return "Microsoft.VCLibs.120.00.UWPDesktop.x86";
                                    case ExeBitType.x64:
                                        return "Microsoft.VCLibs.120.00.UWPDesktop.x64";
                                    case ExeBitType.AnyCPU:
                                        //120 should eb same as 110 for this case, again this is not possible case.
                                        return "Microsoft.VCLibs.110.00.UWPDesktop";
                                }
                            }
                            return "Microsoft.VCLibs.120.00.UWPDesktop";

                        case VCRuntimeVersions.v2015:
                        case VCRuntimeVersions.v2017:
                        case VCRuntimeVersions.v2019:
                        case VCRuntimeVersions.v14_16:
                        case VCRuntimeVersions.v14_29:
                        case VCRuntimeVersions.v14_30:
                        case VCRuntimeVersions.v14_31:
                        case VCRuntimeVersions.v14_32:
                        case VCRuntimeVersions.v14_34:
                        case VCRuntimeVersions.v14_36:
                        case VCRuntimeVersions.v14_42:
                            if(this.peinfo != null)
                            {
                                switch(this.peinfo.bitwin.exebittype)
                                {
                                    case ExeBitType.x86:
                                        return "Microsoft.VCLibs.140.00.UWPDesktop.x86";
                                    case ExeBitType.x64:
                                        return "Microsoft.VCLibs.140.00.UWPDesktop.x64";
                                    case ExeBitType.AnyCPU:
                                        return "Microsoft.VCLibs.140.00.UWPDesktop";
                                }
                            }
                            return "Microsoft.VCLibs.140.00.UWPDesktop";


                        // Files matched to major versions 15, 16 and 17 are replaceable but get no
                        // dependency name, so a null result alone does not tell whether a file is
                        // replaceable.
                        case VCRuntimeVersions.v15:
                            //there are no 150 specificly, but they apply to the 2017 packages;
                            return null; //should be removed, can not do a dependency on them


                        case VCRuntimeVersions.v16:
                            //there are no 160 specificly, but they apply to the 2019 packages;
                            return null;//should be removed, can not do a dependency on them

                        case VCRuntimeVersions.v17:
                            //there are no 170 specificly, but they apply to the 2022 packages;
                            return null;//should be removed, can not do a dependency on them

                        default:
                            return null;
                    }
                }
                return null;

            }
        }

        /// <summary>
        /// Brushes are looked up by key in the running application's resources; the as cast yields
        /// null if the key holds something other than a SolidColorBrush.
        /// </summary>
        public SolidColorBrush GetFilenameForeground
        {
            get
            {

                if(this.WasRemovedFromPackage == true)
                {
                    return Application.Current.Resources["BasicForegroundDisabled"] as SolidColorBrush;
                }

                return Application.Current.Resources["BasicForeground"] as SolidColorBrush;

            }
        }

        /// <summary>
        /// A fresh ToolTip is created on each read for a removed file; null means no tooltip.
        /// </summary>
        public ToolTip GetFilenameTooltip
        {
            get
            {
                if(this.WasRemovedFromPackage == true)
                {
                    return new ToolTip() { Content = "This file has been removed from the package by the VCRuntime fixup." };
                }

                return null;

            }

        }



        /// <summary>
        /// Searched top to bottom by the constructor, and the first matching row wins, so
        /// overlapping rows must keep their order. A version 7.10 file fits both the v2003 row
        /// (minor 10 and up) and the v2002 row (minor 0 and up). It is named v2003 only because
        /// that row comes first.
        /// </summary>
        private List<KnownVCRuntime> KnownVCRuntimeList = new List<KnownVCRuntime>()
        {
            //file major/minor/build number of known runtimes, highest to lowest.

            //2022
            new KnownVCRuntime(){fileMajor=17,fileMinorMin=0,fileMinorMax=int.MaxValue,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v17},
            //2019
            new KnownVCRuntime(){fileMajor=16,fileMinorMin=0,fileMinorMax=int.MaxValue,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v16},
            //2017
            new KnownVCRuntime(){fileMajor=15,fileMinorMin=0,fileMinorMax=int.MaxValue,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v15},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 42
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=42,fileMinorMax=0x7FFFFFF,fileBuild=34433,VCRuntimeVersion=VCRuntimeVersions.v14_42,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 36
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=35,fileMinorMax=0x7FFFFFF,fileBuild=32532,VCRuntimeVersion=VCRuntimeVersions.v14_36,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 34
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=33,fileMinorMax=34,fileBuild=31931,VCRuntimeVersion=VCRuntimeVersions.v14_34,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 32
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=32,fileMinorMax=32,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v14_32,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 31
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=31,fileMinorMax=31,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v14_31,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 30
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=30,fileMinorMax=30,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v14_30,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 29
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=17,fileMinorMax=29,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v14_29,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 16
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=16,fileMinorMax=16,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v14_16,IsBitSpecific=true},
            //VCRuntimeVersions.v2017 - MAJOR 14; MINOR- 14
            new KnownVCRuntime(){fileMajor=14,fileMinorMin=0,fileMinorMax=15,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v2017,IsBitSpecific=true},

            //VCRuntimeVersions.v2015 /VCRuntimeVersions.v2019 MAJOR 13
            new KnownVCRuntime(){fileMajor=13,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v2015},//2015/2019 use same runtime files
        
            //VCRuntimeVersions.v2013 MAJOR 12
            new KnownVCRuntime(){fileMajor=12,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=20664,VCRuntimeVersion=VCRuntimeVersions.v2013,IsBitSpecific=true},

            //VCRuntimeVersions.v2012 MAJOR 11
            //2012 does not have vcruntime at all; only msvcp110.dll and msvcr110.dll
            new KnownVCRuntime(){fileMajor=11,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=61030,VCRuntimeVersion=VCRuntimeVersions.v2012,IsBitSpecific=true},


            //VCRuntimeVersions.v2010 MAJOR 10
            new KnownVCRuntime(){fileMajor=10,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=40219,VCRuntimeVersion=VCRuntimeVersions.v2010,IsBitSpecific=true},

            //VCRuntimeVersions.v2008 MAJOR 9
            new KnownVCRuntime(){fileMajor=9,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=30729,VCRuntimeVersion=VCRuntimeVersions.v2008},

            //VCRuntimeVersions.v2005 MAJOR 8
            //2005 is 8.0.4 for SP1, but actual sp1 fixup is later; so just make sure it's at least 8.0.0 and dont' worry about the build number
            new KnownVCRuntime(){fileMajor=8,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v2005},

            //VCRuntimeVersions.v2003 MAJOR 7 MINOR 10
            new KnownVCRuntime(){fileMajor=7,fileMinorMin=10,fileMinorMax=0x7FFFFFF,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v2003},

            //VCRuntimeVersions.v2002 MAJOR 7 MINOR__ = supported by win10 universal c++ runtime
            new KnownVCRuntime(){fileMajor=7,fileMinorMin=0,fileMinorMax=0x7FFFFFF,fileBuild=0,VCRuntimeVersion=VCRuntimeVersions.v2002},
            
              
        };

        /// <summary>
        /// Requires a non-null ing with a non-null PackageName, since both are dereferenced. The PE
        /// analysis and any positive signing result are cached back onto the ingredient, so later
        /// analyses of the same ingredient reuse them.
        /// </summary>
        public AnalyzedVC_RuntimeFile(Ingredient ing)
        {
            this.ingredient = ing;

            if(ing.peinfo == null)
            {
                // Built from SourceName, the path the signing check also reads, and stored on the
                // ingredient so the file is parsed only once.
                this.peinfo = new AnalyzedPeInfo(ing.SourceName);
                ing.peinfo = this.peinfo;
            }
            else
            {
                this.peinfo = ing.peinfo;
            }


            if(this.peinfo != null)
            {
                // Without version info no row is tried, and vcRuntimeVersion keeps its default
                // enum value.
                if(this.peinfo.FileVersionInfo != null)
                {
                    foreach(KnownVCRuntime r in this.KnownVCRuntimeList)
                    {
                        // For 14.36.32532, the 14.42 row fails on minor, and the 14.36 row matches
                        // because minor 36 is at least 35 and build 32532 is at least 32532. For
                        // 14.36.30000, the 14.36 row fails on build. No later 14.x row admits
                        // minor 36, so nothing matches and the default stays.
                        if(this.peinfo.FileVersionInfo.FileMajorPart == r.fileMajor && this.peinfo.FileVersionInfo.FileMinorPart >= r.fileMinorMin && this.peinfo.FileVersionInfo.FileMinorPart <= r.fileMinorMax && this.peinfo.FileVersionInfo.FileBuildPart >= r.fileBuild)
                        {
                            // The break keeps the first match. Without it, a later, looser row
                            // would overwrite it, turning a 7.10 file from v2003 into v2002.
                            this.vcRuntimeVersion = r.VCRuntimeVersion;
                            //found known runtime
                            break;
                        }
                    }
                }


            }


            //if has not been checke, do so.
            if(!ing.isSigned.HasValue)
            {
                // Runs only when the ingredient has no earlier result. A file without a
                // certificate leaves isSigned null, so the ingredient's value also stays unset and
                // the next analysis checks again.
                this.GetCertExistance();
                ing.isSigned = this.isSigned;
            }

            //try as hard as we can not to remove Certified installers
            if(ing.PackageName.ToLower().Contains(".crt\\") == true)
            {
                // The test is case-insensitive on the package path, so any file under a folder
                // whose name ends in .crt, such as app\vc.crt\msvcr90.dll, is marked not
                // replaceable regardless of version.
                this._IsActuallyReplaceable = false;
            }
            else
            {
                // All other files take the version policy from TestIsReplacable.
                this._IsActuallyReplaceable = this.TestIsReplacable;
            }

        }

        /// <summary>
        /// CreateFromSignedFile throws when the file has no embedded signing certificate or cannot
        /// be read. The empty catch turns any such failure into leaving isSigned unchanged. Only
        /// the presence of a certificate is recorded, not whether the signature verifies.
        /// </summary>
        private void GetCertExistance()
        {
            try
            {
                System.Security.Cryptography.X509Certificates.X509Certificate fl = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(this.ingredient.SourceName);
                if(fl != null)
                {
                    this.isSigned = true;
                }
            }
            catch
            {
            }

        }

    }
}
