using System;
using System.Linq;

namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Bit flags from the PE file header Characteristics field; an image may set several, e.g.
    /// EXECUTABLE_IMAGE | DLL = 0x2002.
    /// </summary>
    [Flags]
    public enum IMAGE_CHARACTERISTICS : int
    {
        RELOCS_STRIPPED             = 0x0001,  // Relocation info stripped from file.
        EXECUTABLE_IMAGE            = 0x0002,  // File is executable  (i.e. no unresolved external references).
        LINE_NUMS_STRIPPED          = 0x0004,  // Line nunbers stripped from file.
        LOCAL_SYMS_STRIPPED         = 0x0008,  // Local symbols stripped from file.
        AGGRESSIVE_WS_TRIM          = 0x0010,  // Aggressively trim working set
        LARGE_ADDRESS_AWARE         = 0x0020,  // App can handle >2gb addresses
        RESERVED1                   = 0x0040,  // Reserved for future
        BYTES_REVERSED_LO           = 0x0080,  // Bytes of machine word are reversed.
        IS32BIT_MACHINE             = 0x0100,  // 32 bit word machine.
        DEBUG_STRIPPED              = 0x0200,  // Debugging info stripped from file in .DBG file
        REMOVABLE_RUN_FROM_SWAP     = 0x0400,  // If Image is on removable media, copy and run from the swap file.
        NET_RUN_FROM_SWAP           = 0x0800,  // If Image is on Net, copy and run from the swap file.
        SYSTEM                      = 0x1000,  // System File.
        DLL                         = 0x2000,  // File is a DLL.
        UP_SYSTEM_ONLY              = 0x4000,  // File should only be run on a UP machine
        BYTES_REVERSED_HI           = 0x8000,   // Bytes of machine word are reversed.
    }
}
