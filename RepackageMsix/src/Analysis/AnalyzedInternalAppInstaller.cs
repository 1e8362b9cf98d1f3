/*
 * Gathers an app's auto-update settings from two places: the manifest's Uap13 AutoUpdate
 * AppInstaller file reference, and the first ingredient whose name looks like an App Installer
 * file. The constructor does all the work in one pass. It records whether the file is referenced
 * and present, then loads that file's XML and copies selected attributes and elements into string
 * and flag properties. Values are kept as raw text and are not parsed into numbers or booleans.
 * Load or parse failures are absorbed, so callers see whatever was filled in before the failure.
 */
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.Analysis
{
    public class AnalyzedInternalAppInstaller
    {
        public string AppInstallerUri { get; set; }
        public string UpdateURI { get; set; }
        public string Version { get; set; }
        public string MainBundleUri { get; set; }
        public string MainBundleVersion { get; set; }
        public string MainPackageUri { get; set; }
        public string MainPackageVersion { get; set; }
        public bool OnLaunchPresent { get; set; }
        public string UpdateHours { get; set; }
        public string UpdateShowPrompt { get; set; }
        public string UpdateBlocksActivation { get; set; }
        public string ForceUpdateFromAnyVersion { get; set; }
        public bool AutomaticBackgroundTask { get; set; }
        /// <summary>
        /// IsPresentInManifest is true only when the manifest names a file. FileIsPresent is true
        /// whenever an ingredient name matched, even if its XML could not be read.
        /// </summary>
        public bool IsPresentInManifest { get; set; } = false;
        public bool FileIsPresent { get; set; } = false;
        /// <summary>
        /// Starts as the manifest's File value, then is replaced by the matched ingredient's
        /// PackageName in its original casing.
        /// </summary>
        public string RelativePath { get; set; }
        /// <summary>
        /// Prefers the root element's Uri attribute and falls back to the last UpdateUri element
        /// read. For example, with no Uri attribute but an UpdateUri of X, it returns X; it returns
        /// null when neither was found.
        /// </summary>
        public string EffectiveUpdateUri
        {
            get
            {
                if (AppInstallerUri != null) return AppInstallerUri;
                if (UpdateURI != null) return UpdateURI;
                return null;
            }
        }

        /// <summary>
        /// man_Properties may be null, as may any link down to File. The ingredients list must not
        /// be null, because it is enumerated directly.
        /// </summary>
        public AnalyzedInternalAppInstaller(global::RepackageMsix.IPackage.Foundation.Properties man_Properties, List<Ingredient> ingredients)
        {
            if (man_Properties != null && man_Properties.Uap13_AutoUpdate != null && man_Properties.Uap13_AutoUpdate.AppInstaller != null && man_Properties.Uap13_AutoUpdate.AppInstaller.File != null)
            {
                IsPresentInManifest = true;
                RelativePath = man_Properties.Uap13_AutoUpdate.AppInstaller.File;                
            }
            // Suffixes tested case-insensitively against each ingredient's PackageName; for
            // example, "Setup\App.AppInstaller" lowercases to end with ".appinstaller".
            var tblMatch = new List<string>
            {
                ".appinstaller",
                "appinstaller.xml"
            };
            if (RelativePath != null)
            {
                // The manifest path is tried first within each ingredient's check. Ingredients are
                // still visited in list order, so the first ingredient matching any entry wins.
                tblMatch.Insert(0, RelativePath.ToLower());
            }
            
            // Next, find the ingredient's source (which should point to an appinstaller.xml)
            foreach (var i in ingredients)
            {
                bool found = false;
                foreach (var match in tblMatch)
                {
                    // The entries are already lower case, so lowering PackageName alone makes the
                    // test ignore case.
                    if (i.PackageName.ToLower().EndsWith(match))
                    {
                        found = true;
                        RelativePath = i.PackageName;
                        break;
                    }
                }
                if (found)
                {
                    FileIsPresent = true;
                    XmlDocument xmlDoc = new XmlDocument();
                    // With no resolver, Load does not fetch external DTDs or entities that the
                    // file refers to.
                    xmlDoc.XmlResolver = null;
                    // Any exception from loading or reading is caught and discarded. Fields
                    // assigned before it keep their values, and control still reaches the break
                    // below.
                    try
                    {
                        // Reads from the ingredient's SourceName, not from the PackageName that
                        // was matched.
                        xmlDoc.Load(i.SourceName);
                        XmlNodeList appinstaller = xmlDoc.GetElementsByTagName("AppInstaller");
                        // Values are read only when exactly one AppInstaller element exists. With
                        // zero or several, every field stays unset while FileIsPresent remains
                        // true.
                        if (appinstaller != null && appinstaller.Count == 1)
                        {
                            XmlNode AppInstaller = appinstaller[0];

                            // Attribute names are compared exactly, with no namespace trimming,
                            // unlike the child element names below.
                            foreach (XmlAttribute a in AppInstaller.Attributes)
                            {
                                switch (a.Name)
                                {
                                    case "Uri":
                                        AppInstallerUri = a.Value;
                                        break;
                                    case "Version":
                                        Version = a.Value;
                                        break;
                                }
                            }

                            foreach (XmlNode n in AppInstaller.ChildNodes)
                            {
                                // Child element names pass through Statics.Trim_NS before
                                // matching; unmatched names are ignored.
                                switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(n.Name))
                                {
                                    case "MainPackage":
                                    case "MainBundle":
                                    case "Package":
                                    case "Bundle":
                                    case "Packages":
                                    case "RelatedPackages":
                                    case "Dependencies":
                                    case "OptionalPackages":
                                        // We're not currently doing anything with any of these
                                        break;
                                    case "UpdateSettings":
                                        foreach (XmlNode u in n.ChildNodes)
                                        {
                                            switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(u.Name))
                                            {
                                                // The presence of OnLaunch alone sets the flag. Its
                                                // three attributes are copied as raw strings and
                                                // stay null when absent.
                                                case "OnLaunch":
                                                    OnLaunchPresent = true;
                                                    foreach (XmlAttribute a in u.Attributes)
                                                    {
                                                        switch (a.Name)
                                                        {
                                                            case "HoursBetweenUpdateChecks":
                                                                UpdateHours = a.Value;
                                                                break;
                                                            case "ShowPrompt":
                                                                UpdateShowPrompt = a.Value;
                                                                break;
                                                            case "UpdateBlocksActivation":
                                                                UpdateBlocksActivation = a.Value;
                                                                break;
                                                        }
                                                    }
                                                    break;
                                                // Recorded by presence only; the element's content
                                                // is not read.
                                                case "AutomaticBackgroundTask":
                                                    AutomaticBackgroundTask = true;
                                                    break;
                                                case "ForceUpdateFromAnyVersion":
                                                    ForceUpdateFromAnyVersion = u.InnerText;
                                                    break;
                                            }
                                        }
                                        break;
                                    case "UpdateUris":
                                    case "RepairUri":
                                    case "RepairUris":
                                    case "MainPackageType":
                                        // Each UpdateUri child overwrites UpdateURI, so when these
                                        // sections hold several UpdateUri elements, the last one
                                        // in document order is kept.
                                        foreach (XmlNode u in n.ChildNodes)
                                        {
                                            if ((global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(u.Name)) == "UpdateUri")
                                            {
                                                UpdateURI = u.InnerText;
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    catch
                    {

                    }
                    // Stops after the first matching ingredient, whether or not its XML was read.
                    break;
                }
            }
        }
    }
}
