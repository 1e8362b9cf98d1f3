/*
 * Models one COM interface registration read from a virtual registry key and tracks whether it is,
 * or can be, declared in the package manifest. The constructor takes the key name as the interface
 * GUID and checks its bracketed form. It then reads the ProxyStubClsid, ProxyStubClsid32, Forward
 * and TypeLib subkeys, borrowing missing proxy and type library values from interfaces linked
 * through SynchronousInterface or AsynchronousInterface. The read-only properties classify the
 * result for callers: manifest presence, fixability, WOW64 origin and whether a proxy CLSID
 * matches a set of known patterns. ReplaceProxyGuid later rewrites the proxy CLSID both in the
 * held key's subkeys and in these properties.
 */
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Linq;

namespace RepackageMsix.Analysis
{
    public class AnalyzedComInterface
    {
        public string InterfaceGuid { get; set; }
        public string Moniker { get; set; }
        public string ProxyStubClsid { get; set; }
        public string ProxyStubClsid32 { get; set; }
        public string TypelibGuid { get; set; }
        public string ForwardInterface { get; set; }
        public VRegKey ForwardIfVRegKey { get; set; }
        public string Version { get; set; }

        /// <summary>
        /// Set by callers. When true, GetIsFixable and GetIsNotFixable both return false.
        /// IsInManifest does not read it and looks at the manifest objects and IsFixed instead.
        /// </summary>
        public bool IsPresentInManifest { get; set; }

        public IPackage.Com.Interface ManifestInterface { get; set; }
        public IPackage.Com4.Interface ManifestInterface4 { get; set; }

        /// <summary>
        /// IsInManifest counts a fixed interface as being in the manifest even when neither
        /// manifest interface object is set.
        /// </summary>
        public bool IsFixed { get; set; }       

        /// <summary>
        /// The constructor sets this when the interface GUID is malformed and puts the reason in
        /// WhyNotFixable; the public setter lets callers set it as well.
        /// </summary>
        public bool IsNotFixable { get; set; }
        public string WhyNotFixable { get; set; }

        /// <summary>
        /// The key passed to the constructor. ReplaceProxyGuid writes new proxy values into its
        /// subkeys.
        /// </summary>
        public VRegKey _RegKey;

