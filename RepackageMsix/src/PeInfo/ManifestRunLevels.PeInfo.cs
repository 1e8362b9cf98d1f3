/*
 * Only NotSpecified is given a number, so the remaining members count up as 1, 2 and 3.
 */
namespace RepackageMsix.PeInfo
{
    public enum ManifestRunLevels
    {
        NotSpecified = 0,
        AsInvoker,
        HighestAvailable,
        RequireAdministrator
    }
}
