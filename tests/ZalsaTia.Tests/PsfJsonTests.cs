/*
 * Tests the PsfJson config model. A config text is written to a temporary file, read, edited by
 * adding an application and a process, written back to the path held in OrigFile, and read again
 * by a fresh instance that must show the same counts and nested fixup settings. Other tests check
 * that a malformed file makes ReadFile return false and report its first error, that a file name
 * converts to an application Id, and that an application can be found by the shortcut its
 * arguments name. Each file-based test deletes its temporary file in a finally block, so a failed
 * assertion leaves nothing behind.
 */
using System.IO;
using PsfJson;
using Xunit;

namespace ZalsaTia.Tests
{
    public class PsfJsonTests
    {
        // Two applications and two processes; the EnvVarFixup comes first so that what follows it must survive.
        // The last TraceFixup has no config, which PSF allows.
        private const string Config = @"{
  ""debugLevel"": 2,
  ""applications"": [
    { ""id"": ""App"", ""executable"": ""VFS\\ProgramFilesX64\\App\\app.exe"", ""arguments"": ""/x"", ""workingDirectory"": """",
      ""startScript"": { ""scriptPath"": ""start.ps1"", ""waitForScriptToFinish"": true, ""timeout"": 3000 } },
    { ""id"": ""Tool"", ""executable"": ""VFS\\ProgramFilesX64\\App\\tool.exe"", ""monitor"": { ""executable"": ""PsfMonitor.exe"", ""asadmin"": true } }
  ],
  ""processes"": [
    { ""executable"": ""app"", ""fixups"": [
      { ""dll"": ""EnvVarFixup.dll"", ""config"": { ""envVars"": [ { ""name"": ""A"", ""useregistry"": ""false"", ""value"": ""1"" } ] } },
      { ""dll"": ""TraceFixup.dll"", ""config"": { ""traceMethod"": ""eventlog"", ""waitForDebugger"": true, ""traceLevels"": { ""default"": ""always"" } } },
      { ""dll"": ""FileRedirectionFixup.dll"", ""config"": { ""redirectedPaths"": {
          ""packageRelative"": [ { ""base"": ""logs"", ""patterns"": [ "".*\\.log"" ] } ],
          ""knownFolders"": [ { ""id"": ""ProgramData"", ""relativePaths"": [ { ""base"": ""App"", ""patterns"": [ "".*"" ] } ] } ] } } } ] },
    { ""executable"": ""tool"", ""fixups"": [
      { ""dll"": ""RegLegacyFixups.dll"", ""config"": [ { ""remediation"": [
          { ""type"": ""ModifyKeyAccess"", ""hive"": ""HKCU"", ""patterns"": [ "".*"" ], ""access"": ""Full2MaxAllowed"" },
          { ""type"": ""JavaBlocker"", ""majorVersion"": 1, ""minorVersion"": 8, ""updateVersion"": 151 } ] } ] },
      { ""dll"": ""MFRFixup.dll"", ""config"": { ""ilvAware"": ""true"", ""overrideCOW"": ""default"" } },
      { ""dll"": ""DynamicLibraryFixup.dll"", ""config"": { ""forcePackageDllUse"": true, ""relativeDllPaths"": [ { ""name"": ""a.dll"", ""filepath"": ""bin\\a.dll"" } ] } },
      { ""dll"": ""TraceFixup.dll"" } ] }
  ]
}";

        /// <summary>
        /// The process count and the nested settings checked after the round trip come from the
        /// Config text above, so editing that text means updating these assertions.
        /// </summary>
        [Fact]
        public void ConfigJson_ReadEditedWrittenToItsPath_ReadsBackEqual()
        {
            // A random file name keeps concurrent test runs from sharing one file.
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "-config.json");
            File.WriteAllText(path, Config);
            try
            {
                PsfJson.PsfJson psf = new PsfJson.PsfJson();
                Assert.True(psf.ReadFile(path));
                Assert.Null(psf.readErrorInfo);
                // The first process lists EnvVarFixup, TraceFixup and FileRedirectionFixup, so 3
                // shows that every fixup after the EnvVarFixup was parsed.
                Assert.Equal(3, psf.jconfig.processes[0].fixups.Count);

                // With App and Tool from the file, this third application brings the application
                // count to 3; the new process below does the same for processes.
                psf.AddApplication(new JConfig_Application(null) { id = "Third", executable = "third.exe" });
                JConfig_Process third = new JConfig_Process() { executable = "third" };
                third.fixups.Add(new JConfigFixup() { dll = "WaitForDebuggerFixup.dll" });
                // A fixup added without its config block is written with an empty one.
                third.fixups.Add(new JConfigFixup() { dll = "MFRFixup.dll" });
                psf.AddProcess(third);
                // Pack writes a config back to OrigFile when the package's own copy is not used.
                Assert.True(psf.WriteFile(psf.OrigFile));

                // A new instance reads the same path, so the checks pass only if WriteFile really
                // wrote to that path, with nothing carried over from psf's in-memory state.
                PsfJson.PsfJson back = new PsfJson.PsfJson();
                Assert.True(back.ReadFile(path));
                Assert.Null(back.readErrorInfo);
                // The format flag the reader computes must match the writer's, so writing does not
                // change which format is detected.
                Assert.Equal(psf.GetUpdatedFormat, back.GetUpdatedFormat);
                Assert.Equal(3, back.GetAppCount);
                Assert.Equal(3, back.GetProcCount);
                // processes[0].fixups[1] is the app process's TraceFixup, whose waitForDebugger
                // was true in the source text.
                Assert.True(back.jconfig.processes[0].fixups[1].config.trace.waitForDebugger);
                // In the text the RegLegacyFixups config is a JSON array, but it is reached here
                // through reglegacy.remediations; index 1 is the JavaBlocker entry with
                // updateVersion 151.
                Assert.Equal(151, back.jconfig.processes[1].fixups[0].config.reglegacy.remediations[1].updateVersion);
                // This is true only because the JavaBlocker remediation survived the write.
                Assert.True(back.DoesJsonHaveJavaBlocker());
                Assert.Equal("third", back.FindProcessByPattern("third", true).executable);
                // The MFRFixup that was added without a config must still be listed after it is
                // written and read back.
                Assert.Contains(back.jconfig.processes[2].fixups, f => f.dll == "MFRFixup.dll");
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ConfigJson_Malformed_RecordsFirstReadError()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + "-config.json");
            // A misspelled key on line 3, then the text breaks off inside a string.
            File.WriteAllText(path, "{\n  \"applications\": [\n    { \"executabel\": \"app.exe\" } ],\n  \"processes\": [ { \"executable\": \"ap");
            try
            {
                PsfJson.PsfJson psf = new PsfJson.PsfJson();
                Assert.False(psf.ReadFile(path));
                Assert.Equal("Unexpected parameter executabel", psf.readErrorInfo.Message);
                Assert.Equal(3, psf.readErrorInfo.LineNumber);
            }
            finally
            {
                File.Delete(path);
            }
        }

        // The application Id the editor gives a launcher: ".exe" dropped, '-', '_' and '+' removed, digits spelled out.
        [Theory]
        [InlineData("My-App_2.exe", "MyAppTwo")]
        [InlineData("Setup64.EXE", "SetupSixFour")]
        [InlineData("C++Edit.v1", "CEdit.vOne")]
        public void ConvertNameToJsonID_GivesTheApplicationId(string name, string id)
        {
            // Worked case: "My-App_2.exe" loses ".exe" and its '-' and '_' to give "MyApp2", then
            // the digit becomes "Two". "Setup64.EXE" shows that the extension match ignores case
            // and that each digit is spelled out on its own. "C++Edit.v1" keeps ".v" because only
            // ".exe" is dropped.
            Assert.Equal(id, PsfJson.PsfJson.ConvertNameToJsonID(name));
        }

        // The shortcut analysis looks up the application whose arguments name the shortcut; one without arguments is passed over.
        [Fact]
        public void FindApplicationByTargetArgumentName_SkipsApplicationWithoutArguments()
        {
            // No file is read here; applications are added to a new instance directly.
            PsfJson.PsfJson psf = new PsfJson.PsfJson();
            psf.AddApplication(new JConfig_Application(null) { id = "App", executable = "app.exe" });
            psf.AddApplication(new JConfig_Application(null) { id = "Doc", executable = "PsfLauncher.exe", arguments = "\"C:\\Users\\Public\\Desktop\\Doc.lnk\"" });

            // The search text is lower case and omits the "C:\Users\Public\" prefix and the quotes
            // around Doc's argument, yet the test expects Doc to be found.
            Assert.Equal("Doc", psf.FindApplicationByTargetArgumentName("desktop\\doc.lnk").id);
        }
    }
}