        /// <summary>
        /// True when either proxy CLSID, with braces removed and compared without regard to case,
        /// starts with 0002042, 000204EF or 00020430 and ends with -0000-0000-C000-000000000046.
        /// The seven-character prefix 0002042 covers 00020420 through 0002042F. Example:
        /// {00020424-0000-0000-C000-000000000046} becomes 00020424-0000-0000-C000-000000000046 and
        /// matches the first test. ProxyStubClsid is checked first, but a match on either one is
        /// enough.
        /// </summary>
        public bool IsProxy4Universal
        {
            get
            {
                if (ProxyStubClsid != null)
                {
                    var itm = ProxyStubClsid.Replace("{", "").Replace("}", "");
                    if (itm.StartsWith("0002042", StringComparison.InvariantCultureIgnoreCase) &&
                        itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    else if (itm.StartsWith("000204EF", StringComparison.InvariantCultureIgnoreCase) && itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    else if (itm.StartsWith("00020430", StringComparison.InvariantCultureIgnoreCase) && itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                if (ProxyStubClsid32 != null)
                {
                    var itm = ProxyStubClsid32.Replace("{", "").Replace("}", "");
                    if (itm.StartsWith("0002042", StringComparison.InvariantCultureIgnoreCase) &&
                        itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    if (itm.StartsWith("000204EF", StringComparison.InvariantCultureIgnoreCase) &&
                        itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                    if (itm.StartsWith("00020430", StringComparison.InvariantCultureIgnoreCase) &&
                        itm.EndsWith("-0000-0000-C000-000000000046", StringComparison.InvariantCultureIgnoreCase))
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// True when either manifest interface object is attached or the interface was marked
        /// fixed; IsPresentInManifest is not consulted.
        /// </summary>
        public bool IsInManifest
        {
            get
            {
                if (ManifestInterface != null  || ManifestInterface4 != null)
                    return true;

                if (IsFixed == true)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// An entry already present in the manifest is reported as neither fixable nor unfixable.
        /// Otherwise this is the negation of IsNotFixable, so GetIsFixable and GetIsNotFixable
        /// never both return true.
        /// </summary>
        public bool GetIsFixable
        {
            get
            {

                if (IsPresentInManifest == true)
                    return false;

                if (IsNotFixable != true)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Mirrors IsNotFixable, except that it returns false once IsPresentInManifest is set.
        /// </summary>
        public bool GetIsNotFixable
        {
            get
            {
                if (IsPresentInManifest == true)
                    return false;

                if (IsNotFixable == true)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Compares the upper-cased key path against WOW6432NODE followed by a backslash. A path
        /// such as HKLM\Software\Wow6432Node\Interface\{…} counts, while a path that ends with the
        /// node name itself does not.
        /// </summary>
        public bool IsFromWowRegistration
        {
            get
            {
                if (_RegKey != null && _RegKey.FullKeyPath.ToUpper().Contains("WOW6432NODE\\"))
                    return true;

                return false;
            }
        }
        /// <summary>
        /// Returns the key's default value, or null when the object was built without a key.
        /// </summary>
        public string GetRegKeyDefault
        {
            get
            {
                if (_RegKey != null)
                {
                    return _RegKey.DefaultValueString;
                }
                return null;
            }
        }

        /// <summary>
        /// A null key yields an object with every property unset. Otherwise values come only from
        /// the key and its direct subkeys, plus whatever a linked interface supplies.
        /// </summary>
        public AnalyzedComInterface(VRegKey RegKey)
        {
            _RegKey = RegKey;

            if (_RegKey != null)
            {
                InterfaceGuid = RegKey.KeyName;
                Moniker = RegKey.DefaultValueString;
                if (InterfaceGuid != null)
                {
                    // The braces are checked first and the inner text second. For example, 1234
                    // fails the brace test and never reaches the GUID validator, while {abc}
                    // passes it and then fails validation. Either failure only marks the interface
                    // unfixable; reading the subkeys still goes on.
                    if (!InterfaceGuid.StartsWith("{") || !InterfaceGuid.EndsWith("}"))
                    {
                        IsNotFixable = true;
                        WhyNotFixable = "Invalid Interface GUID format with brackets.";
                    }
                    else if (IPackage.GeneralTypes.Statics.Validate_GUID_String(StaticClass.Guid_RemoveBracketsLowerCase(InterfaceGuid)) != true)
                    {
                        IsNotFixable = true;
                        WhyNotFixable = "Interface GUID is not in valid GUID format";
                    }
                }

                // Subkey names are matched without regard to case, and values are assigned in the
                // order the subkeys are visited. A ProxyStubClsid subkey met after a Synchronous
                // or Asynchronous link overwrites the value the link filled in. One met before the
                // link stops the link from filling it.
                foreach (VRegKey subkey in _RegKey.SubKeys)
                {
                    if (subkey.KeyName.Equals("ProxyStubClsid", StringComparison.InvariantCultureIgnoreCase))
                        ProxyStubClsid = subkey.DefaultValueString;
                    else if (subkey.KeyName.Equals("ProxyStubClsid32", StringComparison.InvariantCultureIgnoreCase))
                        ProxyStubClsid32 = subkey.DefaultValueString;
                    else if (subkey.KeyName.Equals("Forward", StringComparison.InvariantCultureIgnoreCase))
                        ForwardInterface = subkey.DefaultValueString;
                    else if (subkey.KeyName.Equals("TypeLib", StringComparison.InvariantCultureIgnoreCase))
                    {
                        TypelibGuid = subkey.DefaultValueString;
                        // Only the low byte of the Version value's data type is compared with the
                        // registry type codes. REG_NONE gives an empty Version, the three string
                        // types are converted from the raw data, and any other type leaves Version
                        // unset. Any exception is swallowed, and the TypeLib GUID already read is
                        // kept.
                        try
                        {
                            var rgItem = subkey.FindSubItem("Version");
                            if (rgItem != null)
                            {
                                if ((rgItem.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_NONE)
                                {
                                    Version = "";
                                }
                                else if ((rgItem.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ || (rgItem.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ ||
                                    ((rgItem.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                                {
                                    Version = StaticClass.Reg_DataArrayToString(rgItem.Data);
                                }
                            }
                        }
                        catch { }
                    }
                    else if (subkey.KeyName.Equals("SynchronousInterface", StringComparison.InvariantCultureIgnoreCase) ||
                        subkey.KeyName.Equals("AsynchronousInterface", StringComparison.InvariantCultureIgnoreCase))
                    {
                        var ItfGuid = subkey.DefaultValueString;
                        if (ItfGuid != null)
                        {
                            // The linked GUID is looked up as a sibling key under the same parent.
                            // A link to an interface that is not registered there finds nothing
                            // and is ignored.
                            var itfReg = _RegKey.ParentKey.FindSubkey(ItfGuid);
                            if (itfReg != null)
                            {
                                // A full analysis of the linked key is built only to copy its
                                // proxy and type library values. Each value is taken only when
                                // this interface has none yet, and that analysis may itself follow
                                // further links.
                                var aci = new AnalyzedComInterface(itfReg);
                                if (aci.ProxyStubClsid != null && ProxyStubClsid == null)
                                {
                                    ProxyStubClsid = aci.ProxyStubClsid;
                                }
                                if (aci.ProxyStubClsid32 != null && ProxyStubClsid32 == null)
                                {
                                    ProxyStubClsid32 = aci.ProxyStubClsid32;
                                }
                                if (aci.TypelibGuid != null && TypelibGuid == null)
                                {
                                    TypelibGuid = aci.TypelibGuid;
                                }
                            }

                        }
                    }
                }
            }
        }
        
        public string NeedToReplaceProxyWithThis;
        /// <summary>
        /// Holds the old proxy CLSID, in lower case and without braces, from the last replacement
        /// ReplaceProxyGuid made. When both proxy subkeys exist, whichever one is visited last
        /// decides the value.
        /// </summary>
        public string ReplacedProxyClsidWasNoBracketLC;
        /// <summary>
        /// Writes "{guid}" into every ProxyStubClsid and ProxyStubClsid32 subkey, and records the old
        /// value without braces and in lower case. The in-memory properties keep the GUID without
        /// braces, while the registry value gets braces added.
        /// </summary>
        public void ReplaceProxyGuid(string guidNoBrackets)
        {
            // Without a key nothing is replaced, and the in-memory properties are not changed
            // either.
            if (_RegKey != null)
            {
                foreach (VRegKey subkey in _RegKey.SubKeys)
                {
                    if (subkey.KeyName.Equals("ProxyStubClsid", StringComparison.InvariantCultureIgnoreCase))
                    {
                        subkey.DefaultValueString = "{" + guidNoBrackets + "}";
                        ReplacedProxyClsidWasNoBracketLC = StaticClass.Guid_RemoveBracketsLowerCase( ProxyStubClsid);
                        ProxyStubClsid = guidNoBrackets;
                    }
                    else if (subkey.KeyName.Equals("ProxyStubClsid32", StringComparison.InvariantCultureIgnoreCase))
                    {
                        subkey.DefaultValueString = "{" + guidNoBrackets + "}";
                        ReplacedProxyClsidWasNoBracketLC = StaticClass.Guid_RemoveBracketsLowerCase(ProxyStubClsid32);
                        ProxyStubClsid32 = guidNoBrackets;
                    }
                    else if (subkey.KeyName.Equals("SynchronousInterface", StringComparison.InvariantCultureIgnoreCase) ||
                        subkey.KeyName.Equals("AsynchronousInterface", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // The link holds the related interface's GUID, so its value stays. A
                        // ProxyStubClsid32 inherited through the link, when this key has none of
                        // its own, is replaced in memory only.
                        if (ProxyStubClsid32 != null && _RegKey.FindSubkey("ProxyStubClsid32") == null)
                        {
                            ReplacedProxyClsidWasNoBracketLC = StaticClass.Guid_RemoveBracketsLowerCase(ProxyStubClsid32);
                            ProxyStubClsid32 = guidNoBrackets;
                        }
                    }
                }
            }
        }

    }

}
