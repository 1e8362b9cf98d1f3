/*
 * Holds one type library found in a registry dump and compares it with the package manifest. The
 * constructor reads the GUID, version, name, flags, help folder and Win32/Win64 paths from the key
 * tree. Callers then set the manifest entries and the fixability flags, and the read-only
 * properties report status from them.
 */
using RepackageMsix.IPackage;
using System;
using System.Linq;
using System.Windows.Media.Media3D;

namespace RepackageMsix.Analysis
{
	public class AnalyzedTypelib
	{
		/// <summary>
		/// Null leaves every string property null and makes IsFromWowRegistration false.
		/// </summary>
		VRegKey _RegKey;
		public string TypelibGuid { get; set; }		
		public string Version { get; set; }
		public string DisplayName { get; set; }
		public string Win32Path { get; set; }
		public bool IsWin32FileInPackage { get; set; }
		public string Win64Path { get; set; }
		public bool IsWin64FileInPackage { get; set; }
		public string Flags { get; set; }
		public string HelpDir { get; set; }
		public bool IsPresentInManifest { get; set; } = false;
		public bool IsNotFixable { get; set; } = false;
		public string WhyNotFixable { get; set; }

		public IPackage.Com.TypeLib ManifestTypeLib { get; set; }
		public IPackage.Com4.TypeLib ManifestTypeLib4 { get; set; }

		public AnalyzedTypelib(VRegKey RegKey)
		{
			_RegKey = RegKey;
			if (_RegKey != null)
			{
				TypelibGuid = RegKey.KeyName;
				// Each version subkey overwrites Version, DisplayName and the paths, so the values
				// left are from the last subkey enumerated.
				foreach (VRegKey VRK in _RegKey.SubKeys)
				{
					Version = VRK.KeyName;
					DisplayName = VRK.DefaultValueString;
					foreach (var VRK2 in VRK.SubKeys)
					{
						if (VRK2.KeyName.ToLower().Equals("flags")) Flags = VRK2.DefaultValueString;
						else if (VRK2.KeyName.ToLower().Equals("helpdir")) HelpDir = VRK2.DefaultValueString;
						else
						{
							// Any subkey other than flags or helpdir is searched for win32 and
							// win64 children; name matching is case-insensitive.
							foreach (var VRK3 in VRK2.SubKeys)
							{
								if (VRK3.KeyName.ToLower().Equals("win32")) Win32Path = VRK3.DefaultValueString;
								else if (VRK3.KeyName.ToLower().Equals("win64")) Win64Path = VRK3.DefaultValueString;
							}
						}
					}
				}
			}
		}

		public bool IsFromWowRegistration
		{
			get
			{
				// The path is upper-cased first, so any casing of the WOW6432Node segment counts.
				if (_RegKey != null && _RegKey.FullKeyPath.ToUpper().Contains("WOW6432NODE\\")) return true;
				return false;
			}
		}
		public bool GetIsFixable
		{
			get
			{
				// An entry already in the manifest counts as neither fixable nor not fixable;
				// otherwise this and GetIsNotFixable are opposites.
				if (this.IsPresentInManifest) return false;
				if (this.IsNotFixable == false)
				{
					return true;
				}
				else return false;
			}
		}

		public bool GetIsNotFixable
		{
			get
			{
				if (this.IsPresentInManifest) return false;
				if (this.IsNotFixable == true)
				{
					return true;
				}
				else return false;
			}
		}
		public string GetManifestType
        {
            get
            {
				// When both manifest entries are set, COM wins.
				if (ManifestTypeLib != null) return "COM";
				if (ManifestTypeLib4 != null) return "COM4";
				else return null;
            }
        }
		public string GetManifestProxyStub
		{
			get
			{
				if(ManifestTypeLib != null) return ManifestTypeLib.ProxyStubClsid;
				if (ManifestTypeLib4 != null) return null;
				else return null;
			}
		}
		public string GetIsProxyStubUniversal
        {
			get
			{

				if (ManifestTypeLib != null)
                {
					if (ManifestTypeLib.ProxyStubClsid != null)
					{
						// Braces are stripped so both braced and bare GUIDs match. The first
						// prefix has seven digits, so any final hex digit in that group matches.
						// Anything else, including Com4 entries, gives null.
						string cleaned = ManifestTypeLib.ProxyStubClsid.Replace("{", "").Replace("}","");
						if (cleaned.StartsWith("0002042", StringComparison.InvariantCultureIgnoreCase) && cleaned.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase)) return "Uses Universal Proxy";
						if (cleaned.StartsWith("000204EF", StringComparison.InvariantCultureIgnoreCase) && cleaned.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase)) return "Uses Universal Proxy";
						if (cleaned.StartsWith("00020430", StringComparison.InvariantCultureIgnoreCase) && cleaned.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase)) return "Uses Universal Proxy";
					}
                }
                else
                {
					if (ManifestTypeLib4 != null) return null;
				}
				return null;
			}

        }
    }
}
