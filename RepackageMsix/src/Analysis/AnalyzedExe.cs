/*
 * Wraps one Ingredient and its parsed PE data and turns them into display strings for a WPF view,
 * covering bitness, subsystem, machine type, .NET status, stack sizes, signing and manifest
 * settings. The constructor reuses the peinfo and signing result cached on the Ingredient when
 * present. Otherwise it computes them and stores them back, so later wrappers of the same
 * Ingredient skip that work. AddExternalManifest can later fold a separate manifest file into the
 * same manifest object that the manifest getters read. Most getters return an empty string when
 * peinfo is null. The manifest-type, run-level and UI-access getters return "No manifest." when
 * peinfo exists but has no manifest object.
 */
using RepackageMsix.PeInfo;
using System;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.Windows;
using System.Xml;

namespace RepackageMsix.Analysis
{
    public class AnalyzedExe
    {
        /// <summary>
        /// The Ingredient passed to the constructor; its PackageName feeds the file-name and
        /// native-image getters, and its SourceName is the path checked for a signature.
        /// </summary>
        public Ingredient ingredient;
        /// <summary>
        /// Either taken from the Ingredient or built from its SourceName in the constructor, and
        /// then also stored on the Ingredient, so both refer to the same parsed data.
        /// </summary>
        public AnalyzedPeInfo peinfo;

