// Stands in for the IWshRuntimeLibrary COM interop (Windows Script Host Object Model, wshom.ocx),
// of which 003 uses only WshShell.CreateShortcut on a .url file and IWshURLShortcut.TargetPath
// (StaticClass.ReadUrlFile, called from Interfaces/UrlFile.cs). Compiled into RepackageMsix.
// It reads nothing: with no shortcut returned, UrlFile reads the .url file itself (AlternateReadUrlFile).
namespace IWshRuntimeLibrary
{
    public interface IWshURLShortcut
    {
        string TargetPath { get; set; }
    }

    public class WshShell
    {
        public object CreateShortcut(string PathLink)
        {
            return null;
        }
    }
}
