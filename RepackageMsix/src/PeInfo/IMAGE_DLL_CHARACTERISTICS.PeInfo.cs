using System;

namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Flags from the PE optional header DllCharacteristics field; values 0x0010 and 0x0020 and
    /// 0x4000 have no member, so those bits are not named here.
    /// </summary>
    [Flags]
    public enum IMAGE_DLL_CHARACTERISTICS : int
    {
        RESERVED1                   = 0x0001,
        RESERVED2                   = 0x0002,
        RESERVED3                   = 0x0004,
        RESERVED4                   = 0x0008,
        DYNAMIC_BASE                = 0x0040,  // The DLL can be relocated at load time.
        FORCE_INTEGRETY             = 0x0080,  // Code Integrity checks are enforced.
        NX_COMPAT                   = 0x0100,  // The image is NX compatible
        NO_ISOLATION                = 0x0200,  // The image understands isolation and doesn't want it
        NO_SEH                      = 0x0400,  // The image does not use SEH.  No SE handler may reside in this image
        NO_BIND                     = 0x0800,  // Do not bind this image.
        RESERVED5                   = 0x1000,  // Reserved
        WDM_DRIVER                  = 0x2000,  // Driver uses WDM model
        TERMINAL_SERVER_AWARE       = 0x8000,  // Terminal Server aware.
    }
}
