/*
 * False and True are 0 and 1, so the default is False, and NotSpecified is 99.
 */
namespace RepackageMsix.PeInfo
{
    public enum ManifestUIAccesses
    {
        False               = 0,
        True                = 1,
        NotSpecified        = 99
    }
}
