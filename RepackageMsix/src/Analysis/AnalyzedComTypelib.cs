/*
 * Reads one type library registration from a virtual registry key into flat properties: GUID,
 * version, display name, flags, help directory and the 32-bit and 64-bit file paths. It also
 * records whether the GUID can be used. The constructor does all parsing from the key's subtree
 * and keeps the key. Other code may later attach the matching manifest entry through
 * ManifestTypeLib or ManifestTypeLib4 and set IsPresentInManifest. The read-only Get properties
 * then derive fixability, manifest kind and proxy-stub text from that stored state. The kept key
 * is read again only to tell whether the registration sits under a WOW6432Node path.
 */
namespace RepackageMsix.Analysis
{
    using Microsoft.Win32;
    using global::RepackageMsix.IPackage.Com;
    using global::RepackageMsix.IPackage.Com4;
    using global::RepackageMsix.IPackage.GeneralTypes;
    using global::RepackageMsix.Statics;
    using System;
    using System.Security.AccessControl;

    public class AnalyzedComTypelib
    {
        public string TypelibGuid { get; set; }
        public string Version { get; set; }
        public string DisplayName { get; set; }
        /// <summary>
        /// Original*Path keeps the value read from the registry, while Win*Path starts as a copy of
        /// it, so the two can be compared after Win*Path is changed.
        /// </summary>
        public string OriginalWin32Path { get; set; }
        public string Win32Path { get; set; }
        public bool IsWin32FileInPackage { get; set; }
        public string OriginalWin64Path { get; set; }
        public string Win64Path { get; set; }
        public bool IsWin64FileInPackage { get; set; }
        public string Flags { get; set; }
        public string HelpDir { get; set; }
        public bool isVB6Runtime { get; set; } = false;

        public bool IsPresentInManifest { get; set; } = false;
        /// <summary>
        /// Set true by the constructor when the GUID has braces but its inner text fails
        /// validation; WhyNotFixable then holds the reason text.
        /// </summary>
        public bool IsNotFixable { get; set; } = false;
        public string WhyNotFixable { get; set; }

        /// <summary>
        /// When both are set, GetManifestType and the proxy-stub getters use ManifestTypeLib and
        /// ignore ManifestTypeLib4.
        /// </summary>
        public global::RepackageMsix.IPackage.Com.TypeLib ManifestTypeLib { get; set; } = null;
        public global::RepackageMsix.IPackage.Com4.TypeLib ManifestTypeLib4 { get; set; } = null;

        /// <summary>
        /// Kept after construction so IsFromWowRegistration can inspect the key's full path.
        /// </summary>
        private VRegKey _RegKey;

        /// <summary>
        /// A null key leaves every property at its default, with no parsing and no exception.
        /// </summary>
        public AnalyzedComTypelib(VRegKey RegKey)
        {
            this._RegKey = RegKey;

            if(_RegKey!=null)
            {

                // The key's own name is taken as the GUID text, so it must carry surrounding
                // braces to reach the validity check below.
                this.TypelibGuid = RegKey.KeyName;

                if(TypelibGuid != null)
                {
                    //check guid format
                    if(!TypelibGuid.StartsWith("{") || !TypelibGuid.EndsWith("}"))
                    {
                        this.IsNotFixable = false;
                        WhyNotFixable = "Typelib GUID is not in expected format with curly braces";
                    }
                    else
                    {
                        //we'll trim the curleys, to sanitize for check if GUID is valid.
                        string sanitizedGuid = StaticClass.Guid_RemoveBracketsLowerCase(TypelibGuid);

                        if(!global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_GUID_String(sanitizedGuid))
                        {
                            this.IsNotFixable = true;
                            WhyNotFixable = "Typelib GUID is not in valid GUID format";
                        }
                    }


                }


                // Each version subkey overwrites Version and DisplayName, so with several versions
                // the last one enumerated wins. Flags, HelpDir and paths keep an earlier version's
                // value when a later version does not set them.
                foreach(VRegKey v in RegKey.SubKeys)
                {
                    this.Version = v.KeyName;
                    this.DisplayName = v.DefaultValueString;

                    foreach(VRegKey key in v.SubKeys)
                    {
                        // Names are compared after ToLower, so FLAGS, Flags and flags all match.
                        if(key.KeyName.ToLower().Equals("flags") == true)
                        {
                            this.Flags = key.DefaultValueString;
                        }
                        else if(key.KeyName.ToLower().Equals("helpdir") == true)
                        {
                            this.HelpDir = key.DefaultValueString;
                        }
                        else
                        {
                            // Any other subkey is searched one level deeper for win32 and win64
                            // keys, whose default values hold the file paths; other child names
                            // are ignored.
                            foreach(VRegKey bitkey in key.SubKeys)
                            {
                                if(bitkey.KeyName.ToLower().Equals("win32"))
                                {
                                    this.OriginalWin32Path = bitkey.DefaultValueString;
                                    this.Win32Path = this.OriginalWin32Path;
                                }
                                else if(bitkey.KeyName.ToLower().Equals("win64"))
                                {
                                    this.OriginalWin64Path = bitkey.DefaultValueString;
                                    this.Win64Path = this.OriginalWin64Path;
                                }

                            }
                        }
                    }
                }

            }

        }

