/*
 * Numbered from 0, so an unset value of this type reads as auto.
 */
namespace RepackageMsix.Analysis
{
    public enum ServiceStartupTypes
    {
        auto            = 0,
        manual          = 1,
        disabled        = 2
    }
}
