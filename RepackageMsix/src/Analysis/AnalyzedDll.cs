/*
 * Presents one packaged DLL for display, combining its package ingredient with PE header details
 * and a signature flag. The constructor reuses the PE analysis and signing result cached on the
 * ingredient, and computes and stores them back only when they are absent. Several wrappers of the
 * same ingredient therefore share one PE analysis. The Get properties turn these facts into
 * display strings and return an empty string when the underlying data is missing. Two WPF
 * properties grey out and annotate files that were removed from the package.
 */
using RepackageMsix.PeInfo;
using System;
using System.Linq;

namespace RepackageMsix.Analysis
{
    public class AnalyzedDll
    {
        public Ingredient ingredient;
        public AnalyzedPeInfo peinfo;
        /// <summary>
        /// Null means the signature state is not determined. This class only ever sets it to true,
        /// because an unsigned file leaves it null.
        /// </summary>
        public bool? isSigned = null;
        public bool WasRemovedFromPackage { get; set; }

        /// <summary>
        /// Returns the last path segment of the package name; for example, VFS\SystemX86\a.dll
        /// gives a.dll.
        /// </summary>
        public string GetFileName
        {
            get
            {
                if (ingredient != null && ingredient.PackageName != null)
                {
                    if (ingredient.PackageName.Contains('\\'))
                    {
                        return ingredient.PackageName.Substring(ingredient.PackageName.LastIndexOf('\\') + 1);
                    }
                    else
                    {
                        return ingredient.PackageName;
                    }
                }
                return "";
            }
        }
        public string GetFilePath
        {
            get
            {
                if (ingredient != null)
                {
                    return ingredient.PackageName;
                }
                return "";
            }
        }

        /// <summary>
        /// Returns everything before the last backslash of the package path, or an empty string for
        /// a file at the package root. For example, VFS\SystemX86\a.dll gives VFS\SystemX86.
        /// </summary>
        public string GetPackageParentFolder
        {
            get
            {
                var ow = GetFilePath;
                if (ow.Contains("\\"))
                {
                    return ow.Substring(0, ow.LastIndexOf("\\"));
                }
                return "";
            }
        }

        /// <summary>
        /// Looks up the brush by key in the application's resources. The as cast yields null if
        /// that entry is not a SolidColorBrush.
        /// </summary>
        public System.Windows.Media.SolidColorBrush GetFilenameForeground
        {
            get
            {
                if (WasRemovedFromPackage)
                {
                    return System.Windows.Application.Current.Resources["BasicForegroundDisabled"] as System.Windows.Media.SolidColorBrush;
                }
                return System.Windows.Application.Current.Resources["BasicForeground"] as System.Windows.Media.SolidColorBrush;
            }
        }
        public System.Windows.Controls.ToolTip GetFilenameTooltip
        {
            get
            {
                if (WasRemovedFromPackage)
                {
                    return new System.Windows.Controls.ToolTip() { Content = "This file has been removed from the package by the VCRuntime fixup." };
                }
                return null;
            }
        }

        public string GetBitness
        {
            get
            {
                if (peinfo != null)
                {
                    switch (peinfo.bitwin.exebittype)
                    {
                        case PeInfo.ExeBitType.x86: return "32-bit";
                        case PeInfo.ExeBitType.x64: return "64-bit";
                        case PeInfo.ExeBitType.AnyCPU:
                            // Only a prefer32bit of exactly true is shown as prefer 32; every
                            // other value is shown as prefer 64.
                            if (peinfo.bitwin.prefer32bit == true)
                                return "AnyCPU (prefer 32)";
                            else
                                return "AnyCPU (prefer 64)";
                        case PeInfo.ExeBitType.Maybe16Bit: return "16-bit";
                        case PeInfo.ExeBitType.NOTPEFORMAT: return "Not a winpe file";
                        case ExeBitType.Unknown:
                        default: return "unknown";
                    }       
                }
                return "";
            }
        }

        public string GetWindowsType
        {
            get
            {
                if (peinfo != null)
                {
                    switch (peinfo.bitwin.exewintype)
                    {
                        case ExeWinType.Console: return "Console";
                        case ExeWinType.Gui: return "Gui";
                        case ExeWinType.Native: return "Native";
                        case ExeWinType.NOTPEFORMAT: return "Not WinPE";
                        case ExeWinType.Unknown:
                        default: return "Unknown";
                    }
                }
                return "";
            }
        }

        public string GetMachineType
        {
            get
            {
                if (peinfo != null)
                {
                    switch (peinfo.machineType)
                    {
                        case 0x14c:
                            return "I386 (0x14c)";
                        case 0x8664:
                            return "Amd64 (0x8664)";
                        case 0x200:
                            return "IA64 (0x200)";
                        // Machine values not listed above are shown in upper-case hex without a
                        // prefix; for example, 0x1c0 gives other (1C0).
                        default:
                            return "other (" + peinfo.machineType.ToString("X")+")";
                    }
                }
                return "";
            }
        }

        public string GetIsDotnet
        {
            get
            {
                if (peinfo != null)
                {
                    if (peinfo.isDotNet)
                    {
                        // The named version from GetDotNetNamedVersion is appended only when a
                        // runtime version string was recorded.
                        if (peinfo.DotRuntimeVersion != null)
                        {
                            return "true (" + peinfo.GetDotNetNamedVersion + ")";
                        }
                        else
                        {
                            return "true";
                        }
                    }
                    else
                    {
                        return "false";
                    }
                }
                return "";
            }
        }
        
        public string GetIsNativeImage
        {
            get
            {
                if (peinfo != null)
                {
                    // A .ni. in the package file name also counts as a native image, even when the
                    // PE analysis says otherwise.
                    if (peinfo.isNativeImage || ingredient.PackageName.Contains(".ni."))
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
        public string GetIsSigned
        {
            get
            {
                // Shows True or False, or an empty string while the signature state is still
                // unknown.
                return isSigned.ToString();
            }
        }


        public AnalyzedDll(Ingredient ing)
        {
            ingredient = ing;
            // The analysis results are cached on the shared ingredient, so later wrappers of the
            // same ingredient skip reading the file again.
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
                // An unsigned file leaves isSigned null, so the cached value stays null and the
                // next wrapper for this ingredient checks the file again.
                ing.isSigned = isSigned;
            }
        }

        /// <summary>
        /// CreateFromSignedFile throws when the file has no Authenticode signature or cannot be
        /// read. The empty catch turns that failure into an isSigned that stays null.
        /// </summary>
        private void GetCertExistance()
        {
            try
            {
                var exec = System.Security.Cryptography.X509Certificates.X509Certificate.CreateFromSignedFile(ingredient.SourceName);
                if (exec != null)
                {
                    isSigned = true;
                }
            }
            catch { }
        }
    }

}
