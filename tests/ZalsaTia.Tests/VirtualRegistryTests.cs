/*
 * Builds an empty offline registry hive through Offreg.dll, then loads it into VRegClass, edits
 * keys and values, saves the result to a second file and reads that file back with a fresh
 * instance. Other tests work on VRegKey objects in memory: how DefaultValueString is derived for
 * each value type, that an empty value name updates the "@" item, and how
 * AnalyzedComInterface.ReplaceProxyGuid changes an interface's proxy subkeys and records the proxy
 * it replaced.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.Statics;
using Xunit;

namespace ZalsaTia.Tests
{
    public class VirtualRegistryTests
    {
        /// <summary>
        /// These Offreg functions return a Win32 error code, with 0 meaning success, so each call
        /// is checked against 0u.
        /// </summary>
        [DllImport("Offreg.dll", CharSet = CharSet.Unicode)]
        private static extern uint ORCreateHive(out IntPtr hive);

        [DllImport("Offreg.dll", CharSet = CharSet.Unicode)]
        private static extern uint ORCreateKey(IntPtr key, string subKey, string cls, uint options, byte[] sd, out IntPtr result, ref uint disposition);

        [DllImport("Offreg.dll", CharSet = CharSet.Unicode)]
        private static extern uint ORSaveHive(IntPtr hive, string file, uint osMajor, uint osMinor);

        [DllImport("Offreg.dll", CharSet = CharSet.Unicode)]
        private static extern uint ORCloseHive(IntPtr hive);

        /// <summary>
        /// The Registry.dat of a package with no entries yet: REGISTRY\MACHINE and REGISTRY\USER.
        /// </summary>
        internal static void WriteEmptyRegistryDat(string file)
        {
            // ORCreateKey writes whether it created or opened the key into disposition; the value
            // is not checked.
            uint disposition = 0;
            Assert.Equal(0u, ORCreateHive(out IntPtr hive));
            Assert.Equal(0u, ORCreateKey(hive, "REGISTRY\\MACHINE", null, 0, null, out _, ref disposition));
            Assert.Equal(0u, ORCreateKey(hive, "REGISTRY\\USER", null, 0, null, out _, ref disposition));
            // The hive is written to disk before ORCloseHive, because closing releases the
            // in-memory hive and loses anything not yet saved.
            Assert.Equal(0u, ORSaveHive(hive, file, 6, 1));
            ORCloseHive(hive);
        }

        [Fact]
        public void RegistryDat_EditedThroughVRegClass_IsSavedAndReadBack()
        {
            string dir = ManifestModelTests.TempDir();
            WriteEmptyRegistryDat(Path.Combine(dir, "Registry.dat"));

            VRegClass reg = new VRegClass();
            reg.ReadFile(Path.Combine(dir, "Registry.dat"));
            VRegKey app = reg.M_AddOrReturnKey("REGISTRY\\MACHINE\\SOFTWARE\\Contoso\\App", false, false);
            reg.M_AddOrUpdateItem(app, "InstallDir", "[{ProgramFilesX64}]\\Contoso");
            // Type 4 is REG_DWORD: the four bytes of the integer 3, with a length of 4.
            reg.M_AddOrUpdateItem(app, "Level", 4, BitConverter.GetBytes(3), 4);
            VRegKey old = reg.M_AddOrReturnKey("REGISTRY\\MACHINE\\SOFTWARE\\Contoso\\Old", false, false);
            reg.M_AddOrUpdateItem(old, "Path", "C:\\Old");
            // After the rename the Path value belongs to the New key, and the Old path must no
            // longer be found after the save.
            reg.M_RenameKey(old, "New");
            // Saving to a separate file means the read-back reflects what WriteFile produced, not
            // the untouched source hive.
            Assert.True(reg.WriteFile(Path.Combine(dir, "Saved.dat")));

            VRegClass back = new VRegClass();
            back.ReadFile(Path.Combine(dir, "Saved.dat"));
            string key = "REGISTRY\\MACHINE\\SOFTWARE\\Contoso\\";
            // FindItem takes the key's path and the value's full path, which is the key path plus
            // a backslash and the value name.
            Assert.Equal("[{ProgramFilesX64}]\\Contoso", back.FindItem(key + "App", key + "App\\InstallDir").Data.Reg_DataArrayToString());
            Assert.Equal(3, BitConverter.ToInt32(back.FindItem(key + "App", key + "App\\Level").Data, 0));
            Assert.Equal("C:\\Old", back.FindItem(key + "New", key + "New\\Path").Data.Reg_DataArrayToString());
            Assert.Null(back.FindKey(key + "Old"));
        }

        // A default value replaced through DefaultValueString, as the PSF editor sets a verb's command, is saved whole
        // when its key is renamed afterwards.
        [Fact]
        public void DefaultValueString_SetThenKeyRenamed_IsSavedAndReadBackWhole()
        {
            string dir = ManifestModelTests.TempDir();
            WriteEmptyRegistryDat(Path.Combine(dir, "Registry.dat"));

            VRegClass reg = new VRegClass();
            reg.ReadFile(Path.Combine(dir, "Registry.dat"));
            string key = "REGISTRY\\MACHINE\\SOFTWARE\\Classes\\App.txt\\shell\\";
            // The command key sits under open; renaming its parent to edit moves it to the
            // ...\shell\edit\command path that is read back below.
            VRegKey command = reg.M_AddOrReturnKey(key + "open\\command", false, false);
            reg.M_AddOrUpdateItem(command, "@", "app.exe");
            // This overwrites the "@" value that was set one line earlier through
            // M_AddOrUpdateItem.
            command.DefaultValueString = "\"[{AppVPackageRoot}]\\PsfLauncher1.exe\" \"%1\"";
            reg.M_RenameKey(command.ParentKey, "edit");
            Assert.True(reg.WriteFile(Path.Combine(dir, "Saved.dat")));

            VRegClass back = new VRegClass();
            back.ReadFile(Path.Combine(dir, "Saved.dat"));
            Assert.Equal("\"[{AppVPackageRoot}]\\PsfLauncher1.exe\" \"%1\"", back.FindKey(key + "edit\\command").DefaultValueString);
        }

        // A key's default value, as the analysis reads ProgIDs, icons and servers: string types give their text
        // without the terminating null, REG_NONE gives "", other types give null.
        [Theory]
        [InlineData(1u, "[{ProgramFilesX64}]\\App\\app.exe\0", "[{ProgramFilesX64}]\\App\\app.exe")]
        [InlineData(2u, "%ProgramFiles%\\App\0", "%ProgramFiles%\\App")]
        [InlineData(4u, "\u0003\0", null)]
        [InlineData(0u, "", "")]
        public void DefaultValueString_ByDataType(uint type, string data, string expected)
        {
            VRegKey key = new VRegKey("App", 0, null);
            // Encoding.Unicode gives UTF-16LE, two bytes per character including the trailing
            // "\0". For example, "%ProgramFiles%\App\0" is 19 characters and so 38 bytes, stored
            // as type 2 (REG_EXPAND_SZ). The type 4 row is a REG_DWORD holding 3, so it expects
            // null.
            byte[] bytes = System.Text.Encoding.Unicode.GetBytes(data);
            key.AddOrUpdateSubItem("@", type, bytes, (uint)bytes.Length);

            Assert.Equal(expected, key.DefaultValueString);
        }

        // An empty value name is the key's default value, so it updates the "@" item.
        [Fact]
        public void AddOrUpdateSubItem_EmptyName_UpdatesTheDefault()
        {
            VRegKey key = new VRegKey("App", 0, null);
            key.AddOrUpdateSubItem("@", "old");
            key.AddOrUpdateSubItem("", "new");

            // Only one item is present, which shows that the empty name reused the "@" item
            // instead of adding a second one.
            Assert.Single(key.SubItems);
            Assert.Equal("new", key.DefaultValueString);
        }

        // A replaced proxy GUID goes into the interface's proxy subkeys, never into its link to the related
        // interface; the old proxy is recorded for the registry lookup, also when it was inherited through the link.
        [Fact]
        public void ComInterface_ReplaceProxyGuid_KeepsTheInterfaceLink()
        {
            // The own interface has its own ProxyStubClsid32 and an AsynchronousInterface link.
            // The linked interface has no proxy subkey of its own; its SynchronousInterface points
            // back to the own interface.
            VRegKey interfaces = new VRegKey("Interface", 0, null);
            VRegKey own = interfaces.AddOrFindSubkey("{11111111-1111-1111-1111-111111111111}", false, false);
            own.AddOrFindSubkey("ProxyStubClsid32", false, false).AddOrUpdateSubItem("@", "{AAAAAAAA-1111-1111-1111-111111111111}");
            own.AddOrFindSubkey("AsynchronousInterface", false, false).AddOrUpdateSubItem("@", "{22222222-2222-2222-2222-222222222222}");
            VRegKey linked = interfaces.AddOrFindSubkey("{33333333-3333-3333-3333-333333333333}", false, false);
            linked.AddOrFindSubkey("SynchronousInterface", false, false).AddOrUpdateSubItem("@", "{11111111-1111-1111-1111-111111111111}");

            AnalyzedComInterface ownItf = new AnalyzedComInterface(own);
            // The replacement GUID is passed without braces and in lower case.
            ownItf.ReplaceProxyGuid("bbbbbbbb-1111-1111-1111-111111111111");
            AnalyzedComInterface linkedItf = new AnalyzedComInterface(linked);
            linkedItf.ReplaceProxyGuid("cccccccc-1111-1111-1111-111111111111");

            Assert.Equal("{22222222-2222-2222-2222-222222222222}", own.FindSubkey("AsynchronousInterface").DefaultValueString);
            // Both sides are lowered because the test does not fix the case in which the new GUID
            // is written.
            Assert.Equal("{BBBBBBBB-1111-1111-1111-111111111111}".ToLower(), own.FindSubkey("ProxyStubClsid32").DefaultValueString.ToLower());
            // The old proxy is recorded in lower case without braces.
            Assert.Equal("aaaaaaaa-1111-1111-1111-111111111111", ownItf.ReplacedProxyClsidWasNoBracketLC);
            Assert.Equal("{11111111-1111-1111-1111-111111111111}", linked.FindSubkey("SynchronousInterface").DefaultValueString);
            // The own interface is replaced first, so the proxy the linked interface inherits
            // through its link is already the bbbb GUID, and that is the one recorded as replaced.
            Assert.Equal("bbbbbbbb-1111-1111-1111-111111111111", linkedItf.ReplacedProxyClsidWasNoBracketLC);
            // After the replacement the linked interface reports its new proxy in lower case
            // without braces.
            Assert.Equal("cccccccc-1111-1111-1111-111111111111", linkedItf.ProxyStubClsid32);
        }
    }
}
