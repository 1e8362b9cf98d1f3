/*
 * Builds a virtual registry key tree in which each VRegKey holds its name, timestamp, parent link,
 * child keys and values. Paths and depth are computed by walking ParentKey up to the root, so they
 * follow the current parent chain. A key's override and delete state is kept as flag bits on its
 * default value item "@", which AddOrFindSubkey creates for each key it adds and which IsOverride,
 * IsDelete and DefaultValueString read. Lookups match key and value names case-insensitively.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.AccessControl;

namespace RepackageMsix
{
    public class VRegKey
    {
        public string KeyName;
        public ulong Timestamp;
        public RawSecurityDescriptor SecurityDescriptor;
        public bool IsRootKey;
        public VRegKey ParentKey;

        public List<VRegKey> SubKeys = new List<VRegKey>();
        public List<VRegItem> SubItems = new List<VRegItem>();
        public VRegKey(string name, ulong timestamp, VRegKey parentkey)
        {
            this.KeyName = name;
            this.Timestamp = timestamp;
            this.ParentKey = parentkey;
        }
        public string FullKeyPath
        {
            get
            {
                if (this.ParentKey != null)
                {
                    // Example: key C under B under root A gives A\B\C.
                    return this.ParentKey.FullKeyPath + "\\" + KeyName;
                }
                return this.KeyName;
            }
        }
        /// <summary>
        /// The root has depth 1, its children depth 2, and so on.
        /// </summary>
        public int KeyDepth
        {
            get
            {
                if (this.ParentKey != null)
                {
                    return this.ParentKey.KeyDepth + 1;
                }
                else
                {
                    return 1;
                }
            }
        }
        /// <summary>
        /// True only when the default value "@" carries the override-local flag; a key with no
        /// default item never counts as an override.
        /// </summary>
        public bool IsOverride
        {
            get {
                if (this.SubItems.Count > 0)
                {
                    foreach (VRegItem item in this.SubItems)
                    {
                        if (item.Name.Equals("@") && (item.DataType & (uint)VREG_VALUETYPES.ParentKeyIsOverrideLocal) != 0)        // Default value
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }
        public bool IsDelete
        {
            get
            {
                if (this.SubItems.Count > 0)
                {
                    foreach (VRegItem item in this.SubItems)
                    {
                        if (item.Name.Equals("@") && (item.DataType & (uint)VREG_VALUETYPES.ParentKeyIsDeleted) != 0)        // Default value
                        {
                            return true;
                        }
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Reads the default item's data as text when its low type byte is a string type. REG_NONE
        /// gives an empty string, and a missing default or any other type gives null.
        /// </summary>
        public string? DefaultValueString { 
            get
            {
                foreach (VRegItem item in this.SubItems)
                {
                    if (item.Name.Equals("@"))
                    {
                        if ((item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_NONE) { return ""; }
                        if ((item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_SZ || (item.DataType&0xff) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ || (item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_MULTI_SZ)
                        {
                            return Statics.StaticClass.Reg_DataArrayToString(item.Data);
                        }
                    }
                }
                return null;
            }
            // Rewrites the data only for an existing string-typed default, keeping its DataType
            // and flags; REG_NONE, other types or no default leave the key unchanged.
            set
            {
                foreach (VRegItem item in this.SubItems)
                {
                    if (item.Name.Equals("@"))
                    {
                        if ((item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_NONE) { return; }
                        if ((item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_SZ || (item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_EXPAND_SZ || (item.DataType & 0xff) == (uint)VREG_VALUETYPES.REG_MULTI_SZ)
                        {
                            byte[] data = Statics.StaticClass.Reg_StringToDataArray(value);
                            item.SetValue(item.DataType, data, (UInt32)data.Length);
                        }
                    }
                }

            }
        }

        /// <summary>
        /// An existing value, matched case-insensitively, is switched to REG_SZ with the new text;
        /// otherwise a new REG_SZ value is appended.
        /// </summary>
        public VRegItem AddOrUpdateSubItem(string name, string value)
        {
            VRegItem item = this.FindSubItem(name);
            if (item != null)
            {
                item.SetSzValue(value);
                return item;
            }
            else
            {
                byte[] data = Statics.StaticClass.Reg_StringToDataArray(value);
                item = new VRegItem(name, (uint)VREG_VALUETYPES.REG_SZ, data, (UInt32)data.Length,this);
                this.SubItems.Add(item);
            }
            return item;
        }
        /// <summary>
        /// On update, datalen is stored as passed; a new item instead takes its length from
        /// data.Length.
        /// </summary>
        public VRegItem AddOrUpdateSubItem(string name, uint datatype, byte[] data, UInt32 datalen)
        {
            VRegItem item = this.FindSubItem(name);
            if (item != null)
            {
                item.SetValue(datatype, data, datalen);
                return item;
            }
            else
            {
                item = new VRegItem(name, datatype, data, (UInt32)data.Length, this);
                this.SubItems.Add(item);
            }
            return item;
        }

        /// <summary>
        /// Adds a subkey to the current key
        /// </summary>
        /// <param name="name"></param>
        /// <param name="isOverride">true if is override type</param>
        /// <param name="isDelete">true if marked for deletion</param>
        /// <returns></returns>
        public VRegKey AddOrFindSubkey(string name, bool isOverride, bool isDelete)
        {
            // If a subkey with that name already exists, it is returned as it is and isOverride
            // and isDelete are ignored; the flags apply only to a newly created key.
            VRegKey subkey = FindSubkey(name);
            if (subkey == null)
            {
                // New keys are stamped with the current time as a UTC file time.
                subkey = new VRegKey(name, (ulong)DateTime.Now.ToFileTimeUtc(), this);
                VRegItem defitem = subkey.AddOrUpdateSubItem("@", "");
                // Keeps the low byte, which holds the REG_SZ type, and clears everything above it
                // before the requested flags are set.
                defitem.DataType = defitem.DataType & 0xff;     // Zero-out default item override
                if (isOverride) { defitem.DataType |= 0x00040000; }
                if (isDelete) { defitem.DataType |= 0x00010000; }
                this.SubKeys.Add(subkey);
            }
            return subkey;
        }
        /// <summary>
        /// Compares case-insensitively by upper-casing both sides; returns the first match, or
        /// null.
        /// </summary>
        public VRegKey FindSubkey(string name)
        {
            foreach (VRegKey k in this.SubKeys)
            {
                if (k.KeyName.ToUpper().Equals(name.ToUpper()))
                {
                    return k;
                }
            }
            return null;
        }
        public VRegItem FindSubItem(string name)
        {
            // An empty name is the default value, which VRegItem stores as "@".
            if (name.Length == 0)
            {
                name = "@";
            }
            foreach (VRegItem item in this.SubItems)
            {
                if (item.Name.ToUpper().Equals(name.ToUpper()))
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Counts every value and subkey below this key recursively, not counting the key itself;
        /// for example, 2 values plus 1 subkey holding 3 values gives 2 + 1 + 3 = 6.
        /// </summary>
        public int TotalSubKeysAndItems()
        {
            int total = this.SubItems.Count() + this.SubKeys.Count();
            foreach (VRegKey subkey in this.SubKeys)
            {
                total += subkey.TotalSubKeysAndItems();
            }
            return total;
        }
        /// <summary>
        /// Walks up KeyDepth - 2 parents to reach the depth-2 key, so a key at depth 4 steps up
        /// twice; keys at depth 1 or 2 return themselves.
        /// </summary>
        public VRegKey GetRootKeyOfKey
        {
            get
            {
                VRegKey current = this;
                for (int i = this.KeyDepth; i>2; i--)           // Go up until we are ONE from the  HKEY_YYY  key depth = 2
                {
                    current = current.ParentKey;
                }
                return current;
            }
        }
    }
}
