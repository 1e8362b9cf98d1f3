/*
 * Bit flags from the CLI header of a .NET image, and a value can combine several; for example,
 * ILONLY plus 32BITREQUIRED gives 3.
 */
using System;

namespace RepackageMsix.PeInfo
{
    [Flags]
    public enum COR20HEADER_FLAGS : int
    {
        COMIMAGE_FLAGS_ILONLY               = 1,
        COMIMAGE_FLAGS_32BITREQUIRED        = 2,
        COMIMAGE_FLAGS_IL_LIBRARY           = 4,
        COMIMAGE_FLAGS_STRONGNAMESIGNED     = 8,
        COMIMAGE_FLAGS_NATIVE_ENTRYPOINT    = 16,
        COMIMAGE_FLAGS_TRACKDEBUGDATA       = 65536,
        COMIMAGE_FLAGS_32BITPREFERRED       = 131072,
    }
}
