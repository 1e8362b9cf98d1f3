/*
 * Architecture of an executable, where zero means unknown and 16 and 99 sit apart from the 0 to 4
 * range.
 */
namespace RepackageMsix.PeInfo
{
    public enum ExeBitType
    {
        Unknown     = 0,
        x86         = 1,
        x64         = 2,
        AnyCPU      = 3,
        arm64       = 4,
        Maybe16Bit  = 16,
        NOTPEFORMAT = 99
    }
}
