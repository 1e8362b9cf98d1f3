/*
 * Mirrors an offline registry hive, reached through the Offreg.dll P/Invoke functions, as an
 * in-memory tree of VRegKey and VRegItem objects. ReadFile opens the hive, keeps its handle in
 * HiveHandle for every later call, and walks it recursively into TopKey and RegKeyList. The M_
 * methods change the managed tree and then write the same change to the hive through key handles
 * opened by full path, so ReadFile must succeed before they are used. WriteFile saves the hive to
 * disk, Clear closes it, and the count getters tally the tree lazily.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Text;

using RepackageMsix.Statics;

namespace RepackageMsix
{
    public class VRegClass
    {
        /// <summary>
        /// Starts true and is set true by every change and by Clear; nothing here sets it back to
        /// false.
        /// </summary>
        public bool HasBeenModified = true;

        public int _Count_OfMergeKeys = 0;

        public int _Count_OfOverrideKeys = 0;

        public int _Count_OfDeletionKeys = 0;

        public int _Count_OfValues = 0;

        public int _Count_OfDeletionValues = 0;

        /// <summary>
        /// Set false after the first count and back to true only by Clear, so edits made after a
        /// count do not refresh the counters.
        /// </summary>
        private bool _GetCountersNeeded = true;

        /// <summary>
        /// Each getter runs the tree count on first use, so reading any one of them fills all five
        /// counters at once.
        /// </summary>
        public int GetCountOfMergeKeys { get { if (_GetCountersNeeded) { CountRegistryStuff(); } return _Count_OfMergeKeys; } }
        public int GetCountOfOverrideKeys { get { if (_GetCountersNeeded) { CountRegistryStuff(); } return _Count_OfOverrideKeys; } }
        public int GetCountOfDeletionKeys { get { if (_GetCountersNeeded) { CountRegistryStuff(); } return _Count_OfDeletionKeys; } }
        public int GetCountOfValues { get { if (_GetCountersNeeded) { CountRegistryStuff(); } return _Count_OfValues; } }
        public int GetCountOfDeletionValues { get { if (_GetCountersNeeded) { CountRegistryStuff(); } return _Count_OfDeletionValues; } }

        /// <summary>
        /// Zero until ReadFile opens a hive; every native call below resolves key paths relative to
        /// this handle.
        /// </summary>
        private IntPtr HiveHandle = new IntPtr(0);

        public VRegKey TopKey = null;

        /// <summary>
        /// Flat list of keys read from the hive; ReadFile and WalkReadKeys add to it and
        /// M_DeleteKey removes from it.
        /// </summary>
        private List<VRegKey> RegKeyList = new List<VRegKey>();

        /// <summary>
        /// Passed with MinorVersion to ORSaveHive as the format version of the saved hive.
        /// </summary>
        private readonly uint MajorVersion = 5;

        private readonly uint MinorVersion = 2;

        /// <summary>
        /// Each native function returns zero on success and a Win32 error code otherwise, which
        /// callers test against zero or ERRORCODES.
        /// </summary>
        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint OROpenHive(
        [In, MarshalAs(UnmanagedType.LPWStr)] string RegHiveFile,
        out IntPtr HiveHandle);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint ORGetVersion(
        out uint majorversion,
        out uint minorversion);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint ORCloseHive(IntPtr KeyHandle);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 OREnumKey(
        IntPtr HiveHandle,
        uint Index,
        [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder KeyName,
        ref uint keynameLen,
        [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder ClassName,
        ref uint classnameLen,
        ref UInt64 timestamp);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 OROpenKey(
        IntPtr Handle,
        [In, MarshalAs(UnmanagedType.LPWStr)] string KeyName,
        out IntPtr KeyHandle);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 ORGetKeySecurity(
        IntPtr Handle,
        ORSECURITY_INFORMATION SecurityInformation,
        [Out] byte[] pSecurityDescriptor,
        ref uint lpcbSecurityDescriptor);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint ORDeleteKey(
        IntPtr ParentHandle,
        [MarshalAs(UnmanagedType.LPWStr)] string KeyName);

        [DllImport("offreg.dll", CharSet = CharSet.Unicode)]
        internal static extern int ORSetKeySecurity(
            IntPtr hKey,
            ORSECURITY_INFORMATION SecurityInformation,
            byte[] pSecurityDescriptor);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 ORCloseKey(IntPtr KeyHandle);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 OREnumValue(
        IntPtr HiveHandle,
        uint Index,
         [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder ValueName,
        ref uint valuenameLen,
        ref uint valuetype,
        byte[] data,
        ref uint dataLen);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint ORDeleteValue(
        IntPtr Handle,
        [MarshalAs(UnmanagedType.LPWStr)] string name);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 ORCreateHive(
            out IntPtr HiveHandle);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 ORSaveHive(
        IntPtr HiveHandle,
        [In, MarshalAs(UnmanagedType.LPWStr)] string Filename,
        uint MajorVersion,
        uint Minorversion);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern UInt32 ORCreateKey(
        IntPtr HiveHandle,
        [In, MarshalAs(UnmanagedType.LPWStr)] string KeyName,
        [In, MarshalAs(UnmanagedType.LPWStr)] string ClassName,
        UInt32 dwOptions,
        [MarshalAs(UnmanagedType.LPArray), Optional, In] byte[] pSecurityDescriptor,
        out System.IntPtr KeyHandle,
        ref UInt32 dwDisposition);

        [DllImport("Offreg.dll", CallingConvention = CallingConvention.StdCall, SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern uint ORSetValue(
        IntPtr HiveHandle,
        [In] string ValueName,
        [In] uint dwType,
        [In] byte[] data,
        [In] uint dataLen);

        #region "ReadFile"

        /// <summary>
        /// Only the subkey at index 0 of the hive root is read, and it becomes TopKey. If opening
        /// the hive or enumerating that subkey fails, TopKey stays null and nothing is loaded.
        /// KeyNameLen starts as the 2048-character buffer capacity and is overwritten by OREnumKey.
        /// </summary>
        public void ReadFile(String filename)
        {

            if (OROpenHive(filename, out HiveHandle) == 0)
            {
                UInt32 KeyNameLen = 2 * 1024;
                UInt32 index = 0;
                StringBuilder KeyName = new StringBuilder((int)KeyNameLen);
                uint ClassNameLen = 0;
                ulong timestamp = 0;
                if (OREnumKey(HiveHandle, index, KeyName, ref KeyNameLen, null, ref ClassNameLen, ref timestamp) == 0)
                {
                    TopKey = new VRegKey(KeyName.ToString(), timestamp, null);
                    TopKey.IsRootKey = true;
                    RegKeyList.Add(TopKey);

                    if (OROpenKey(HiveHandle, TopKey.KeyName, out IntPtr RootHandle) == 0)
                    {
                        WalkReadKeys(TopKey, RootHandle);
                        // Only the root key handle is closed here; HiveHandle stays open for later
                        // lookups and changes.
                        ORCloseKey(RootHandle);
                    }
                }
            }
        }

        /// <summary>
        /// Loads depth-first: each subkey is added to RegKeyList and to its parent's SubKeys, then
        /// opened, walked and closed before the next index, and the key's values are read last. The
        /// subkey loop ends at the first nonzero result, which is normally the end of enumeration;
        /// a failed OROpenKey also ends it, because its result goes into the same variable.
        /// </summary>
        private void WalkReadKeys(VRegKey ParentKey, IntPtr ParentKeyHandle)
        {
            uint result = 0;
            for (uint k = 0; result == 0; k++)
            {
                // Lengths are reset on every pass because each native call overwrites them with
                // the actual name length.
                UInt32 KeyNameLen = 2 * 1024;
                StringBuilder KeyName = new StringBuilder((int)KeyNameLen);
                uint ClassNameLen = 0;
                ulong timestamp = 0;

                result = OREnumKey(ParentKeyHandle, k, KeyName, ref KeyNameLen, null, ref ClassNameLen, ref timestamp);
                if (result == 0)
                {
                    // a subkey
                    VRegKey subkey = new VRegKey(KeyName.ToString(), timestamp, ParentKey);
                    RegKeyList.Add(subkey);
                    ParentKey.SubKeys.Add(subkey);
                    result = OROpenKey(ParentKeyHandle, subkey.KeyName, out IntPtr SubkeyHandle);
                    if (result == 0)
                    {
                        WalkReadKeys(subkey, SubkeyHandle);
                        ORCloseKey(SubkeyHandle);
                    }
                }
            }


            // now get values
            UInt32 valuetype = 0;
            UInt32 valuenameLen;

            result = 0;
            for (uint k = 0; result == 0; k++)
            {
                valuenameLen = 2 * 1024;
                StringBuilder valuenameKey = new StringBuilder((int)valuenameLen);
                uint datalen = 0;
                byte[] data = null;
                // Sizing call with no data buffer: when it returns ERROR_MORE_DATA, datalen holds
                // the byte count needed, a buffer of that size is allocated, and the value is read
                // again. The loop continues only while the last call returned zero.
                result = OREnumValue(ParentKeyHandle, k, valuenameKey, ref valuenameLen, ref valuetype, data, ref datalen);
                if (result == (uint)ERRORCODES.ERROR_MORE_DATA)
                {
                    data = new byte[(int)datalen];
                    valuenameKey = new StringBuilder((int)valuenameLen);
                    result = OREnumValue(ParentKeyHandle, k, valuenameKey, ref valuenameLen, ref valuetype, data, ref datalen);
                    if (result == 0)
                    {
                        VRegItem subitem = new VRegItem(valuenameKey.ToString(), valuetype, data, datalen, ParentKey);
                        ParentKey.SubItems.Add(subitem);
                    }
                }
            }
        }


        #endregion

        #region "FindIt"

        /// <summary>
        /// Returns null when no hive has been loaded.
        /// </summary>
        public VRegKey FindKey(string name)
        {
            if (TopKey != null)
            {
                return FindKeyRecursive(TopKey, name);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Finds the key by path, then compares each item's FullValueName with itemname after
        /// upper-casing both. Returns null when either the key or the item is missing.
        /// </summary>
        public VRegItem FindItem(string keyname, string itemname)
        {
            var keyfound = FindKey(keyname);
            if (keyfound != null)
            {
                foreach (var item in keyfound.SubItems)
                {
                    if ((item.FullValueName.ToUpper()).Equals(itemname.ToUpper()))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Matches case-insensitively and descends only into keys whose full path is a prefix of
        /// name. With name A\B\C the search goes from A into A\B and then A\B\C, without visiting
        /// A's other branches. A prefix such as A\B also passes for A\BX, but only an exact match
        /// is returned.
        /// </summary>
        internal VRegKey FindKeyRecursive(VRegKey cKey, string name)
        {
            if (name.ToUpper().Equals(cKey.FullKeyPath.ToUpper()))
            {
                return cKey;
            }
            else if (name.ToUpper().StartsWith(cKey.FullKeyPath.ToUpper()))
            {
                // it starts with the name so there might be a subkey along the way
                foreach (VRegKey sk in cKey.SubKeys)
                {
                    VRegKey found = FindKeyRecursive(sk, name);
                    if (found != null)
                    {
                        return found;
                    }
                }
            }

            // nope ... nothin'
            return null;
        }

        #endregion

        #region "Modify Keys and Items"

        /// <summary>
        /// Works on the managed tree only. The path is split at its last backslash, and a missing
        /// parent is created first by recursion, so A\B\C with only A present creates A\B and then
        /// C under it. A name with no backslash makes Substring throw ArgumentOutOfRangeException.
        /// Existing children are matched case-sensitively, unlike FindKey.
        /// </summary>
        public VRegKey AddOrReturnKey(string name, bool isOverride, bool isDelete)
        {
            // work the name back into the parent key
            string ParentKeyPath = name.Substring(0, name.LastIndexOf("\\"));
            string ThisKeysName = name.Substring(ParentKeyPath.Length + 1);
            VRegKey ParentKey = FindKey(ParentKeyPath);
            if (ParentKey == null)
            {
                ParentKey = AddOrReturnKey(ParentKeyPath, isOverride, isDelete);
            }

            foreach (VRegKey sk in ParentKey.SubKeys)
            {
                if (sk.KeyName.Equals(ThisKeysName))
                {
                    return sk;
                }
            }

            // Delegates to the parent's AddOrFindSubkey, passing on the override and delete flags.
            return ParentKey.AddOrFindSubkey(ThisKeysName, isOverride, isDelete);
        }


        /// <summary>
        /// Returns an existing child matched by exact, case-sensitive name. Otherwise it builds a
        /// new VRegKey stamped with the current UTC file time, and creates the native key under the
        /// parent's handle only when its full path cannot already be opened in the hive.
        /// HasBeenModified is set only in that case.
        /// </summary>
        public VRegKey M_AddKey(VRegKey parentkey, string name)
        {
            VRegKey newkey = null;
            if (parentkey.SubKeys != null)
            {
                foreach (VRegKey sk in parentkey.SubKeys)
                {
                    if (sk.KeyName.Equals(name))
                    {
                        // found it!
                        return sk;
                    }
                }
            }

            // - write out key --------------------------------------
            //	the subkey was not found
            string regpath = name;
            newkey = new VRegKey(regpath, (ulong)DateTime.Now.ToFileTimeUtc(), parentkey);

            IntPtr KeyHandlePar = GetOrKeyHandle(parentkey);

            if (OROpenKey(HiveHandle, newkey.FullKeyPath, out IntPtr KeyHandle) != 0)
            {
                UInt32 dwOptions = 0;
                UInt32 dwDisposition = 0;

                if (ORCreateKey(KeyHandlePar, name, null, dwOptions, null, out KeyHandle, ref dwDisposition) == 0)
                {
                    ORCloseKey(KeyHandle);

                }
                HasBeenModified = true;
            }
            // The parent handle from GetOrKeyHandle is owned here and closed before returning.
            ORCloseKey(KeyHandlePar);

            return newkey;
        }

        /// <summary>
        /// Adds the key on both sides: the managed tree through AddOrReturnKey, and the hive
        /// through i_ORCreateKeyPathRecursive, whose returned handle is closed at once. An existing
        /// key is returned as it is, with its flags unchanged.
        /// </summary>
        public VRegKey M_AddOrReturnKey(string FullPathKey, bool isOverride, bool isDelete)
        {
            VRegKey FindKey = this.FindKey(FullPathKey);
            if (FindKey == null)
            {
                FindKey = this.AddOrReturnKey(FullPathKey, isOverride, isDelete);
                IntPtr KeyHandle = i_ORCreateKeyPathRecursive(FullPathKey);
                ORCloseKey(KeyHandle);
            }

            return FindKey;
        }

        /// <summary>
        /// Returns an open handle to path and creates each missing level from the top down. For
        /// A\B\C when only A exists, A is opened, B is created under it and A is closed, then C is
        /// created under B, B is closed and C's handle is returned; the caller must close it. A
        /// path with no backslash that cannot be opened yields a zero handle.
        /// </summary>
        private IntPtr i_ORCreateKeyPathRecursive(string path)
        {
            IntPtr key1 = new IntPtr(0);
            // if the top key is not found, then we need to recurse and create it
            if (OROpenKey(HiveHandle, path, out key1) != 0)
            {
                if (path.Contains('\\'))
                {
                    string parentkeypath = path.Substring(0, path.LastIndexOf('\\'));
                    IntPtr key0 = i_ORCreateKeyPathRecursive(parentkeypath);

                    UInt32 dwOptions = 0;
                    UInt32 dwDisposition = 0;
                    ORCreateKey(key0, path.Substring(parentkeypath.Length + 1), null, dwOptions, null, out key1, ref dwDisposition);
                    ORCloseKey(key0);
                    HasBeenModified = true;
                    return key1;
                }
            }
            else
            {
                return key1;
            }

            return new IntPtr(0);

        }



        /// <summary>
        /// Renames by copying to a sibling path and deleting the original, so Root\Old with newname
        /// New becomes Root\New. The old VRegKey is removed from the tree, so callers must use the
        /// returned key.
        /// </summary>
        public VRegKey M_RenameKey(VRegKey oldkey, string newname)
        {
            string newfullpath = oldkey.FullKeyPath.Substring(0, oldkey.FullKeyPath.LastIndexOf('\\')) + "\\" + newname;

            VRegKey newkey = M_CopyKey(oldkey, newfullpath);

            M_DeleteKey(oldkey);

            HasBeenModified = true;
            return newkey;
        }


        /// <summary>
        /// Deletes bottom-up: first the values, then each subkey recursively, then the key itself
        /// in the hive through its parent's handle, and finally from RegKeyList and the parent's
        /// SubKeys.
        /// </summary>
        public void M_DeleteKey(VRegKey key)
        {
            // Values and subkeys are copied into separate lists first, because the deletions
            // remove entries from the lists being walked and a foreach over a List throws when the
            // List changes underneath it.
            List<VRegItem> vals = new List<VRegItem>();
            foreach (VRegItem vd in key.SubItems)
            {
                vals.Add(vd);
            }
            foreach (VRegItem vd in vals)
            {
                M_DeleteItem(vd);
                _ = key.SubItems.Remove(vd);
                HasBeenModified = true;
            }

            List<VRegKey> subkeys = new List<VRegKey>();

            foreach (var sk in key.SubKeys)
            {
                subkeys.Add(sk);
            }

            foreach (var sbk in subkeys)
            {
                M_DeleteKey(sbk);
                _ = key.SubKeys.Remove(sbk);
                HasBeenModified = true;
            }

            IntPtr Kpar = GetOrKeyHandle(key.ParentKey);
            ORDeleteKey(Kpar, key.KeyName);
            ORCloseKey(Kpar);

            _ = RegKeyList.Remove(key);

            _ = key.ParentKey.SubKeys.Remove(key);
            HasBeenModified = true;
        }


        /// <summary>
        /// Copies from's subkeys and values into to, recursively. Child keys are created or reused
        /// by name through M_AddKey, and values are added or updated through M_AddOrUpdateItem,
        /// which also writes them to the hive.
        /// </summary>
        public void M_CopyKey(VRegKey from, VRegKey to)
        {
            // copy subkeys
            foreach (VRegKey detail in from.SubKeys)
            {
                VRegKey newsubkey = M_AddKey(to, detail.KeyName);
                M_CopyKey(detail, newsubkey);
            }
            // copy items
            foreach (VRegItem detail in from.SubItems)
            {
                _ = M_AddOrUpdateItem(to, detail.Name, detail.DataType, detail.Data, detail.DataLen);
            }

            HasBeenModified = true;

        }


        /// <summary>
        /// Path-based copy used by M_RenameKey. The destination takes fromKey's override and delete
        /// flags, each subkey is created at ToFullPath plus a backslash and its name and is then
        /// filled by a recursive call with that path, and values are written last.
        /// </summary>
        public VRegKey M_CopyKey(VRegKey fromKey, string ToFullPath)
        {
            VRegKey toKey = M_AddOrReturnKey(ToFullPath, fromKey.IsOverride, fromKey.IsDelete);

            // copy subkeys
            foreach (VRegKey sk in fromKey.SubKeys)
            {
                string newpath = ToFullPath + "\\" + sk.KeyName;
                VRegKey newsubkey = M_AddOrReturnKey(newpath, sk.IsOverride, sk.IsDelete);
                _ = M_CopyKey(sk, newsubkey.FullKeyPath);
            }
            // copy items
            foreach (VRegItem detail in fromKey.SubItems)
            {
                _ = M_AddOrUpdateItem(toKey, detail.Name, detail.DataType, detail.Data, detail.DataLen);
            }
            HasBeenModified = true;
            return toKey;

        }


        /// <summary>
        /// Stores value as REG_SZ, using the bytes from StaticClass.Reg_StringToDataArray and their
        /// length.
        /// </summary>
        public VRegItem M_AddOrUpdateItem(VRegKey parentkey, string name, string value)
        {
            byte[] dvfile = StaticClass.Reg_StringToDataArray(value);

            return M_AddOrUpdateItem(parentkey, name, (uint)VREG_VALUETYPES.REG_SZ, dvfile, (uint)dvfile.Length);
        }
        /// <summary>
        /// Updates the managed item first, then writes the same data to the hive. The name @ stands
        /// for the key's default value and is written with an empty name. Native return codes are
        /// discarded, so the updated item is returned even when the hive write fails.
        /// </summary>
        public VRegItem M_AddOrUpdateItem(VRegKey parentkey, string name, uint datatype, byte[] data, uint datalen)
        {
            VRegItem item = parentkey.AddOrUpdateSubItem(name, datatype, data, datalen);

            IntPtr Kpar = GetOrKeyHandle(parentkey);
            // test if name == '@'
            if (name.Equals("@"))
            {
                _ = ORSetValue(Kpar, "", datatype, data, datalen);
            }
            else
            {
                _ = ORSetValue(Kpar, name, datatype, data, datalen);
            }

            ORCloseKey(Kpar);
            HasBeenModified = true;
            return item;
        }

        /// <summary>
        /// Null and the default value @ come back unchanged, with no rename. Any other value is
        /// written under newname in the same key, and the old value is then deleted.
        /// </summary>
        public VRegItem M_RenameItem(VRegItem olditem, string newname)
        {
            if (olditem == null)
            {
                return olditem;
            }

            if (olditem.Name.Equals("@"))
            {
                return olditem;
            }

            VRegItem newitem = M_AddOrUpdateItem(olditem.ParentKey, newname, olditem.DataType, olditem.Data, olditem.DataLen);

            M_DeleteItem(olditem);
            HasBeenModified = true;

            return newitem;
        }

        /// <summary>
        /// Removes the value from the hive, mapping @ to the empty default-value name, then removes
        /// it from its parent's SubItems.
        /// </summary>
        public void M_DeleteItem(VRegItem item)
        {
            IntPtr Kpar = GetOrKeyHandle(item.ParentKey);

            if (item.Name != "@")
            {
                _ = ORDeleteValue(Kpar, item.Name);
            }
            else
            {
                _ = ORDeleteValue(Kpar, "");
            }

            _ = item.ParentKey.SubItems.Remove(item);
            ORCloseKey(Kpar);

            HasBeenModified = true;
        }


        #endregion

        #region "Special"

        /// <summary>
        /// Searches the whole tree from TopKey and replaces every string-typed value whose complete
        /// data equals the encoded bytes of oldvalue with the bytes of newvalue. Returns how many
        /// values were changed; a match inside a longer string is not replaced.
        /// </summary>
        public int M_ReplaceFromStringValues(string oldvalue, string newvalue)
        {
            byte[] dataold = StaticClass.Reg_StringToDataArray(oldvalue);
            byte[] datanew = StaticClass.Reg_StringToDataArray(newvalue);

            int count = ReplaceFromStringValuesRecursive(TopKey, dataold, datanew);
            if (count > 0)
            {
                HasBeenModified = true;
            }
            return count;
        }

        /// <summary>
        /// Only the low byte of DataType is compared with REG_SZ, REG_EXPAND_SZ and REG_MULTI_SZ. A
        /// value qualifies when its length equals dataold's and every byte matches; it is then
        /// rewritten with its name and type kept, and subkeys are searched the same way.
        /// </summary>
        internal int ReplaceFromStringValuesRecursive(VRegKey cKey, byte[] dataold, byte[] datanew)
        {
            int count = 0;
            // each item
            foreach (VRegItem sub in cKey.SubItems)
            {
                // if it is a string type of datatype
                if (((sub.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_SZ) || ((sub.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ) || ((sub.DataType & 0xFF) == (uint)VREG_VALUETYPES.REG_MULTI_SZ))
                {
                    // the value must be found within, so it is important for it to be the same length
                    if (sub.DataLen == dataold.Length)
                    {
                        bool same = true;
                        for (int i = 0; i < sub.DataLen; i++)
                        {
                            if (sub.Data[i] != dataold[i])
                            {
                                same = false;
                                break;
                            }
                        }
                        if (same)
                        {
                            _ = M_AddOrUpdateItem(cKey, sub.Name, sub.DataType, datanew, (uint)datanew.Length);
                            count += 1;
                        }
                    }
                }
            }

            // sub keys too
            foreach (var sk in cKey.SubKeys)
            {
                count += ReplaceFromStringValuesRecursive(sk, dataold, datanew);
            }

            return count;

        }
        #endregion

        #region  "Helpers"

        /// <summary>
        /// Drops the managed tree, zeroes the counters and closes the hive handle; ReadFile is
        /// needed again before any M_ method.
        /// </summary>
        public void Clear()
        {
            RegKeyList.Clear();
            TopKey = null;
            _GetCountersNeeded = true;
            _Count_OfMergeKeys = 0;
            _Count_OfOverrideKeys = 0;
            _Count_OfDeletionKeys = 0;
            _Count_OfValues = 0;
            _Count_OfDeletionValues = 0;
            HasBeenModified = true;

            ORCloseHive(HiveHandle);
        }

        /// <summary>
        /// Opens key by its full path relative to the hive and returns a zero handle when the path
        /// cannot be opened. The caller owns the handle and closes it with ORCloseKey.
        /// </summary>
        private IntPtr GetOrKeyHandle(VRegKey key)
        {
            if (OROpenKey(HiveHandle, key.FullKeyPath, out IntPtr hkey) == 0)
            {
                return hkey;
            }
            else
            {
                return new IntPtr(0);
            }
        }

        /// <summary>
        /// Adds to the current counters without zeroing them first; the flag limits this to one
        /// pass until Clear resets both.
        /// </summary>
        private void CountRegistryStuff()
        {
            RecursiveCountRegistryStuff(TopKey);
            _GetCountersNeeded = false;
        }

        /// <summary>
        /// Counts values as deletions or plain values, and sorts subkeys by precedence: delete,
        /// then override, then merge. The starting key itself is never counted, so TopKey does not
        /// appear in the totals.
        /// </summary>
        private void RecursiveCountRegistryStuff(VRegKey key)
        {
            foreach (var item in key.SubItems)
            {
                if (item.IsDelete)
                {
                    _Count_OfDeletionValues += 1;
                }
                else
                {
                    _Count_OfValues += 1;
                }
            }
            foreach (var subkey in key.SubKeys)
            {
                if (subkey.IsDelete)
                {
                    _Count_OfDeletionKeys += 1;
                }
                else if (subkey.IsOverride)
                {
                    _Count_OfOverrideKeys += 1;
                }
                else
                {
                    _Count_OfMergeKeys += 1;
                }
                RecursiveCountRegistryStuff(subkey);
            }
        }

        #endregion

        #region "Security"

        /// <summary>
        /// Reads only the DACL of the key. It returns a RawSecurityDescriptor built from the filled
        /// buffer, or null when the sizing call gives an unexpected code or the second call fails.
        /// </summary>
        private RawSecurityDescriptor ReadKeySecurityInfo(IntPtr KeyHandle)
        {
            // If the function succeeds, the return value is ERROR_SUCCESS.
            // If the function fails, the return value is a nonzero error code defined in WinError.h.
            // ERROR_INSUFFICIENT_BUFFER is the typical error as we always first want to determine the buffer size.
            uint length = 0;
            int result = (int)ORGetKeySecurity(KeyHandle, ORSECURITY_INFORMATION.DACL_SECURITY_INFORMATION, null, ref length);

            switch (result)
            {
                case (int)ERRORCODES.ERROR_INSUFFICIENT_BUFFER:
                case (int)ERRORCODES.SUCCESS:
                case (int)ERRORCODES.ERROR_MORE_DATA:
                    {
                        byte[] sdBuffer = new byte[(int)length];

                        // SECURITY_DESCRIPTOR structure: https://msdn.microsoft.com/de-DE/library/windows/desktop/aa379563.aspx
                        // >> psecdesc: A pointer to a buffer that receives a copy of the requested SECURITY_DESCRIPTOR.
                        result = (int)ORGetKeySecurity(KeyHandle, ORSECURITY_INFORMATION.DACL_SECURITY_INFORMATION, sdBuffer, ref length);

                        if (result != 0)
                        {
                            return null;
                        }

                        // convert security information to a managed object for access rights evaluation
                        // RawSecurityDescriptor: https://msdn.microsoft.com/en-us/library/system.security.accesscontrol.rawsecuritydescriptor(v=vs.110).aspx
                        return new RawSecurityDescriptor(sdBuffer, 0);
                    }
                default:
                    // no more informations:
                    // ERROR_INVALID_PARAMETER: https://msdn.microsoft.com/en-us/library/windows/desktop/ms724916(v=vs.85).aspx
                    break;
            }
            return null;
        }

        /// <summary>
        /// Serialises sd into a buffer of its BinaryLength and applies only its DACL to hKey;
        /// returns true when the native call returns zero.
        /// </summary>
        private bool WriteKeySecurityInfo(IntPtr hKey, RawSecurityDescriptor sd)
        {
            byte[] securityObject = new byte[sd.BinaryLength];
            sd.GetBinaryForm(securityObject, 0);

            if (ORSetKeySecurity(hKey, ORSECURITY_INFORMATION.DACL_SECURITY_INFORMATION, securityObject) != 0)
            {
                return false;
            }

            return true;
        }

        #endregion
        #region "Offline Registry Test Function"

        /// <summary>
        /// Saves the open hive to filename in the format set by MajorVersion and MinorVersion, and
        /// returns false when ORSaveHive reports an error. Any existing file is deleted first;
        /// FileInfo.Delete does not throw when there is no file.
        /// </summary>
        public bool WriteFile(string filename)
        {
            bool retval = true;

            // first remove the file if it exists
            System.IO.FileInfo TheFile = new System.IO.FileInfo(filename);
            TheFile.Delete();

            // write out hive to file.
            uint lresult = ORSaveHive(HiveHandle, filename, MajorVersion, MinorVersion);
            if (lresult != 0)
            {
                retval = false;
            }

            return retval;
        }

        /// <summary>
        /// Writes a managed subtree into the hive under parent_handle. Subkeys come first: each is
        /// created, filled recursively and closed. The key's values follow, with @ mapped to the
        /// default value. A subkey whose creation fails is skipped together with all its contents.
        /// </summary>
        internal void WalkWriteKeys(VRegKey parent_key, IntPtr parent_handle)
        {
            foreach (VRegKey sk in parent_key.SubKeys)
            {
                uint options = 0;
                uint disposition = 0;

                uint lres = ORCreateKey(parent_handle, sk.KeyName, null, options, null, out IntPtr newKeyHandle, ref disposition);
                if (lres == 0)
                {
                    WalkWriteKeys(sk, newKeyHandle);
                    ORCloseKey(newKeyHandle);
                }
            }

            foreach (VRegItem item in parent_key.SubItems)
            {
                if (item.Name.Equals("@"))
                {
                    _ = ORSetValue(parent_handle, "", item.DataType, item.Data, item.DataLen);
                }
                else
                {
                    _ = ORSetValue(parent_handle, item.Name, item.DataType, item.Data, item.DataLen);
                }
            }

        }
        #endregion
    }
}
