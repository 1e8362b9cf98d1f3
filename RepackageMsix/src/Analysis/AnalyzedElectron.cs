/*
 * Records whether Electron asar content or the Squirrel installer was detected.
 */
namespace RepackageMsix.Analysis
{
    public class AnalyzedElectron
    {
        public bool ElectronAsarDetected { get; set; }
        public bool SquirrelDetected {  get; set; }
    }
}
