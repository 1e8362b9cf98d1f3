/*
 * Represents one value in a virtual registry tree: its name, type flags, raw data and length, plus
 * a link to the owning VRegKey. The low byte of DataType holds the value type, while higher bits
 * carry flags such as deletion, which IsDelete tests.
 */
using System;


namespace RepackageMsix
{
    public class VRegItem
    {
        public string Name;
        public UInt32 DataType;
        public byte[] Data;
        public UInt32 DataLen;

        /// <summary>
        /// Parent key
        /// </summary>
        public VRegKey ParentKey;
        public VRegItem(string name, UInt32 datatype, byte[] data, UInt32 datalen, VRegKey parentkey)
        {
            // An empty name is stored as "@", the marker that the key code uses for the default
            // value.
            if (name.Length > 0)
                this.Name = name;
            else
                this.Name = "@";
            this.DataType = datatype;
            this.Data = data;
            this.DataLen = datalen;
            this.ParentKey = parentkey;
        }
        public string FullValueName
        {
            get {
                // An item without a parent reports just its name.
                if (this.ParentKey == null) return this.Name;
                return this.ParentKey.FullKeyPath + "\\" + this.Name;
            }
        }
        public bool IsDelete
        {
            get
            {
                if ((this.DataType & (uint)VREG_VALUETYPES.ThisValueNameIsDeleted) != 0)
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Overwrites the whole DataType with REG_SZ, so any flag bits set on the item are cleared.
        /// </summary>
        public void SetSzValue(string s)
        {
            byte[] data = Statics.StaticClass.Reg_StringToDataArray(s);
            this.DataType = (uint)VREG_VALUETYPES.REG_SZ;
            this.Data = data;
            this.DataLen = (uint)(data.Length);
        }
        /// <summary>
        /// Stores datalen as given, without checking it against data.Length.
        /// </summary>
        public void SetValue(uint datatype, byte[] data, UInt32 datalen)
        {
            this.DataType = datatype;
            this.Data = data;
            this.DataLen = datalen;
        }
    }
}
