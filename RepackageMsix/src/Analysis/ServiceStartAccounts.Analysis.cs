/*
 * Numbered from 0, so an unset value of this type reads as localSystem.
 */
namespace RepackageMsix.Analysis
{
    public enum ServiceStartAccounts
    {
        localSystem     = 0,
        localService    = 1,
        networkService  = 2
    }
}
