/*
 * Three script sources numbered 1 to 3, so a zero default matches none.
 */
namespace RepackageMsix.Analysis
{
    public enum AppVScriptSource
    {
        UserConfigFile      = 1,
        MachineConfigFile   = 2,
        AppVManifestFile    = 3
    }
}
