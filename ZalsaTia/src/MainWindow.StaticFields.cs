/*
 * Holds static state shared by every MainWindow instance: two byte arrays built once from fixed
 * UTF-8 strings, a relative path to an XML file inside a folder, a flag, and two name strings.
 */
using DiffPlex;
using Microsoft.Win32;
using RepackageMsix;
using System.Data;
using System.IO.Compression;
using System.Security.Cryptography;
using System.Text;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Xml.Serialization;
using System.Xml.XPath;
using static System.Net.Mime.MediaTypeNames;

namespace ZalsaTia
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Computed once when the type initializes. readonly fixes only the array reference, so the
        /// bytes themselves can still be changed.
        /// </summary>
        private static readonly byte[] SLW_Key = System.Text.Encoding.UTF8.GetBytes("KEY_PLACEHOLDER!");
        private static readonly byte[] SLW_IV = System.Text.Encoding.UTF8.GetBytes("SomethingGoesHer");

        private static string AppInstallerUX_FolderName = "Msix.AppInstaller.Data";
        /// <summary>
        /// Depends on AppInstallerUX_FolderName being set first, which the textual order within
        /// this file guarantees. The result is the folder name, a backslash, then
        /// MsixAppInstallerData.xml.
        /// </summary>
        private static string AppInstallerUX_PackageRelativeName = AppInstallerUX_FolderName + @"\" + @"MsixAppInstallerData.xml";

        /// <summary>
        /// Starts false and is static, so one value is shared by all windows.
        /// </summary>
        private static bool EventLogCreationState = false;

        private static string eSource = "LorroTia-ZalsaTia";
        private static string eLog = "LorroTia";
    }
}
