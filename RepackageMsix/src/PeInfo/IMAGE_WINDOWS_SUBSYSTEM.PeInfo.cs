namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Values match the PE optional header Subsystem field and leave gaps at 4 to 6 and 8.
    /// </summary>
    public enum IMAGE_WINDOWS_SUBSYSTEM : int
    {
        UNKNOWN = 0,
        NATIVE = 1,  // Image doesn't require a subsystem.
        WINDOWS_GUI = 2,  // Image runs in the Windows GUI subsystem.
        WINDOWS_CUI = 3,   // Image runs in the Windows CUI subsystem.
        POSIX_CUI = 7,   // Image runs in the Posix CUI subsystem.
        WINDOWS_CE_GUI = 9,  // Image runs in the Windows CE subsystem.

        EFI_APPLICATION = 10,
        EFI_BOOT_SERVICE_DRIVER = 11,
        EFI_RUNTIME_DRIVER = 12,
        EFI_ROM = 13,
        XBOX = 14,
    }

}
