/*
 * Three outcome kinds numbered from 1, so a zero default value matches none of them.
 */
namespace RepackageMsix.Analysis
{
    public enum AFSCI_Type
    {
        AddToExistingManifestApp            = 1,
        AddWithVerbChange                   = 2,
        UnsupportableCurrently              = 3
    }
}
