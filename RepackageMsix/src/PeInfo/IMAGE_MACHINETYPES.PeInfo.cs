namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Values are the PE file header Machine field; members are not in numeric order, so do not
    /// rely on their ordering.
    /// </summary>
    public enum IMAGE_MACHINETYPES : int
    {
        Unknown = 0,
        /// <summary> AM33 </summary>
        AM33 = 0x01d3,
        /// <summary> x86-64 (64bit also called) </summary>
        AMD64 = 0x8664,
        /// <summary> little endian  (Legacy, ARMv7) </summary>
        ARM = 0x01c0,
        /// <summary> Thumb-2/ARMv7 </summary>
        ARMNT = 0x01c4,
        /// <summary> ARM64V8 little endian </summary>
        ARM64 = 0xaa64,
        /// <summary> EFI byte code </summary>
        EBC = 0x0ebc,
        /// <summary> x86 </summary>
        I386 = 0x014c,
        /// <summary> Intel Itanium (64bit only) </summary>
        IA64 = 0x0200,
        /// <summary> M32R </summary>
        M32R = 0x9041,
        /// <summary> MIPS16 </summary>
        MIPS16 = 0x0266,
        /// <summary> MIPS with FPU </summary>
        MIPSFPU = 0x0366,
        /// <summary> MIPS16 with FPU </summary>
        MIPSFPU16 = 0x0466,
        /// <summary> PowerPC little endian </summary>
        POWERPC = 0x01f0,
        /// <summary> PowerPC with FP Support </summary>
        POWERPCCFP = 0x01f1,
        /// <summary> MIPS little-endian MIPS III </summary>
        R4000 = 0x0166,
        /// <summary> Hitachi SH3 </summary>
        SH3 = 0x01a2,
        /// <summary> Hitachi SH3 DSP </summary>
        SH3DSP = 0x01a3,
        /// <summary> Hitachi SH4 </summary>
        SH4 = 0x01a6,
        /// <summary> Hitachi SH5 </summary>
        SH5 = 0x01a8,
        /// <summary> Thumb </summary>
        THUMB = 0x01c2,
        /// <summary> MIPSV2 little endian </summary>
        WCEMIPSV2 = 0x0169,
    }
}
