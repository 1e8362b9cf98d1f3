/*
 * Plain data holders that the analysis fills and then reads back through their properties. They
 * cover a code-page result with its encoding name and whether the AppX manifest already covers it,
 * and paired lists of AppX and MSIX file paths found inside a package. They also cover COM ProgId
 * and COM class records, and a COM short-name wrapper around either a registry key or a registry
 * value. Apart from the ProgId colour and the Clear method, the classes hold no logic of their
 * own.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedActiveCodePage
        {
        public bool IsAlreadyCoveredInAppXManifest { get; set; }
        public string EncodingName { get; set; } = string.Empty;

        public Ingredient ingredient;

        public AnalyzedActiveCodePage() { }
        }

    public class AnalyzedAppXMsixFileInPackage
        {
        public string PackagePath { get; set; }
        public AnalyzedAppXMsixFileInPackage(string packagePath)
            {
            PackagePath = packagePath;
            }
        }

    public class AnalyzedAppXMsixFilesInPackage
        {
        public List<AnalyzedAppXMsixFileInPackage> AnalyzedAppXFileInPackageList { get; set; } = new List<AnalyzedAppXMsixFileInPackage>();
        public List<AnalyzedAppXMsixFileInPackage> AnalyzedMsixFileInPackageList { get; set; } = new List<AnalyzedAppXMsixFileInPackage>();

        /// <summary>
        /// Empties both lists in place and keeps the list objects themselves, so any reference held
        /// elsewhere sees the cleared contents.
        /// </summary>
        public void Clear()
            {
            AnalyzedAppXFileInPackageList.Clear();
            AnalyzedMsixFileInPackageList.Clear();
            }

        public AnalyzedAppXMsixFilesInPackage() { }
        }
    public class AnalyzedComProgId
        {
        public string ProgId { get; set; }


        public string DisplayName { get; set; }

        public string CurrentVersion { get; set; }

        public string CLSID { get; set; }

        public bool isInManifest {  get; set; } 
        public bool IsFixable { get; set; }

        public string WhyNotFixable {  get; set; }

        /// <summary>
        /// Display colour that follows isInManifest: the shared Brushes.Green when true and
        /// Brushes.Red otherwise, recomputed on every read.
        /// </summary>
        public SolidColorBrush isIManifestColor
            {
            get
                {
                if (isInManifest)
                    {
                    return Brushes.Green;
                    }
                return Brushes.Red;
                }
            }
        public AnalyzedComProgId() { }
        }


    public class AnalyzedCOMRecord
        {
        public string CLSID {  get; set; }

        public string Version { get; set; }

        public string Assembly {get; set; }

        public string Class { get; set; }

        public string RuntimeVersion { get; set; }

        public bool IsWowEntry {  get; set; }

        public bool isCompleteEntry { get; set; }

        public AnalyzedCOMRecord() { }
        }
    public class AnalyzedCOMShortName
        {
        public VRegItem VRegItem { get; set; }
        public VRegKey VRegKey { get; set; }

        /// <summary>
        /// Each constructor sets only one of VRegKey and VRegItem and leaves the other null, so
        /// readers must check which one is present.
        /// </summary>
        public AnalyzedCOMShortName(VRegKey keyItem)
            {
            this.VRegKey = keyItem; 
            }

        public AnalyzedCOMShortName(VRegItem vRegItem)
            {
            this.VRegItem = vRegItem;
            }
        }
    }