        /// <summary>
        /// True only when the key's full path contains WOW6432NODE\ in any letter case; a null key
        /// gives false.
        /// </summary>
        public bool IsFromWowRegistration
        {
            get
            {
                if(this._RegKey!=null)
                {
                    if(this._RegKey.FullKeyPath.ToUpper().Contains("WOW6432NODE\\")==true)
                    {
                        return true;
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Entries already in the manifest count as neither fixable nor not fixable, so
        /// GetIsFixable and GetIsNotFixable are both false for them; otherwise the two are exact
        /// opposites of each other.
        /// </summary>
        public bool GetIsFixable
        {
            get
            {
                if(this.IsPresentInManifest)
                {
                    return false;
                }

                //what is fixable
                if(this.IsNotFixable ==false) // true is set if guid format is bad
                {
                    return true;
                }
                return false;
            }
        }

        public bool GetIsNotFixable
        {
            get
            {
                if(this.IsPresentInManifest)
                {
                    return false;
                }

                if(this.IsNotFixable == true)
                {
                    return true;
                }
                return false;

            }
        }

        /// <summary>
        /// Returns "COM" or "COM4" for whichever manifest entry is attached, preferring
        /// ManifestTypeLib, or null when neither is attached.
        /// </summary>
        public string GetManifestType
        {
            get
            {
                if(ManifestTypeLib != null)
                {
                    return "COM";
                }
                if(ManifestTypeLib4 != null)
                {
                    return "COM4";
                }

                return null;
            }
        }

        public string GetManifestProxyStub
        {
            get
            {
                if(ManifestTypeLib != null)
                {
                    return ManifestTypeLib.ProxyStubClsid;
                }

                else if(ManifestTypeLib4 != null)
                {
                    //4 has no proxy stub
                }

                return null;
            }
        }

        /// <summary>
        /// Returns the label only when the attached ManifestTypeLib has a proxy-stub CLSID matching
        /// one of the listed patterns. Every other case, including a COM4 entry or a null CLSID,
        /// gives null.
        /// </summary>
        public string GetIsProxyStubUniversal
        {
            get
            {
                if(ManifestTypeLib != null)
                {
                    //check to see if it's standard universal marshaller
                    if(ManifestTypeLib.ProxyStubClsid != null)
                    {
                        // Braces are removed so the prefix test starts at the first hex digit. For
                        // example, {00020424-0000-0000-C000-000000000046} becomes
                        // 00020424-0000-0000-C000-000000000046. That matches the 0002042 prefix
                        // and the fixed suffix, compared case-insensitively.
                        string proxyguid = ManifestTypeLib.ProxyStubClsid.Replace("{", "").Replace("}", "");


                        // 000204xx is a known proxy
                        if(proxyguid.StartsWith("0002042", StringComparison.InvariantCultureIgnoreCase) && proxyguid.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return "Uses Universal Proxy";
                        }

                        else if(proxyguid.StartsWith("000204EF", StringComparison.InvariantCultureIgnoreCase) && proxyguid.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return "Uses Universal Proxy";
                        }

                        else if(proxyguid.StartsWith("00020430", StringComparison.InvariantCultureIgnoreCase) && proxyguid.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                        {
                            return "Uses Universal Proxy";
                        }
                    }

                }
                else if(ManifestTypeLib4 != null)
                {
                    //type 4 has no proxy stub
                }

                return null;
            }
        }

    }
}
