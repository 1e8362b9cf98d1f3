/*
 * Seven reasons numbered 1 to 7, where one name is prefixed Required and three are prefixed
 * Recommend.
 */
namespace RepackageMsix.Analysis
{
    public enum ReasonYouNeedThePsf
    {
        ForShortcut = 1,
        Required_Visibility = 2,
        Recommend_Write = 3,
        Recommend_EnvVar = 4,
        Recommend_DynDll = 5,
        ToFixFtaAndCom = 6,
        PlacePsfOnHold = 7
    }
}
