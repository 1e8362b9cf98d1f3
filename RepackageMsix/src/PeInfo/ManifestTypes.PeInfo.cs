/*
 * Members carry no explicit numbers, so None is 0 and Both is 3.
 */
namespace RepackageMsix.PeInfo
{
    public enum ManifestTypes
    {
        None,
        Internal,
        External,
        Both
    }
}
