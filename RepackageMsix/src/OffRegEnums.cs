/*
 * Declares registry-related numeric codes: Win32 return codes, security-information flags and
 * registry value types. In VREG_VALUETYPES the standard types 0 to 11 fit in the low 16 bits,
 * while the marker values start at 0x00010000. OR-ing a marker onto a type, as in REG_SZ with
 * ThisValueNameIsDeleted giving 0x00020001, therefore leaves the type readable from the low bits.
 */
namespace RepackageMsix
{
    /// <summary>
    /// Standard Win32 codes: 122 and 234 report a buffer too small for the data, and 259 ends an
    /// enumeration.
    /// </summary>
    internal enum ERRORCODES : int
    {
        SUCCESS                 = 0,
        ERROR_INSUFFICIENT_BUFFER = 122,
        ERROR_MORE_DATA         = 234,
        ERROR_NO_MORE_ITEMS     = 259
    }

    /// <summary>
    /// Single-bit values that can be OR-ed together; for example, owner plus DACL gives 0x5.
    /// </summary>
    internal enum ORSECURITY_INFORMATION : uint
    {
        OWNER_SECURITY_INFORMATION  = 0x00000001,
        GROUP_SECURITY_INFORMATION  = 0x00000002,
        DACL_SECURITY_INFORMATION   = 0x00000004,
        SACL_SECURITY_INFORMATION   = 0x00000008
    }

    public enum VREG_VALUETYPES : int
    {
        REG_NONE                    = 0,
        REG_SZ                      = 1,
        REG_EXPAND_SZ               = 2,
        REG_BINARY                  = 3,
        REG_DWORD                   = 4,
        REG_DWORD_BIG_ENDIAN        = 5,
        REG_LINK                    = 6,
        REG_MULTI_SZ                = 7,
        REG_RESOURCE_LIST           = 8,
        REG_FULL_RES_DESC           = 9,
        REG_RES_REQ                 = 10,
        REG_QWORD                   = 11,
        ParentKeyIsDeleted          = 0x00010000,
        ThisValueNameIsDeleted      = 0x00020000,
        ParentKeyIsOverrideLocal    = 0x00040000,
        WhatTheCrapIsThis           = 0x00400000
    }
}