        /// <summary>
        /// Returns the text after the last backslash of PackageName, e.g.
        /// "VFS\ProgramFilesX64\Tool\tool.exe" gives "tool.exe"; a name with no backslash is
        /// returned whole, and a missing ingredient or name gives an empty string.
        /// </summary>
        public string GetFileName { get { if (this.ingredient != null && ingredient.PackageName != null) { if (ingredient.PackageName.Contains(@"\")) { return ingredient.PackageName.Substring(ingredient.PackageName.LastIndexOf(@"\") + 1); } else { return ingredient.PackageName; } } return ""; } }
        /// <summary>
        /// For AnyCPU, only prefer32bit equal to true gives "prefer 32"; any other value reports
        /// "prefer 64".
        /// </summary>
        public string GetBitness { get { if (this.peinfo != null) { switch (this.peinfo.bitwin.exebittype) { case ExeBitType.Unknown: default: return "unknown"; case ExeBitType.x86: return "32-bit"; case ExeBitType.x64: return "64-bit"; case ExeBitType.AnyCPU: if (this.peinfo.bitwin.prefer32bit == true) return "AnyCPU (prefer 32)"; else return "AnyCPU (prefer 64)"; case ExeBitType.Maybe16Bit: return "16-bit"; case ExeBitType.NOTPEFORMAT: return "Not a winpe file"; } } return ""; } }
        /// <summary>
        /// Values outside the listed cases fall through to "Unknown".
        /// </summary>
        public string GetWindowsType { get { if (this.peinfo != null) { switch (this.peinfo.bitwin.exewintype) { case ExeWinType.Console: return "Console"; case ExeWinType.Gui: return "Gui"; case ExeWinType.Native: return "Native"; case ExeWinType.Unknown: default: return "Unknown"; case ExeWinType.NOTPEFORMAT: return "Not WinPE"; } } return ""; } }
        /// <summary>
        /// Names the three listed PE machine codes and prints any other code in uppercase hex
        /// without a prefix, e.g. 0x1c4 becomes "other (1C4)".
        /// </summary>
        public string GetMachineType { get { if (this.peinfo != null) { switch (this.peinfo.machineType) { case 0x14c: return "I386 (0x14c)"; case 0x8664: return "Amd64 (0x8664)"; case 0x200: return "IA64 (0x200)"; default: return "other (" + this.peinfo.machineType.ToString("X") + ")"; } } return ""; } }
        /// <summary>
        /// The named runtime version is added in parentheses only when DotRuntimeVersion is set, so
        /// a .NET image with no recorded runtime shows plain "true".
        /// </summary>
        public string GetIsDotnet { get { if (this.peinfo != null) { if (this.peinfo.isDotNet == true) { if (this.peinfo.DotRuntimeVersion != null) return "true (" + peinfo.GetDotNetNamedVersion + ")"; else return "true"; } else return "false"; } return ""; } }
        /// <summary>
        /// Reports true either from the PE flag or when the package name contains ".ni.", e.g.
        /// "System.Core.ni.dll", so a name match alone is enough.
        /// </summary>
        public string GetIsNativeImage { get { if (this.peinfo != null) { if (this.peinfo.isNativeImage == true || ingredient.PackageName.Contains(".ni.")) return "true"; else return "false"; } return ""; } }
        public string GetSectionCount { get { if (this.peinfo != null) { return this.peinfo.sectionHeaderCount.ToString(); } return ""; } }
        public string GetStackCommitSize { get { if (this.peinfo != null) { return this.peinfo.stackCommitSize.ToString(); } return ""; } }
        public string GetStackReserveSize { get { if (this.peinfo != null) { return this.peinfo.stackReserveSize.ToString(); } return ""; } }
        /// <summary>
        /// Only ever set to true, by GetCertExistance when a certificate can be read from the file;
        /// otherwise it stays null rather than false.
        /// </summary>
        public bool? isSigned;
        /// <summary>
        /// A null nullable bool converts to an empty string, so this shows "True" for a signed file
        /// and nothing otherwise.
        /// </summary>
        public string GetIsSigned { get { return isSigned.ToString(); } }
        /// <summary>
        /// Built from the file name, e.g. "IncreaseReserve_tool.exe"; two files with the same name
        /// get the same id.
        /// </summary>
        public string GetAutomationId { get { return "IncreaseReserve_" + GetFileName; } }
        /// <summary>
        /// Visible only when a nonzero stack reserve size was read; Hidden, unlike Collapsed, still
        /// reserves layout space for the bound element.
        /// </summary>
        public Visibility GetVisibilityStackIncrease { get { if (peinfo.stackReserveSize != 0) return Visibility.Visible; else return Visibility.Hidden; } }
        /// <summary>
        /// Separates three cases: an empty string when there is no PE data, "No manifest." when the
        /// PE data has no manifest object, and otherwise the manifest's origin, with unlisted
        /// values shown as "None".
        /// </summary>
        public string GetManifestType
        {
            get
            {
                if (peinfo != null)
                {
                    if (peinfo.AnalyzedExeManifest != null)
                    {
                        switch (peinfo.AnalyzedExeManifest.ManifestType)
                        {
                            case ManifestTypes.None:
                            default:
                                return "None";
                            case ManifestTypes.Internal:
                                return "Internal";
                            case ManifestTypes.External:
                                return "External";
                            case ManifestTypes.Both:
                                return "Both";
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
        /// Returns null when the manifest type is None. Otherwise it returns a header line plus one
        /// line per dependent assembly, each indented four spaces, and an empty list gives the
        /// fixed no-dependencies text.
        /// </summary>
        public string GetManifestDependencies
        {
            get
            {
                if (peinfo.AnalyzedExeManifest.ManifestType == ManifestTypes.None) return null;
                string retval = "No assembly dependencies in manifest";
                if (peinfo.AnalyzedExeManifest != null && peinfo.AnalyzedExeManifest.dependentAssemblyList.Count > 0)
                {
                    retval = "Assembly Dependencies:\n";
                    foreach (AnalyzedExeManifestDependencyAssembly asn in peinfo.AnalyzedExeManifest.dependentAssemblyList)
                    {
                        retval += "    " + asn.Name + " " + asn.Version;
                        // Each optional field is appended with its leading space only when it is
                        // non-null, so absent values leave no extra spaces.
                        if (asn.ProcessorArchitecture != null) retval += " " + asn.ProcessorArchitecture;
                        if (asn.PublicKeyToken != null) retval += " " + asn.PublicKeyToken;
                        if (asn.Language != null) retval += " " + asn.Language;
                        retval += "\n";
                    }
                }
                return retval;
            }
        }
        /// <summary>
        /// Same three-way result as GetManifestType; unlisted run-level values show as "Not
        /// Specified".
        /// </summary>
        public string GetManifestRunLevel
        {
            get
            {
                if (peinfo != null)
                {
                    if (peinfo.AnalyzedExeManifest != null)
                    {
                        switch (peinfo.AnalyzedExeManifest.ManifestHasElevation)
                        {
                            case ManifestRunLevels.NotSpecified:
                            default:
                                return "Not Specified";
                            case ManifestRunLevels.AsInvoker:
                                return "As Invoker";
                            case ManifestRunLevels.HighestAvailable:
                                return "Highest Available";
                            case ManifestRunLevels.RequireAdministrator:
                                return "Require Administrator";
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
        /// Same three-way result for uiAccess; unlisted values show as "Not Specified".
        /// </summary>
        public string GetManifestUIAccess
        {
            get
            {
                if (peinfo != null)
                {
                    if (peinfo.AnalyzedExeManifest != null)
                    {
                        switch (peinfo.AnalyzedExeManifest.ManifestUIAccess)
                        {
                            case ManifestUIAccesses.NotSpecified:
                            default:
                                return "Not Specified";
                            case ManifestUIAccesses.False:
                                return "false";
                            case ManifestUIAccesses.True:
                                return "true";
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
        /// Unlike the other manifest getters, a missing manifest gives an empty string here rather
        /// than "No manifest."; the code page text is passed through as stored.
        /// </summary>
        public string GetManifestActiveCodePage
        {
            get
            {
                if (peinfo != null)
                {
                    if (peinfo.AnalyzedExeManifest != null)
                    {
                        return peinfo.AnalyzedExeManifest.ActiveCodePage;
                    }
                }
                return "";
            }
        }
        /// <summary>
        /// Parses the PE file at SourceName only when the Ingredient has no cached peinfo. It
        /// checks the signature only when the Ingredient's isSigned is null, and writes both
        /// results back to the Ingredient.
        /// </summary>
        public AnalyzedExe(Ingredient ing)
        {
            ingredient = ing;
            if (ing.peinfo == null)
            {
                peinfo = new AnalyzedPeInfo(ing.SourceName);
                ing.peinfo = peinfo;
            }
            else
            {
                peinfo = ing.peinfo;
            }
            if (ing.isSigned == null)
            {
                GetCertExistance();
                // An unsigned file leaves isSigned null, so null is stored and the check runs
                // again for the next wrapper of this Ingredient.
                ing.isSigned = isSigned;
            }
        }
        /// <summary>
        /// Merges a separate manifest file into the existing manifest state; a null extman or null
        /// peinfo does nothing. An image that already has an internal manifest is only relabelled
        /// Both and the file is not scanned, so the internal run level and uiAccess are kept. In
        /// every other case the file is scanned, and matching elements overwrite the stored values.
        /// </summary>
        public void AddExternalManifest(Ingredient extman)
        {
            if (extman != null)
            {
                if (peinfo != null)
                {
                    // The reader opens extman.SourceName; the using block disposes it on every
                    // exit, including the early return below.
                    using (XmlReader reader = XmlReader.Create(extman.SourceName))
                    {
                        if (peinfo.AnalyzedExeManifest.ManifestType == ManifestTypes.Internal)
                        {
                            peinfo.AnalyzedExeManifest.ManifestType = ManifestTypes.Both;
                            return;
                        }
                        else if (peinfo.AnalyzedExeManifest.ManifestType == ManifestTypes.None)
                        {
                            // A type that is already External or Both is left as it is, and the
                            // file is still scanned.
                            peinfo.AnalyzedExeManifest.ManifestType = ManifestTypes.External;
                        }

                        while (reader.Read())
                        {
                            switch (reader.NodeType)
                            {
                                case XmlNodeType.Element:
                                    // <requestedExecutionLevel  level="asInvoker" uiAccess="false"/>
                                    string nodeName = reader.Name.ToUpper(); // case insensitive comparisin
                                    if (nodeName == "REQUESTEDEXECUTIONLEVEL" || nodeName == "FILEEXCLUSION") // for files added by the mui app, they have element named 'fileExclusion'
                                    {
                                        if (reader.HasAttributes)
                                        {
                                            try
                                            {
                                                // GetAttribute returns null when level is absent, so
                                                // ToString throws and the empty catch leaves the
                                                // stored run level unchanged. An unrecognized value
                                                // is also ignored, and a later matching element
                                                // overwrites an earlier one.
                                                switch (reader.GetAttribute("level").ToString().ToUpper())
                                                {
                                                    case "ASINVOKER":
                                                        peinfo.AnalyzedExeManifest.ManifestHasElevation = ManifestRunLevels.AsInvoker;
                                                        break;
                                                    case "HIGHESTAVAILABLE":
                                                        peinfo.AnalyzedExeManifest.ManifestHasElevation = ManifestRunLevels.HighestAvailable;
                                                        break;
                                                    case "REQUIREADMINISTRATOR":
                                                        peinfo.AnalyzedExeManifest.ManifestHasElevation = ManifestRunLevels.RequireAdministrator;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            catch { }
                                            try
                                            {
                                                // Same handling for uiAccess: a missing attribute
                                                // throws inside the try and is ignored, so only TRUE
                                                // or FALSE, in any letter case, changes the stored
                                                // value.
                                                switch (reader.GetAttribute("uiAccess").ToString().ToUpper())
                                                {
                                                    case "FALSE":
                                                        peinfo.AnalyzedExeManifest.ManifestUIAccess = ManifestUIAccesses.False;
                                                        break;
                                                    case "TRUE":
                                                        peinfo.AnalyzedExeManifest.ManifestUIAccess = ManifestUIAccesses.True;
                                                        break;
                                                    default:
                                                        break;
                                                }
                                            }
                                            catch { }
                                        }
                                    }
                                    break;
                                case XmlNodeType.Attribute:
                                    break;
                                case XmlNodeType.Text:
                                    break;
                                case XmlNodeType.CDATA:
                                    break;
                                case XmlNodeType.EntityReference:
                                    break;
                                case XmlNodeType.Entity:
                                    break;
                                case XmlNodeType.ProcessingInstruction:
                                    break;
                                case XmlNodeType.Whitespace:
                                    break;
                                case XmlNodeType.SignificantWhitespace:
                                    break;
                                case XmlNodeType.EndElement:
                                    break;
                                case XmlNodeType.EndEntity:
                                    break;
                                case XmlNodeType.XmlDeclaration:
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Passes the new size to the PE data, which the constructor always sets, and returns its
        /// success flag unchanged.
        /// </summary>
        public bool UpdateStackReserveSize(ulong NewSize)
        {
            return peinfo.ReWriteStackReserve(NewSize);
        }
        /// <summary>
        /// CreateFromSignedFile throws for a file it cannot read a signing certificate from, and
        /// the empty catch leaves isSigned unchanged in that case. Only the presence of a
        /// certificate is checked, not its validity.
        /// </summary>
        private void GetCertExistance()
        {
            try
            {
                if (X509Certificate.CreateFromSignedFile(ingredient.SourceName) != null)
                {
                    isSigned = true;
                }
            }
            catch
            {
            }
        }
    }
}
