/*
 * Eight script events numbered 1 to 8, where each teardown event is its setup event plus four; for
 * example, AddPackage 1 pairs with RemovePackage 5 and StartVE 3 with TerminateVE 7.
 */
namespace RepackageMsix.Analysis
{
    public enum AppVScriptEventType
    {
        AddPackage          = 1,
        PublishPackage      = 2,
        StartVE             = 3,
        StartProcess        = 4,
        RemovePackage       = 5,
        UnpublishPackage    = 6,
        TerminateVE         = 7,
        ExitProcess         = 8
    }
}
