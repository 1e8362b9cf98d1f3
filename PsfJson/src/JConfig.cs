/*
 * Plain data classes mirror the config.json tree. JConfig holds the top-level settings and the
 * lists of applications and processes. Each process holds a list of fixups, and each fixup pairs a
 * dll name with one config object that has a member per kind of fixup settings. Logic is limited
 * to a few helpers: the fixup-presence checks on JConfig_Process, the file-name cut on
 * JConfig_Application and the text-to-enum conversions on the trace config. Nullable bools can
 * hold "not given" apart from false, while plain bools and ints fall back to false and 0.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

// The object tree that PsfJson reads config.json into and writes it from. Only the members that
// PsfJson and its callers use are here.

namespace PsfJson
{
    public class JConfig
    {
        /// <summary>
        /// Nullable, so an absent key stays null instead of reading as false.
        /// </summary>
        public bool? enableReportError;
        /// <summary>
        /// A plain int, so with no key it stays 0, the same as an explicit 0.
        /// </summary>
        public int psfDebugLevel;
        // Left null here: AddFrame creates them, and ReadFromString only for the keys it finds.
        public List<JConfig_Application> applications;
        public List<JConfig_Process> processes;
    }

    public class ReadErrorInfo
    {
        public string Message;
        public int LineNumber;

        /// <summary>
        /// A null reader is allowed and leaves LineNumber at 0. Otherwise the line is read from the
        /// reader at the moment of this call, so the object must be built while the reader still
        /// stands at the faulty token.
        /// </summary>
        public ReadErrorInfo(JsonTextReader reader, string message)
        {
            Message = message;
            if (reader != null)
            {
                LineNumber = reader.LineNumber;
            }
        }
    }

    public class JConfig_Application
    {
        public string id;
        public string executable;
        public string applicationPath;
        public string arguments;
        public string workingdirectory;
        public string scriptExecutionMode;
        public bool? waitForDebugger;
        public bool? preventMultipleInstances;
        public bool? terminateChildren;
        public bool? stopOnScriptError;
        public bool? hasShellVerbs;
        public JConfig_Monitor monitor;
        public JConfig_StartScript startScript;
        public JConfig_EndScript endScript;

        /// <summary>
        /// Only applicationPath is set; every other field stays null until filled.
        /// </summary>
        public JConfig_Application(string applicationPath)
        {
            this.applicationPath = applicationPath;
        }

        // The file name part of executable, e.g. "VFS\ProgramFilesX64\App\app.exe" gives "app.exe".
        public string executableNoFolder => executable?.Substring(executable.LastIndexOfAny(new char[] { '\\', '/' }) + 1);
    }

    public class JConfig_Monitor
    {
        public string executable;
        public string arguments;
        public bool? asadmin;
        public bool? wait;
    }

    public class JConfig_StartScript
    {
        public bool? wait;
        public bool? runOnce;
        public bool? showWindow;
        public bool? runInVirtualEnvironment;
        public uint timeout;
        public string scriptPath;
        public string scriptArguments;
    }

    public class JConfig_EndScript
    {
        public bool? runOnce;
        public bool? showWindow;
        public bool? runInVirtualEnvironment;
        public string scriptPath;
        public string scriptArguments;
    }

    public class JConfig_Process
    {
        public string executable;
        /// <summary>
        /// Starts as an empty list, but the field is public and can be replaced with null, which is
        /// why HasFixup checks for null.
        /// </summary>
        public List<JConfigFixup> fixups = new List<JConfigFixup>();

        /// <summary>
        /// Each is true when any fixup's dll name contains the text, in any case, so
        /// "EnvVarFixup64.dll" and "envvarfixup32.dll" both count.
        /// </summary>
        public bool IsEnvVarPresent => HasFixup("envvarfixup");
        public bool IsDynLibPresent => HasFixup("dynamiclibraryfixup");
        public bool IsMfrPresent => HasFixup("mfrfixup");

        /// <summary>
        /// The dll name is lowered before the substring test, so the name passed in must be lower
        /// case to ever match. A null list gives false, and fixups with a null dll are skipped.
        /// </summary>
        private bool HasFixup(string name)
        {
            if (fixups != null)
                foreach (JConfigFixup fixup in fixups)
                    if (fixup.dll != null && fixup.dll.ToLower().Contains(name))
                        return true;
            return false;
        }
    }

    public class JConfigFixup
    {
        public string dll;
        public JConfig_FixupConfig config;
    }

    /// <summary>
    /// One slot per kind of fixup settings; nothing here ties a filled slot to the fixup's dll
    /// name.
    /// </summary>
    public class JConfig_FixupConfig
    {
        public JConfig_FixupConfig_Trace trace;
        public JConfig_FixupConfig_RedirectedPaths frf;
        public JConfig_FixupConfig_MFR mfr;
        public JConfig_FixupConfig_DynamicLibraries dynlib;
        public JConfig_FixupConfig_RegLegacyFixups reglegacy;
        public JConfig_FixupConfig_EnvVarFixups envvar;
        public JConfig_FixupConfig_WaitForDebuggerFixup waitfordebugger;
    }

    // WaitForDebuggerFixup takes no config; it is written with its 'dll' only.
    public class JConfig_FixupConfig_WaitForDebuggerFixup
    {
    }

    public class JConfig_FixupConfig_Trace
    {
        /// <summary>
        /// Nullable, unlike the other trace fields, so a missing or unknown method can stay null.
        /// </summary>
        public JConfig_TraceMethodValues? traceMethod;
        /// <summary>
        /// Plain bools: a missing key and false cannot be told apart.
        /// </summary>
        public bool waitForDebugger;
        public bool traceFunctionEntry;
        public bool traceCallingModule;
        public bool ignoreDllLoad;
        public JConfig_TraceLevel tracelevels;
        public JConfig_TraceBreakOn breakon;

        // Unknown text gives null, which the writer leaves out.
        public JConfig_TraceMethodValues? ConvertToTraceMethodValues(string text)
        {
            // Matching ignores case and null is caught first. Enum.TryParse also accepts a number
            // in the text, even one with no named member.
            if (text != null && Enum.TryParse(text, true, out JConfig_TraceMethodValues value))
                return value;
            return null;
        }

        // Unknown text gives NOTSPECIFIED, which the writer leaves out.
        public JConfig_TraceValues ConvertToTraceValues(string text)
        {
            // Same matching as above, with NOTSPECIFIED as the fallback instead of null.
            if (text != null && Enum.TryParse(text, true, out JConfig_TraceValues value))
                return value;
            return JConfig_TraceValues.NOTSPECIFIED;
        }
    }

    public class JConfig_TraceLevel
    {
        public JConfig_TraceValues Sdefault;
        public JConfig_TraceValues dynamicLinkLibrary;
        public JConfig_TraceValues filesystem;
        public JConfig_TraceValues processAndThread;
        public JConfig_TraceValues registry;
    }

    // breakon has the same keys as traceLevels.
    public class JConfig_TraceBreakOn : JConfig_TraceLevel
    {
    }

    public class JConfig_FixupConfig_RedirectedPaths
    {
        public List<JConfig_PackageRelative> packageRelative;
        public List<JConfig_PackageDriveRelative> packageDriveRelative;
        public List<JConfig_KnownFolders> knownFolders;
    }

    /// <summary>
    /// Also the base of the drive-relative and known-folder path entries, so a field added here
    /// appears in all three. IsExclusion and IsReadOnly are nullable, so "not given" stays apart
    /// from false.
    /// </summary>
    public class JConfig_PackageRelative
    {
        public string Sbase;
        public string redirectTargetBase;
        public List<string> patterns;
        public bool? IsExclusion;
        public bool? IsReadOnly;
    }

    /// <summary>
    /// Adds nothing; a separate type only so packageDriveRelative has its own element type.
    /// </summary>
    public class JConfig_PackageDriveRelative : JConfig_PackageRelative
    {
    }

    public class JConfig_KF_RelativePaths : JConfig_PackageRelative
    {
    }

    /// <summary>
    /// relativePaths starts empty, so entries can be added without creating the list.
    /// </summary>
    public class JConfig_KnownFolders
    {
        public string id;
        public List<JConfig_KF_RelativePaths> relativePaths = new List<JConfig_KF_RelativePaths>();
    }

    public class JConfig_FixupConfig_MFR
    {
        /// <summary>
        /// Kept as strings rather than bools, so the text is held as given.
        /// </summary>
        public string ilvAware;
        public string overrideCow;
        public List<JConfig_FixupConfig_MfrOverrideLocalMapping> overrideLocalRedirectionsList;
        public List<JConfig_FixupConfig_MfrOverrideTraditionalMapping> overrideTraditionalRedirectionsList;
    }

    public class JConfig_FixupConfig_MfrOverrideLocalMapping
    {
        public string name;
        public string mode;
    }

    /// <summary>
    /// Same shape as the local mapping, but a separate type for the other list.
    /// </summary>
    public class JConfig_FixupConfig_MfrOverrideTraditionalMapping
    {
        public string name;
        public string mode;
    }

    /// <summary>
    /// mappings starts empty; forcePackageDllUse is a plain bool and defaults to false.
    /// </summary>
    public class JConfig_FixupConfig_DynamicLibraries
    {
        public bool forcePackageDllUse;
        public List<JConfig_FixupConfig_DllMapping> mappings = new List<JConfig_FixupConfig_DllMapping>();
    }

    /// <summary>
    /// There is no parameterless constructor, so each mapping is created with its name, path and
    /// architecture given together.
    /// </summary>
    public class JConfig_FixupConfig_DllMapping
    {
        public string name;
        public string filepath;
        public string architecture;

        public JConfig_FixupConfig_DllMapping(string name, string filepath, string architecture)
        {
            this.name = name;
            this.filepath = filepath;
            this.architecture = architecture;
        }
    }

    public class JConfig_FixupConfig_RegLegacyFixups
    {
        public List<JConfig_FixupConfig_RegLegacyFixups_Remediation> remediations;
    }

    public class JConfig_FixupConfig_RegLegacyFixups_Remediation
    {
        public JConfig_FixupConfig_RegLegacyFixups_Types type;
        public JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives hive;
        public JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses access;
        public List<string> patterns;
        /// <summary>
        /// Plain ints, so unset version parts read as 0.
        /// </summary>
        public int majorVersion;
        public int minorVersion;
        public int updateVersion;
    }

    public class JConfig_FixupConfig_EnvVarFixups
    {
        /// <summary>
        /// Starts empty, so remediations can be added directly.
        /// </summary>
        public List<JConfig_FixupConfig_EnvVarFixups_Remediation> remediations = new List<JConfig_FixupConfig_EnvVarFixups_Remediation>();
    }

    public class JConfig_FixupConfig_EnvVarFixups_Remediation
    {
        public string VariableName;
        public string VariableValue;
        /// <summary>
        /// A string, not a bool, so its text is kept as given.
        /// </summary>
        public string UseJsonReadOnly;
    }
}
