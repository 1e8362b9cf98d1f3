using Newtonsoft.Json;
using System;
using System.Collections.Generic;

// This library is for the purpose of interfacing the jason structured configuration file used by
// the MSIX Packaging Tool's Open Source MSIX Packaging Support Framework (PSF). It is NOT intended
// to be used for development of MSIX packages. It provides the program developer access to the
// essential parts of the Json file through exposed data structures and allows for the file to be
// read from its current location or reconstituted from the existing data structures and written to
// a file. A simple validation of the json file is done as it is read, catching basic errors such as
// missing brackets (that's about all is has as the parsing window). It will return false when an
// error is detected and an error info structure will be populated to describe the error.

namespace PsfJson
{
    /// <summary>
    /// Holds one parsed or built PSF configuration and converts it between JSON text and the
    /// JConfig object tree. readErrorInfo keeps only the first problem found while reading; later
    /// problems never replace it, and it is cleared only by Clear.
    /// </summary>
    public class PsfJson
    {
        /// <summary>
        /// The root of the object tree. Both constructors create it with empty 'applications' and
        /// 'processes' lists, and ReadFromString replaces it.
        /// </summary>
        public JConfig jconfig;

        public PsfJsonVersion JsonVersion;

        /// <summary>
        /// Set by the first read problem and then left alone, so it points at the earliest bad
        /// token. A value left over from an earlier read stays in place, and no new error is
        /// recorded, until Clear resets it.
        /// </summary>
        public ReadErrorInfo readErrorInfo;

        /// <summary>
        /// origfile holds the path of the file that was last read (callers also set it to where a
        /// new config is saved), or the empty frame serialized at construction. currfile holds the
        /// most recent output of WriteCurrFile.
        /// </summary>
        private string origfile;
        private string currfile;

        public string OrigFile
        {
            get => origfile;
            set { origfile = value; }
        }

        /// <summary>
        /// Reading this property has a side effect: it serializes jconfig again and overwrites
        /// currfile. If jconfig is null the previous currfile is returned unchanged.
        /// </summary>
        public string GetUpdatedFormat
        {
            get
            {
                WriteCurrFile();
                return currfile;
            }
        }

        //-------------------------------------------------------------------
        // Constructor: PsfJson
        // Description: Default constructor.
        public PsfJson()
        {
            JsonVersion = PsfJsonVersion.Latest;
            // AddFrame also sets OrigFile to the serialized empty frame, so OrigFile is never null
            // straight after construction.
            AddFrame();
        }

        public PsfJson(PsfJsonVersion version)
        {
            JsonVersion = version;
            AddFrame();
        }

        /// <summary>
        /// The object is unusable after this until ReadFile or ReadFromString builds a new jconfig.
        /// Most members dereference jconfig without a null check.
        /// </summary>
        public void Clear()
        {
            origfile = null;
            jconfig = null;
            readErrorInfo = null;
        }

        //-------------------------------------------------------------------
        // Property: SetEnableReportError
        // Description: Known Windows global Fixups, typically defined by
        // PSFDebug, is the ability to 'Report Error'. If enabled this flag
        // will cause a popup window to appear notifying the user if there
        // is a problem with any of the Fixup implementation. This Json
        // library provided access to this flag.
        public bool? SetEnableReportError
        {
            // This is set-only. Only a true value is ever written out, so false and null both
            // leave the key out of the output.
            set => jconfig.enableReportError = value;
        }

        //-------------------------------------------------------------------
        // Method: AddApplication
        // Description: Appends an 'application' entry to the settings.
        // applications contains a list of the applications that will be
        // rerun in the container after all the fixups defined in each 'application'
        // have been run. These are the actual executables in the package and
        // are typically used along with a new start script.
        public void AddApplication(JConfig_Application app)
        {
            // Duplicates are not checked here, unlike AddProcess. The find methods return the
            // first match, so a later duplicate is never found.
            jconfig.applications.Add(app);
        }

        public int GetAppCount => jconfig.applications.Count;

        //-------------------------------------------------------------------
        // Method: AddProcess
        // Description: Inserts a process definition into the stream. It is
        // only the 'executable' that identifies the process so if there is
        // already one of the same name in the process list the new 'process'
        // is not added.
        public void AddProcess(JConfig_Process process)
        {
            // Matching is on executable only, exact and case-sensitive. A null executable on an
            // existing entry throws here.
            foreach (JConfig_Process xprocess in jconfig.processes)
            {
                if (xprocess.executable.Equals(process.executable))
                    return;
            }

            jconfig.processes.Add(process);
        }

        //-------------------------------------------------------------------
        // Method: InsertExclusionProcess
        // Description: Microsoft has decided that the 'exlusion' properties
        // from the FRF fixup can only apply to a specific process. In other
        // words it is possible to include or exclude a path for one process
        // and include or exclude that same path for another process. However,
        // this cannot define one process as an include and another process
        // as an exclude for the same path.
        // If a process with the same executable already exists nothing is
        // inserted. Otherwise the process is inserted in front of the first
        // existing process that has any fixups defined, or added at the end
        // of the current list of processes if there is none.
        public void InsertExclusionProcess(JConfig_Process process)
        {
            // Same duplicate rule as AddProcess: an exact, case-sensitive match on executable
            // means nothing is inserted.
            foreach (JConfig_Process xprocess in jconfig.processes)
            {
                if (xprocess.executable.Equals(process.executable))
                    return;
            }

            for (int i = 0; i < jconfig.processes.Count; i++)
            {
                // Every existing process must have a non-null fixups list, or this throws.
                if (jconfig.processes[i].fixups.Count > 0)
                {
                    jconfig.processes.Insert(i, process);
                    return;
                }
            }

            // Either the list is empty or no process has fixups yet, so the new entry goes at the
            // end.
            jconfig.processes.Add(process);
        }

        //-------------------------------------------------------------------
        // Method: GetProcCount
        // Desccription: This method can be used to determine the number of 
        // executables that can be targets of the PSF based on the current
        // Json file.
        public int GetProcCount => jconfig.processes.Count;

        // ------------------------------------------------------------------
        // Method: FindJsonApplicationByTargetProcessPath
        // Description: Searches all application entries for one that matches
        // the name used as an argument. If a match is made the application
        // entry is returned, otherwise it returns null.
        public JConfig_Application FindJsonApplicationByTargetProcessPath(string exeRelativePath)
        {
            if (exeRelativePath != null)
            {
                if (jconfig.applications != null)
                {
                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.executable != null)
                        {
                            if (xApp.executable.Equals(exeRelativePath, StringComparison.OrdinalIgnoreCase))
                            {
                                return xApp;
                            }
                        }
                    }
                }
            }
            return null;
        }

        //-------------------------------------------------------------------
        // Method: FindApplicationByTargetProcessName
        // Description: Searches all application entries for one that matches
        // the name used as an argument. If a match is made the application
        // entry is returned, otherwise it returns null.
        public JConfig_Application FindApplicationByTargetProcessName(string exeName)
        {
            if (exeName != null)
            {
                if (jconfig.applications != null)
                {
                    // Only the part after the last backslash is compared. For example,
                    // "C:\a\b\foo.exe" becomes "foo.exe".
                    string subName = exeName;

                    // extract the exe file name
                    if (exeName.Contains("\\"))
                    {
                        subName = exeName.Substring(exeName.LastIndexOf("\\") + 1);
                    }

                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.executable != null)
                        {
                            // This is a case-insensitive suffix match, so "foo.exe" matches both
                            // "VFS\x\foo.exe" and "barfoo.exe". The first entry in list order
                            // wins.
                            if (xApp.executable.ToUpper().EndsWith(subName.ToUpper()))
                            {
                                return xApp;
                            }
                        }
                    }
                }
            }
            return null;
        }

        //-------------------------------------------------------------------
        // Method: FindApplicationByTargetProcessNameArgument
        // Description: Searches all application entries for one whose
        // arguments contain the name used as an argument. If a match is made
        // the application entry is returned, otherwise it returns null.
        public JConfig_Application FindApplicationByTargetProcessNameArgument(string name)
        {
            if (name != null)
            {
                if (jconfig.applications != null)
                {
                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.arguments != null)
                        {
                            // A case-insensitive substring test on arguments. Entries with null
                            // arguments are skipped.
                            if (xApp.arguments.ToUpper().Contains(name.ToUpper()))
                            {
                                return xApp;
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// An exact, case-sensitive match on id. A null id on any entry checked before the match
        /// throws.
        /// </summary>
        public JConfig_Application FindApplicationByApplicationId(string id)
        {
            if (id != null)
            {
                if (jconfig.applications != null)
                {
                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.id.Equals(id))
                        {
                            return xApp;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// applicationPath is filled from 'executable' during reading, so this is an exact,
        /// case-sensitive match on the executable string.
        /// </summary>
        public JConfig_Application FindApplicationByApplicationPath(string name)
        {
            if (name != null)
            {
                if (jconfig.applications != null)
                {
                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.applicationPath != null)
                        {
                            if (xApp.applicationPath.Equals(name))
                            {
                                return xApp;
                            }
                        }
                    }
                }
            }
            return null;
        }

        //-------------------------------------------------------------------
        // Method: FindApplicationByTargetArgumentName
        public JConfig_Application FindApplicationByTargetArgumentName(string argFilename)
        {
            if (argFilename != null)
            {
                if (jconfig.applications != null)
                {
                    foreach (JConfig_Application xApp in jconfig.applications)
                    {
                        if (xApp.arguments != null && xApp.arguments.ToUpper().Contains(argFilename.ToUpper()))
                        {
                            return xApp;
                        }
                    }
                }
            }
            return null;
        }

        //-------------------------------------------------------------------
        // Method: FindProcessByExecutableName
        // Description: Searches all process definitions for one that matches
        // the name used as an argument. If a match is made the process
        // definition is returned, otherwise it returns null.
        public JConfig_Process FindProcessByExecutableName(string name)
        {
            if (name != null)
            {
                if (jconfig.processes != null)
                {
                    foreach (JConfig_Process xProc in jconfig.processes)
                    {
                        // An exact, case-sensitive match. The first process in list order is
                        // returned.
                        if (xProc.executable.Equals(name))
                        {
                            return xProc;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// With exact false this is a case-sensitive substring test, so the pattern "foo" also
        /// matches "foobar.exe". pattern must not be null.
        /// </summary>
        public JConfig_Process FindProcessByPattern(string pattern, bool exact = false)
        {
            foreach (JConfig_Process xProc in jconfig.processes)
            {
                if (exact)
                {
                    if (xProc.executable.Equals(pattern))
                    {
                        return xProc;
                    }
                }
                else
                {
                    if (xProc.executable.Contains(pattern))
                    {
                        return xProc;
                    }
                }
            }
            return null;
        }

        public bool DoesJsonHaveDynamicLibraryFixup
        {
            get
            {
                if (jconfig != null)
                {
                    if (jconfig.processes != null)
                    {
                        foreach (JConfig_Process xProc in jconfig.processes)
                        {
                            foreach (JConfigFixup xFixup in xProc.fixups)
                            {
                                // A case-insensitive substring test on the dll name, so any
                                // bitness variant of the DLL name counts. Every fixup must have a
                                // non-null dll and every process a non-null fixups list.
                                if (xFixup.dll.ToLower().Contains("dynamiclibraryfixup"))
                                    return true;
                            }
                        }
                    }

                }
                return false;
            }
        }

        public bool DoesJsonHaveJavaBlocker()
        {
            // Any exception during the walk, such as a null dll, fixups or remediations list,
            // makes the answer false rather than propagating.
            try
            {
                if (jconfig != null)
                {
                    if (jconfig.processes != null)
                    {
                        foreach (JConfig_Process xProc in jconfig.processes)
                        {
                            foreach (JConfigFixup xFixup in xProc.fixups)
                            {
                                // Only fixups whose dll name contains "reglegacy" in any case are
                                // searched for a JavaBlocker remediation.
                                if (xFixup.dll.ToLower().Contains("reglegacy"))
                                {
                                    if (xFixup.config != null)
                                    {
                                        if (xFixup.config.reglegacy != null)
                                        {
                                            foreach (JConfig_FixupConfig_RegLegacyFixups_Remediation xRemediation in xFixup.config.reglegacy.remediations)
                                            {
                                                if (xRemediation.type == JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker)
                                                    return true;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                return false;
            }
            catch(Exception ex)
            {
                return false;
            }
        }

        //-------------------------------------------------------------------
        // Method: AddFrame
        // Description: At a minimum a config must have an 'applications' and
        // a 'processes' component. Both are created here as empty lists and
        // can be filled in later.
        private void AddFrame()
        {
            jconfig = new JConfig();
            jconfig.enableReportError = true;

            jconfig.applications = new List<JConfig_Application>();
            jconfig.processes = new List<JConfig_Process>();

            // Takes a serialized snapshot of the empty frame as the "original" text, so OrigFile
            // can be compared with GetUpdatedFormat later.
            origfile = GetUpdatedFormat;
        }

        //-------------------------------------------------------------------
        // Method: ConvertNameToJsonID
        // Description: This is used to convert an executable name to an
        // application ID. The extention .exe is truncated, all the '-', '_'
        // and '+' characters are removed and all numeric digits are converted
        // to the digit's spelled-out name. If the executable passed in has
        // the '.exe' extension it is removed but all other '.' characters
        // remain.
        public static string ConvertNameToJsonID(string name)
        {
            string tempname;

            if (name.ToLower().EndsWith(".exe"))
            {
                tempname = name.Substring(0, name.Length - 4);
            }
            else
            {
                tempname = name;
            }

            // The separators are removed before the digits are spelled out, so the spelled words
            // never contain them. Digit replacement runs 0 through 9; because the words contain no
            // digits, the order does not change the result.
            return tempname.Replace("-", "").Replace("_", "").Replace("+", "").Replace("0", "Zero").Replace("1", "One").Replace("2", "Two").Replace("3", "Three").Replace("4", "Four").Replace("5", "Five").Replace("6", "Six").Replace("7", "Seven").Replace("8", "Eight").Replace("9", "Nine");
        }

        //-------------------------------------------------------------------
        // Method: ReadFile
        // Description: This method reads a file from the current path and
        // inserts the configuration information into the data structures
        // of this library.
        public bool ReadFile(string path)
        {
            // Any failure opening or reading the file, or any exception inside ReadFromString,
            // gives false. An "Unknown error." is recorded only if no earlier error was kept.
            bool bRes = false;
            try
            {
                System.IO.StreamReader streamReader = new System.IO.StreamReader(path);
                string text = streamReader.ReadToEnd();
                // The reader is closed before parsing. An exception in ReadToEnd skips this and
                // leaves closing to finalization.
                streamReader.Close();
                origfile = path;
                bRes = ReadFromString(text);
            }
            catch
            {
                bRes = false;
                if (readErrorInfo == null)
                    readErrorInfo = new ReadErrorInfo(null, "Unknown error.");
            }
            return bRes;
        }

        //-------------------------------------------------------------------
        // Method: ReadFromString
        public bool ReadFromString(string stringversion)
        {
            bool bRes = false;
            bool applications_found = false;
            bool processes_found = false;
            // This is a cheap text check before parsing: a document with neither quoted key is
            // rejected without touching jconfig or readErrorInfo.
            if (stringversion.Contains("\"applications\""))
                applications_found = true;
            if (stringversion.Contains("\"processes\""))
                processes_found = true;
            if (!applications_found && !processes_found)
                return false;
            JsonTextReader reader = new JsonTextReader(new System.IO.StringReader(stringversion));
            if (reader != null)
            {
                // A new JConfig has null application and process lists. A document lacking one of
                // the keys leaves that list null, and AddApplication, AddProcess and the count
                // properties then throw.
                jconfig = new JConfig();

                string path = reader.Path;

                while (reader.Read())
                {
                    Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                    switch (tokenType)
                    {
                        case Newtonsoft.Json.JsonToken.StartObject: // {
                            // Success means only that an object was opened. Nested objects are
                            // consumed by the sub-readers, so this normally fires for the
                            // top-level brace.
                            bRes = true;
                            break;
                        case Newtonsoft.Json.JsonToken.PropertyName: // aplications, processes
                            switch (reader.Value as string)
                            {
                                case "enableReportError":
                                    // Each known key advances the reader onto its value. A value
                                    // of an unexpected type is silently ignored and the field
                                    // keeps its default.
                                    reader.Read();
                                    if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                    {
                                        jconfig.enableReportError= Convert.ToBoolean(reader.Value);
                                    }
                                    else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                    {
                                        // String forms such as "true" are accepted.
                                        // Convert.ToBoolean throws on other text, which ends the
                                        // read through the caller's catch.
                                        jconfig.enableReportError = Convert.ToBoolean(reader.Value as string);
                                    }
                                    break;
                                case "debugLevel":
                                    reader.Read();
                                    if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
                                    {
                                        try
                                        {
                                            jconfig.psfDebugLevel = Convert.ToInt32(reader.Value);
                                        }
                                        catch
                                        {
                                            // A debugLevel that does not fit an Int32, or a string
                                            // that is not a number, falls back to 2.
                                            jconfig.psfDebugLevel = 2;
                                        }
                                    }
                                    else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                    {
                                        try
                                        {
                                            jconfig.psfDebugLevel = Convert.ToInt32(reader.Value as string);
                                        }
                                        catch
                                        {
                                            jconfig.psfDebugLevel = 2;
                                        }
                                    }
                                    break;
                                case "applications":
                                    jconfig.applications = ReadApplications(reader);
                                    break;
                                case "processes":
                                    jconfig.processes = ReadProcesses(reader);
                                    break;
                                default:
                                    if (readErrorInfo == null)
                                        readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                    break;
                            }
                            break;
                        case Newtonsoft.Json.JsonToken.StartArray:
                            break;
                        case Newtonsoft.Json.JsonToken.EndObject:
                            break;
                        default:
                            if (readErrorInfo == null)
                                readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                            break;
                    }
                }
            }
            else
            {
                bRes = false;
                if (readErrorInfo == null)
                    readErrorInfo = new ReadErrorInfo(null, "Unable to open file.");
            }
            return bRes;
        }

        // ----------------
        private List<JConfig_Application> ReadApplications(JsonTextReader reader)
        {
            // Expects the reader positioned on the 'applications' property name. An empty list is
            // returned if the value is not an array.
            List<JConfig_Application> list = new List<JConfig_Application>();

            reader.Read();
            if (reader.TokenType == JsonToken.StartArray)
            {
                while (reader.Read())
                {
                    Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                    switch (tokenType)
                    {
                        case Newtonsoft.Json.JsonToken.StartObject: // start of the elements
                            // ReadApplication consumes up to and including the element's closing
                            // brace, so the next Read here sees the next element or the end of the
                            // array.
                            JConfig_Application app = ReadApplication(reader);
                            list.Add(app);
                            break;
                        case Newtonsoft.Json.JsonToken.EndArray:
                            return list;
                        default:
                            if (readErrorInfo == null)
                                readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                            break;
                    }
                }
            }
            return list;
        }

        // ----------------
        private JConfig_Application ReadApplication(JsonTextReader reader)
        {
            JConfig_Application app = new JConfig_Application(null);
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "id":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.id = reader.Value as string;
                                }
                                break;
                            case "waitForDebugger":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    app.waitForDebugger = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.waitForDebugger = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "executable":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.executable = reader.Value as string;
                                    // applicationPath always mirrors executable as read.
                                    // FindApplicationByApplicationPath depends on this.
                                    app.applicationPath = app.executable;
                                }
                                break;
                            case "arguments":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.arguments = reader.Value as string;
                                }
                                break;
                            case "workingDirectory":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.workingdirectory = reader.Value as string;
                                }
                                break;
                            case "preventMultipleInstances":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    app.preventMultipleInstances = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.preventMultipleInstances = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "terminateChildren":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    app.terminateChildren = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.terminateChildren = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "stopOnScriptError":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    app.stopOnScriptError = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.stopOnScriptError = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "scriptExecutionMode":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.scriptExecutionMode = reader.Value as string;
                                }
                                break;
                            case "monitor":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
                                {
                                    // The sub-readers are entered with the reader already on the
                                    // opening brace. Their StartObject case skips that token.
                                    app.monitor = ReadMonitor(reader);
                                }
                                break;
                            case "startScript":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
                                {
                                    app.startScript = ReadStartScript(reader);
                                }
                                break;
                            case "endScript":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartObject)
                                {
                                    app.endScript = ReadEndScript(reader);
                                }
                                break;
                            case "hasShellVerbs":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    app.hasShellVerbs = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    app.hasShellVerbs = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return app;
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return app;
        }

        // ----------------
        private JConfig_Monitor ReadMonitor(JsonTextReader reader)
        {
            JConfig_Monitor monitor = new JConfig_Monitor();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "executable":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    monitor.executable = reader.Value as string;
                                }
                                break;
                            case "arguments":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    monitor.arguments = reader.Value as string;
                                }
                                break;
                            case "asadmin":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    monitor.asadmin = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    monitor.asadmin = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "wait":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    monitor.wait = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    monitor.wait = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return monitor;
                        break;

                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return monitor;
        }

        // ----------------
        private JConfig_StartScript ReadStartScript(JsonTextReader reader)
        {
            JConfig_StartScript script = new JConfig_StartScript();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "waitForScriptToFinish":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    // The JSON key waitForScriptToFinish maps to the field 'wait'.
                                    // The writer maps it back to the same key.
                                    script.wait = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.wait = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "runOnce":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.runOnce = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.runOnce = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "timeout":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Integer)
                                {
                                    // Integer timeouts go through Convert.ToUInt32. A negative
                                    // number throws and ends the read through the caller's catch.
                                    script.timeout = Convert.ToUInt32(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    try
                                    {
                                        script.timeout = Convert.ToUInt32(reader.Value as string);
                                    }
                                    catch
                                    {
                                        // A string timeout that is not a valid unsigned number
                                        // becomes 0 instead of failing the read.
                                        script.timeout = 0;
                                    }
                                }
                                break;
                            case "showWindow":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.showWindow = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.showWindow = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "scriptPath":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.scriptPath = reader.Value as string;
                                }
                                break;
                            case "scriptArguments":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.scriptArguments = reader.Value as string;
                                }
                                break;
                            case "runInVirtualEnvironment":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.runInVirtualEnvironment = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.runInVirtualEnvironment = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return script;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return script;
        }

        // ----------------
        private JConfig_EndScript ReadEndScript(JsonTextReader reader)
        {
            JConfig_EndScript script = new JConfig_EndScript();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "runOnce":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.runOnce = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.runOnce = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "showWindow":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.showWindow = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.showWindow = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "scriptPath":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.scriptPath = reader.Value as string;
                                }
                                break;
                            case "scriptArguments":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.scriptArguments = reader.Value as string;
                                }
                                break;
                            case "runInVirtualEnvironment":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    script.runInVirtualEnvironment = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    script.runInVirtualEnvironment = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return script;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return script;
        }

        // ----------------
        private List<JConfig_Process> ReadProcesses(JsonTextReader reader)
        {
            // Same contract as ReadApplications: the reader starts on the 'processes' property
            // name and the value must be an array.
            List<JConfig_Process> list = new List<JConfig_Process>();

            reader.Read();
            if (reader.TokenType == JsonToken.StartArray)
            {
                while (reader.Read())
                {
                    Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                    switch (tokenType)
                    {
                        case Newtonsoft.Json.JsonToken.StartObject: // start of the elements
                            JConfig_Process process = ReadProcess(reader);
                            list.Add(process);
                            break;
                        case Newtonsoft.Json.JsonToken.EndArray:
                            return list;
                        case Newtonsoft.Json.JsonToken.EndObject:
                            break;
                        default:
                            if (readErrorInfo == null)
                                readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                            break;
                    }
                }
            }
            return list;
        }

        // ----------------
        private JConfig_Process ReadProcess(JsonTextReader reader)
        {
            JConfig_Process process = new JConfig_Process();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "executable":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    process.executable = reader.Value as string;
                                }
                                break;
                            case "fixups":
                                reader.Read();
                                // A 'fixups' value that is not an array leaves fixups unset. Code
                                // that iterates fixups, such as InsertExclusionProcess and the
                                // Does... checks, then fails for that process.
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.StartArray)
                                {
                                    process.fixups = ReadFixups(reader);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return process;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return process;
        }

        // ----------------
        private List<JConfigFixup> ReadFixups(JsonTextReader reader)
        {
            List<JConfigFixup> list = new List<JConfigFixup>();

            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject: // start of the elements
                        JConfigFixup fixup = ReadFixup(reader);
                        list.Add(fixup);
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        // ----------------
        private JConfigFixup ReadFixup(JsonTextReader reader)
        {
            JConfigFixup fixup = new JConfigFixup();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;
                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "dll":
                                reader.Read();
                                // The value is stored without a type check, so a non-string value
                                // gives a null dll.
                                fixup.dll = reader.Value as string;
                                break;
                            case "config":
                                if(fixup.dll != null)
                                {
                                    // WaitForDebugger fixups never get a parsed config.
                                    // WriteProcesses also writes them with 'dll' only.
                                    if (!fixup.dll.ToUpper().Contains("WAITFORDEBUGGER"))
                                    {
                                        // The checks are case-insensitive substring tests in this
                                        // order, so a name containing several of these markers is
                                        // handled by the first one that matches.
                                        if (fixup.dll.ToUpper().Contains("TRACEFIXUP"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            fixup.config.trace = ReadConfigTrace(reader);
                                        }
                                        else if (fixup.dll.ToUpper().Contains("FILEREDIRECTIONFIXUP"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            fixup.config.frf = ReadConfigFileRedirection(reader);
                                        }
                                        else if (fixup.dll.ToUpper().Contains("MFRFIXUP"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            fixup.config.mfr = ReadConfigMFR(reader);
                                        }
                                        else if (fixup.dll.ToUpper().Contains("DYNAMICLIBRARYFIXUP"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            fixup.config.dynlib = ReadConfigDynamicLibrary(reader);
                                        }
                                        else if (fixup.dll.ToUpper().Contains("REGLEGACYFIXUPS"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            // RegLegacy config is read as an array, and
                                            // ReadConfigRegLegacy returns on the array's closing
                                            // bracket. The writer emits the same
                                            // array-of-one-object shape.
                                            fixup.config.reglegacy = ReadConfigRegLegacy(reader);
                                        }
                                        else if (fixup.dll.ToUpper().Contains("ENVVARFIXUP"))
                                        {
                                            fixup.config = new JConfig_FixupConfig();
                                            // EnvVar config is read by ReadConfigEnvVar, which
                                            // returns on the config object's closing brace.
                                            fixup.config.envvar = ReadConfigEnvVar(reader);
                                        }
                                    }
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return fixup;
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return fixup;
        }

        // ----------------
        private JConfig_FixupConfig_Trace ReadConfigTrace(JsonTextReader reader)
        {
            JConfig_FixupConfig_Trace config = new JConfig_FixupConfig_Trace();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "traceMethod":
                                reader.Read();
                                {
                                    string tempTraceMethod = reader.Value as string;
                                    // The trace method text is converted by the config class
                                    // itself. Its accepted values are defined there.
                                    config.traceMethod = config.ConvertToTraceMethodValues(tempTraceMethod);
                                }

                                break;
                            case "waitForDebugger":
                                reader.Read();
                                {
                                    config.waitForDebugger = Convert.ToBoolean(reader.Value);
                                }
                                break;
                            case "traceFunctionEntry":
                                reader.Read();
                                {
                                    config.traceFunctionEntry = Convert.ToBoolean(reader.Value);
                                }
                                break;
                            case "traceCallingModule":
                                reader.Read();
                                {
                                    config.traceCallingModule = Convert.ToBoolean(reader.Value);
                                }
                                break;
                            case "ignoreDllLoad":
                                reader.Read();
                                {
                                    config.ignoreDllLoad = Convert.ToBoolean(reader.Value);
                                }
                                break;
                            case "traceLevels":
                                {
                                    // No Read is done before the call. The sub-reader's first
                                    // token is the opening brace, which its StartObject case
                                    // skips.
                                    config.tracelevels = ReadConfigTraceLevels(reader);
                                }
                                break;
                            case "breakon":
                                {
                                    config.breakon = ReadConfigTraceBreakOn(reader);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;

                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private JConfig_TraceLevel ReadConfigTraceLevels(JsonTextReader reader)
        {
            JConfig_TraceLevel config = new JConfig_TraceLevel();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "default":
                                reader.Read();
                                {
                                    string tempTraceDefaults = reader.Value as string;
                                    // A throwaway trace config is created only to reach its
                                    // ConvertToTraceValues helper.
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.Sdefault = traceconfig.ConvertToTraceValues(tempTraceDefaults);
                                }
                                break;
                            case "dynamicLinkLibrary":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.dynamicLinkLibrary = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "filesystem":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.filesystem = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "processAndThread":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.processAndThread = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "registry":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.registry = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private JConfig_TraceBreakOn ReadConfigTraceBreakOn(JsonTextReader reader)
        {
            JConfig_TraceBreakOn config = new JConfig_TraceBreakOn();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "default":
                                reader.Read();
                                {
                                    string tempTraceDefaults = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.Sdefault = traceconfig.ConvertToTraceValues(tempTraceDefaults);
                                }
                                break;
                            case "dynamicLinkLibrary":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.dynamicLinkLibrary = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "filesystem":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.filesystem = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "processAndThread":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.processAndThread = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            case "registry":
                                reader.Read();
                                {
                                    string tempTrace = reader.Value as string;
                                    JConfig_FixupConfig_Trace traceconfig = new JConfig_FixupConfig_Trace();
                                    config.registry = traceconfig.ConvertToTraceValues(tempTrace);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private JConfig_FixupConfig_RedirectedPaths ReadConfigFileRedirection(JsonTextReader reader)
        {
            // Stays null unless 'redirectedPaths' is present. A FileRedirectionFixup config
            // without it gets a null frf.
            JConfig_FixupConfig_RedirectedPaths config = null;
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "redirectedPaths":         // data records
                                // The reader is still on the property name. ReadRedirectedPaths
                                // skips the opening brace through its StartObject case.
                                config = ReadRedirectedPaths(reader);
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }

            return config;
        }

        // ----------------
        private JConfig_FixupConfig_RedirectedPaths ReadRedirectedPaths(JsonTextReader reader)
        {
            JConfig_FixupConfig_RedirectedPaths config = new JConfig_FixupConfig_RedirectedPaths();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "packageRelative":
                                {
                                    config.packageRelative = ReadPackageRelative(reader);
                                }
                                break;
                            case "packageDriveRelative":
                                {
                                    config.packageDriveRelative = ReadPackageDriveRelative(reader);
                                }
                                break;
                            case "knownFolders":
                                {
                                    config.knownFolders = ReadKnownFolders(reader);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;

                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        /// <summary>
        /// Shared shape for packageRelative, packageDriveRelative and relativePaths arrays. The
        /// opening bracket is consumed inside through the StartArray case, and elements that come
        /// back null are dropped.
        /// </summary>
        private List<JConfig_PackageRelative> ReadPackageRelative(JsonTextReader reader)
        {
            List<JConfig_PackageRelative> list = new List<JConfig_PackageRelative>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        JConfig_PackageRelative packRelData = ReadPRReference(reader);
                        if (packRelData != null)
                        {
                            list.Add(packRelData);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        private List<JConfig_PackageDriveRelative> ReadPackageDriveRelative(JsonTextReader reader)
        {
            List<JConfig_PackageDriveRelative> list = new List<JConfig_PackageDriveRelative>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        JConfig_PackageDriveRelative packRelData = ReadPDRReference(reader);
                        if (packRelData != null)
                        {
                            list.Add(packRelData);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        private List<JConfig_KnownFolders> ReadKnownFolders(JsonTextReader reader)
        {
            List<JConfig_KnownFolders> list = new List<JConfig_KnownFolders>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        JConfig_KnownFolders knownFolder = ReadKnownFoldersReference(reader);
                        if (knownFolder != null)
                        {
                            list.Add(knownFolder);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        private JConfig_PackageRelative ReadPRReference(JsonTextReader reader)
        {
            JConfig_PackageRelative packageRelative = new JConfig_PackageRelative();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "base":
                                reader.Read();
                                // Values are taken with 'as', so a non-string base or
                                // redirectTargetBase becomes null instead of an error.
                                packageRelative.Sbase = reader.Value as string;
                                break;
                            case "patterns":
                                // ReadPatterns consumes the array's opening bracket itself and
                                // returns on its closing bracket.
                                packageRelative.patterns = ReadPatterns(reader);
                                break;
                            case "isExclusion":
                                try
                                {
                                    reader.Read();
                                    // A non-boolean value gives null through the 'as' cast, which
                                    // the writer treats as "not set".
                                    packageRelative.IsExclusion = reader.Value as bool?;
                                }
                                catch { }
                                break;
                            case "isReadOnly":
                                try
                                {
                                    reader.Read();
                                    packageRelative.IsReadOnly = reader.Value as bool?;
                                }
                                catch { }
                                break;
                            case "redirectTargetBase":
                                reader.Read();
                                packageRelative.redirectTargetBase = reader.Value as string;
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return packageRelative;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return packageRelative;
        }

        private JConfig_PackageDriveRelative ReadPDRReference(JsonTextReader reader)
        {
            JConfig_PackageDriveRelative packageRelative = new JConfig_PackageDriveRelative();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "base":
                                reader.Read();
                                packageRelative.Sbase = reader.Value as string;
                                break;
                            case "patterns":
                                packageRelative.patterns = ReadPatterns(reader);
                                break;
                            case "isExclusion":
                                try
                                {
                                    reader.Read();
                                    packageRelative.IsExclusion = reader.Value as bool?;
                                }
                                catch { }
                                break;
                            case "isReadOnly":
                                try
                                {
                                    reader.Read();
                                    packageRelative.IsReadOnly = reader.Value as bool?;
                                }
                                catch { }
                                break;
                            case "redirectTargetBase":
                                reader.Read();
                                packageRelative.redirectTargetBase = reader.Value as string;
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return packageRelative;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return packageRelative;
        }

        private JConfig_KnownFolders ReadKnownFoldersReference(JsonTextReader reader)
        {
            JConfig_KnownFolders knownFolder = new JConfig_KnownFolders();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "id":
                                reader.Read();
                                knownFolder.id = reader.Value as string;
                                break;
                            case "relativePaths":
                                knownFolder.relativePaths = ReadKFRelativePaths(reader);
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return knownFolder;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return knownFolder;
        }

        private List<JConfig_KF_RelativePaths> ReadKFRelativePaths(JsonTextReader reader)
        {
            List<JConfig_KF_RelativePaths> list = new List<JConfig_KF_RelativePaths>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        JConfig_KF_RelativePaths knownFolderData = ReadKFReference(reader);
                        if (knownFolderData != null)
                        {
                            list.Add(knownFolderData);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        private JConfig_KF_RelativePaths ReadKFReference(JsonTextReader reader)
        {
            JConfig_KF_RelativePaths knownFolderData = new JConfig_KF_RelativePaths();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "base":
                                reader.Read();
                                knownFolderData.Sbase = reader.Value as string;
                                break;
                            case "patterns":
                                knownFolderData.patterns = ReadPatterns(reader);
                                break;
                            case "isExclusion":
                                try
                                {
                                    reader.Read();
                                    knownFolderData.IsExclusion = reader.Value as bool?;
                                }
                                catch { }                                break;
                            case "isReadOnly":
                                try
                                {
                                    reader.Read();
                                    knownFolderData.IsReadOnly = reader.Value as bool?;
                                }
                                catch { }
                                break;
                            case "redirectTargetBase":
                                reader.Read();
                                knownFolderData.redirectTargetBase = reader.Value as string;
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return knownFolderData;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return knownFolderData;
        }

        // ----------------
        private JConfig_FixupConfig_MFR ReadConfigMFR(JsonTextReader reader)
        {
            JConfig_FixupConfig_MFR config = new JConfig_FixupConfig_MFR();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "ilvAware":
                                reader.Read();
                                // Only the strings "true" or "false", in any case, are kept, and
                                // the original casing is stored. Other strings leave ilvAware
                                // unchanged without recording an error.
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    string tempI = reader.Value as string;
                                    if (tempI.ToLower().Equals("true") || tempI.ToLower().Equals("false"))
                                        config.ilvAware = tempI;
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    bool? tempI = reader.Value as bool?;
                                    // A JSON boolean is turned into the lowercase string form:
                                    // false gives "false", and true gives "true".
                                    if (!tempI.GetValueOrDefault() && tempI.HasValue)
                                        config.ilvAware = "false";
                                    else
                                        config.ilvAware= "true";
                                }
                                break;
                            case "overrideCOW":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    string tempO = reader.Value as string;
                                    // overrideCOW accepts only "default", "enablePE" or
                                    // "disableAll", in any case. Anything else is recorded as the
                                    // first error if none is kept yet.
                                    if (tempO.ToLower().Equals("default") || tempO.ToLower().Equals("enablepe") || tempO.ToLower().Equals("disableall"))
                                        config.overrideCow= tempO;
                                    else if (readErrorInfo == null)
                                        readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter value" + reader.Value.ToString() + "=" + tempO);
                                }
                                break;
                            case "overrideLocalRedirections":
                                {
                                    config.overrideLocalRedirectionsList = ReadMfrOverrideLocals(reader);
                                }
                                break;
                            case "overrideTraditionalRedirections":
                                {
                                    config.overrideTraditionalRedirectionsList = ReadMfrOverrideTraditionals(reader);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }
        // ----------------
        private List<JConfig_FixupConfig_MfrOverrideLocalMapping> ReadMfrOverrideLocals(JsonTextReader reader)
        {
            List<JConfig_FixupConfig_MfrOverrideLocalMapping> list = new List<JConfig_FixupConfig_MfrOverrideLocalMapping>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        // start of a name and mode pair
                        JConfig_FixupConfig_MfrOverrideLocalMapping localMapping = ReadMfrOverrideMapping(reader);
                        if (localMapping != null)
                        {
                            list.Add(localMapping);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }
        private List<JConfig_FixupConfig_MfrOverrideTraditionalMapping> ReadMfrOverrideTraditionals(JsonTextReader reader)
        {
            List<JConfig_FixupConfig_MfrOverrideTraditionalMapping> list = new List<JConfig_FixupConfig_MfrOverrideTraditionalMapping>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        // start of a name and mode pair
                        JConfig_FixupConfig_MfrOverrideTraditionalMapping traditionalMapping = ReadMfrTraditionalMapping(reader);
                        if (traditionalMapping != null)
                        {
                            list.Add(traditionalMapping);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }
        // -------------
        public JConfig_FixupConfig_MfrOverrideLocalMapping ReadMfrOverrideMapping(JsonTextReader reader)
        {
            string name = null;
            string mode = null;
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "name":
                                reader.Read();
                                name = reader.Value as string;
                                break;
                            case "mode":
                                reader.Read();
                                mode = reader.Value as string;
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        if (name != null && mode != null)
                        {
                            return new JConfig_FixupConfig_MfrOverrideLocalMapping() { name = name, mode = mode };
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return null;
        }
        public JConfig_FixupConfig_MfrOverrideTraditionalMapping ReadMfrTraditionalMapping(JsonTextReader reader)
        {
            string name = null;
            string mode = null;
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "name":
                                reader.Read();
                                name = reader.Value as string;
                                break;
                            case "mode":
                                reader.Read();
                                mode = reader.Value as string;
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        if (name != null && mode != null)
                        {
                            return new JConfig_FixupConfig_MfrOverrideTraditionalMapping() { name = name, mode = mode };
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return null;
        }
        // ----------------
        private JConfig_FixupConfig_DynamicLibraries ReadConfigDynamicLibrary(JsonTextReader reader)
        {
            JConfig_FixupConfig_DynamicLibraries config = new JConfig_FixupConfig_DynamicLibraries();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "forcePackageDllUse":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.Boolean)
                                {
                                    config.forcePackageDllUse = Convert.ToBoolean(reader.Value);
                                }
                                else if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    config.forcePackageDllUse = Convert.ToBoolean(reader.Value as string);
                                }
                                break;
                            case "relativeDllPaths":
                                {
                                    config.mappings = ReadDllPaths(reader);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }
        // ----------------
        private List<JConfig_FixupConfig_DllMapping> ReadDllPaths(JsonTextReader reader)
        {
            List<JConfig_FixupConfig_DllMapping> list = new List<JConfig_FixupConfig_DllMapping>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        // start of a dll mapping
                        JConfig_FixupConfig_DllMapping dllMapping = ReadDynDll(reader);
                        if (dllMapping != null)
                        {
                            list.Add(dllMapping);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }
        // -------------
        private JConfig_FixupConfig_DllMapping ReadDynDll(JsonTextReader reader)
        {
            string name = null;
            string filepath = null;
            string arch = null;
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "name":
                                reader.Read();
                                name = reader.Value as string;
                                break;
                            case "filepath":
                                reader.Read();
                                filepath = reader.Value as string;
                                break;
                            case "architecture":
                                try
                                {
                                    reader.Read();
                                    arch = reader.Value as string;
                                }
                                catch { }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        if (name != null && filepath != null)
                        {
                            return new JConfig_FixupConfig_DllMapping(name, filepath, arch);
                        }
                        else
                        {
                            return null;
                        }
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return null;
        }

        // ----------------
        private JConfig_FixupConfig_RegLegacyFixups ReadConfigRegLegacy(JsonTextReader reader)
        {
            JConfig_FixupConfig_RegLegacyFixups config = new JConfig_FixupConfig_RegLegacyFixups();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "remediation":         // data records
                                if (config.remediations == null)
                                    config.remediations = new List<JConfig_FixupConfig_RegLegacyFixups_Remediation>();

                                ReadRegRemediations(config.remediations, reader);
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndArray:
                        return config;
                        break;

                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private void ReadRegRemediations(List<JConfig_FixupConfig_RegLegacyFixups_Remediation> remediations, JsonTextReader reader)
        {
            JConfig_FixupConfig_RegLegacyFixups_Remediation remediation = null;

            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        remediation = null;
                        break;
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "type":
                                reader.Read();
                                if (reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    // Type names match case-insensitively. An unknown type adds
                                    // nothing, and the rest of that object is then read by this
                                    // loop, which ignores unknown keys.
                                    switch ((reader.Value as string).ToLower())
                                    {
                                        case "modifykeyaccess":
                                            remediation = ReadRegLegacyRemediation(reader, JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess);
                                            if (remediation != null)
                                                remediations.Add(remediation);
                                            break;
                                        case "fakedelete":
                                            remediation = ReadRegLegacyRemediation(reader, JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete);
                                            if (remediation != null)
                                                remediations.Add(remediation);
                                            break;
                                        case "deletionmarker":
                                            remediation = ReadRegLegacyRemediation(reader, JConfig_FixupConfig_RegLegacyFixups_Types.DeletionMarker);
                                            if (remediation != null)
                                                remediations.Add(remediation);
                                            break;
                                        case "javablocker":
                                            remediation = ReadRegLegacyRemediation(reader, JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker);
                                            if (remediation != null)
                                                remediations.Add(remediation);
                                            break;
                                        case "hklm2hkcu":
                                            remediation = ReadRegLegacyRemediation(reader, JConfig_FixupConfig_RegLegacyFixups_Types.HKLM2HKCU);
                                            if (remediation != null)
                                                remediations.Add(remediation);
                                            break;
                                    }
                                }
                                break;
                            default:
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        remediation = null;
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }

            return;
        }

        // ----------------
        private JConfig_FixupConfig_RegLegacyFixups_Remediation ReadRegLegacyRemediation(JsonTextReader reader, JConfig_FixupConfig_RegLegacyFixups_Types type)
        {
            JConfig_FixupConfig_RegLegacyFixups_Remediation remediation = new JConfig_FixupConfig_RegLegacyFixups_Remediation();
            remediation.type = type;

            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "hive":
                                reader.Read();
                                if ((type == JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess || type == JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete || type == JConfig_FixupConfig_RegLegacyFixups_Types.DeletionMarker) && reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    switch ((reader.Value as string).ToUpper())
                                    {
                                        case "HKCU":
                                            remediation.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
                                            break;
                                        case "HKLM":
                                            remediation.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
                                            break;
                                    }
                                }
                                // FakeDelete and DeletionMarker always get NotAllowed access once
                                // a 'hive' key is seen, whatever the JSON access value.
                                if ((type == JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete || type == JConfig_FixupConfig_RegLegacyFixups_Types.DeletionMarker))
                                {
                                    remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.NotAllowed;
                                }
                                break;
                            case "patterns":
                                remediation.patterns = ReadPatterns(reader);
                                break;
                            case "access":
                                reader.Read();
                                // Only ModifyKeyAccess takes its access from JSON. The names match
                                // case-insensitively, and an unknown name leaves the default.
                                if (type == JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess && reader.TokenType == Newtonsoft.Json.JsonToken.String)
                                {
                                    switch ((reader.Value as string).ToUpper())
                                    {
                                        case "FULL2RW":
                                            remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2RW;
                                            break;
                                        case "FULL2R":
                                            remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2R;
                                            break;
                                        case "FULL2MAXALLOWED":
                                            remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2MaxAllowed;
                                            break;
                                        case "RW2R":
                                            remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.RW2R;
                                            break;
                                        case "RW2MAXALLOWED":
                                            remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.RW2MaxAllowed;
                                            break;
                                    }
                                }
                                else if (type == JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete)
                                {
                                    remediation.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.NotAllowed;
                                }
                                break;
                            case "majorVersion":
                                reader.Read();
                                // JavaBlocker version fields are accepted as JSON integers or as
                                // the strings the writer emits. Other text gives 0.
                                if ((type == JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker) && (reader.TokenType == Newtonsoft.Json.JsonToken.Integer || reader.TokenType == Newtonsoft.Json.JsonToken.String))
                                {
                                    int.TryParse(Convert.ToString(reader.Value), out remediation.majorVersion);
                                }
                                break;
                            case "minorVersion":
                                reader.Read();
                                if ((type == JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker) && (reader.TokenType == Newtonsoft.Json.JsonToken.Integer || reader.TokenType == Newtonsoft.Json.JsonToken.String))
                                {
                                    int.TryParse(Convert.ToString(reader.Value), out remediation.minorVersion);
                                }
                                break;
                            case "updateVersion":
                                reader.Read();
                                if ((type == JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker) && (reader.TokenType == Newtonsoft.Json.JsonToken.Integer || reader.TokenType == Newtonsoft.Json.JsonToken.String))
                                {
                                    int.TryParse(Convert.ToString(reader.Value), out remediation.updateVersion);
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        return remediation;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return remediation;
        }

        // ----------------
        private JConfig_FixupConfig_EnvVarFixups ReadConfigEnvVar(JsonTextReader reader)
        {
            JConfig_FixupConfig_EnvVarFixups config = new JConfig_FixupConfig_EnvVarFixups();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:

                        switch (reader.Value as string)
                        {
                            case "envVars":         // data records
                                // The whole config object is replaced by the one built from the
                                // array. A second 'envVars' key would discard the first.
                                config = ReadConfigEnvVarsArray(reader);
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;

                    case Newtonsoft.Json.JsonToken.EndArray:
                        break;

                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;

                    case Newtonsoft.Json.JsonToken.EndObject:
                        return config;
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private JConfig_FixupConfig_EnvVarFixups ReadConfigEnvVarsArray(JsonTextReader reader)
        {
            JConfig_FixupConfig_EnvVarFixups config = new JConfig_FixupConfig_EnvVarFixups();

            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.StartObject:
                        JConfig_FixupConfig_EnvVarFixups_Remediation remediation = ReadConfigEnvVarsArrayItem(reader);
                        // Entries without a 'value' come back null and are dropped.
                        if (config != null && remediation != null)
                        {
                            config.remediations.Add(remediation);
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return config;
        }

        // ----------------
        private JConfig_FixupConfig_EnvVarFixups_Remediation ReadConfigEnvVarsArrayItem(JsonTextReader reader)
        {
            JConfig_FixupConfig_EnvVarFixups_Remediation config = new JConfig_FixupConfig_EnvVarFixups_Remediation();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.PropertyName:
                        switch (reader.Value as string)
                        {
                            case "name":
                                reader.Read();
                                config.VariableName = reader.Value as string;
                                break;
                            case "value":
                                reader.Read();
                                config.VariableValue = reader.Value as string;
                                break;
                            case "useregistry":
                                reader.Read();
                                string ts = reader.Value as string;
                                if (ts != null)
                                {
                                    switch (ts.ToUpper())
                                    {
                                        case "TRUE":
                                        case "1":
                                            // UseJsonReadOnly holds the inverse of 'useregistry':
                                            // "true" or "1" in any case give "false", and any
                                            // other text gives "true". A non-string or missing
                                            // value gives "false". The writer inverts it back.
                                            config.UseJsonReadOnly = "false";
                                            break;
                                        default:
                                            config.UseJsonReadOnly = "true";
                                            break;
                                    }
                                }
                                else
                                {
                                    config.UseJsonReadOnly = "false";
                                }
                                break;
                            default:
                                if (readErrorInfo == null)
                                    readErrorInfo = new ReadErrorInfo(reader, "Unexpected parameter " + reader.Value.ToString());
                                break;
                        }
                        break;
                    case Newtonsoft.Json.JsonToken.EndObject:
                        // An entry is returned only when it has a value. Otherwise reading
                        // continues past this closing brace into the following tokens.
                        if (config.VariableValue != null)
                            return config;
                        break;
                    case Newtonsoft.Json.JsonToken.StartObject:
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        break;
                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            if (config.VariableValue != null)
                return config;

            return null;
        }

        // ----------------
        private List<string> ReadPatterns(JsonTextReader reader)
        {
            List<string> list = new List<string>();
            while (reader.Read())
            {
                Newtonsoft.Json.JsonToken tokenType = reader.TokenType;

                switch (tokenType)
                {
                    case Newtonsoft.Json.JsonToken.String:
                        list.Add(reader.Value as string);
                        break;
                    case Newtonsoft.Json.JsonToken.EndArray:
                        return list;
                        break;
                    case Newtonsoft.Json.JsonToken.StartArray:
                        break;

                    default:
                        if (readErrorInfo == null)
                            readErrorInfo = new ReadErrorInfo(reader, "Unexpected token " + reader.TokenType.ToString());
                        break;
                }
            }
            return list;
        }

        //-------------------------------------------------------------------
        // Method: WriteFile
        // Description: Writes the current configuration as JSON to the file
        // at the given path. Returns false if it could not be written.
        public bool WriteFile(string path)
        {
            bool bRes = false;

            try
            {
                if (jconfig != null)
                {
                    WriteCurrFile();
                    // false means overwrite: any existing file at path is truncated. An exception
                    // from an earlier step skips Close and leaves the file handle to finalization.
                    System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path, false);
                    streamWriter.Write(currfile);
                    streamWriter.Flush();
                    streamWriter.Close();
                    bRes = true;
                }
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }

        /// <summary>
        /// Writes the given text as-is, overwriting the file. jconfig is not consulted.
        /// </summary>
        public bool WriteFile(string path, string contents)
        {
            bool bRes = false;

            try
            {
                System.IO.StreamWriter streamWriter = new System.IO.StreamWriter(path, false);
                streamWriter.Write(contents);
                streamWriter.Flush();
                streamWriter.Close();
                bRes = true;
            }
            catch
            {
                bRes = false;
            }
            return bRes;
        }
        /// <summary>
        /// Serializes jconfig into currfile with 2-space indentation. An exception while writing is
        /// swallowed, and currfile then holds whatever was produced up to that point.
        /// </summary>
        private void WriteCurrFile()
        {
            if (jconfig != null)
            {
                System.IO.Stream stream = new System.IO.MemoryStream();
                System.IO.TextWriter textWriter = new System.IO.StreamWriter(stream);
                Newtonsoft.Json.JsonTextWriter writer = new JsonTextWriter(textWriter);
                writer.Formatting = Newtonsoft.Json.Formatting.Indented;
                writer.AutoCompleteOnClose = true;
                writer.Indentation = 2;
                writer.IndentChar = ' ';

                try
                {
                    writer.WriteStartObject();
                    // enableReportError is written only when true. false and null both omit the
                    // key.
                    if (jconfig.enableReportError.HasValue)
                    {
                        if (jconfig.enableReportError.Value)
                        {
                            writer.WritePropertyName("enableReportError");
                            writer.WriteValue(jconfig.enableReportError);
                        }
                    }
                    // debugLevel is always written, including its default value when it was never
                    // read or set.
                    writer.WritePropertyName("debugLevel");
                    writer.WriteValue(jconfig.psfDebugLevel);

                    if (jconfig.applications != null)
                    {
                        writer.WritePropertyName("applications");
                        WriteApplications(writer, jconfig.applications);
                    }

                    if (jconfig.processes != null)
                    {
                        writer.WritePropertyName("processes");
                        WriteProcesses(writer, jconfig.processes);
                    }

                    writer.WriteEndObject();
                    textWriter.Flush();
                }
                catch
                {
                }

                // The memory stream is rewound so the text just flushed into it can be read back
                // as a string.
                stream.Position = 0;
                System.IO.TextReader textReader = new System.IO.StreamReader(stream);
                currfile = textReader.ReadToEnd();
            }
        }

        private void WriteApplications(JsonTextWriter writer, List<JConfig_Application> applications)
        {
            writer.WriteStartArray();
            foreach (JConfig_Application xApp in applications)
            {
                writer.WriteStartObject();

                if (xApp.id != null)
                {
                    writer.WritePropertyName("id");
                    writer.WriteValue(xApp.id);
                }
                // waitForDebugger, stopOnScriptError and hasShellVerbs are written only when true.
                // A false read from JSON is dropped on output.
                if (xApp.waitForDebugger == true)
                {
                    writer.WritePropertyName("waitForDebugger");
                    writer.WriteValue(xApp.waitForDebugger);
                }
                if (xApp.executable != null)
                {
                    writer.WritePropertyName("executable");
                    writer.WriteValue(xApp.executable);
                }
                if (xApp.arguments != null)
                {
                    writer.WritePropertyName("arguments");
                    writer.WriteValue(xApp.arguments);
                }
                if (xApp.workingdirectory != null)
                {
                    writer.WritePropertyName("workingDirectory");
                    writer.WriteValue(xApp.workingdirectory);
                }
                if (xApp.preventMultipleInstances != null)
                {
                    writer.WritePropertyName("preventMultipleInstances");
                    writer.WriteValue(xApp.preventMultipleInstances);
                }
                if (xApp.terminateChildren != null)
                {
                    writer.WritePropertyName("terminateChildren");
                    writer.WriteValue(xApp.terminateChildren);
                }
                if (xApp.stopOnScriptError != null)
                {
                    if(xApp.stopOnScriptError == true)
                    {
                        writer.WritePropertyName("stopOnScriptError");
                        writer.WriteValue(xApp.stopOnScriptError);
                    }
                }
                if (xApp.scriptExecutionMode != null && xApp.scriptExecutionMode.Length > 0)
                {
                    writer.WritePropertyName("scriptExecutionMode");
                    writer.WriteValue(xApp.scriptExecutionMode);
                }
                if (xApp.monitor != null)
                {
                    writer.WritePropertyName("monitor");
                    writer.WriteStartObject();
                    if (xApp.monitor.executable != null)
                    {
                        writer.WritePropertyName("executable");
                        writer.WriteValue(xApp.monitor.executable);
                    }
                    // The monitor always gets an 'arguments' key: an empty string when none was
                    // set.
                    if (xApp.monitor.arguments != null)
                    {
                        writer.WritePropertyName("arguments");
                        writer.WriteValue(xApp.monitor.arguments);
                    }
                    else
                    {
                        writer.WritePropertyName("arguments");
                        writer.WriteValue("");
                    }
                    if (xApp.monitor.asadmin != null)
                    {
                        writer.WritePropertyName("asadmin");
                        writer.WriteValue(xApp.monitor.asadmin);
                    }
                    if (xApp.monitor.wait != null)
                    {
                        writer.WritePropertyName("wait");
                        writer.WriteValue(xApp.monitor.wait);
                    }
                    writer.WriteEndObject();
                }
                if (xApp.startScript != null)
                {
                    writer.WritePropertyName("startScript");
                    writer.WriteStartObject();
                    if (xApp.startScript.wait != null)
                    {
                        writer.WritePropertyName("waitForScriptToFinish");
                        writer.WriteValue(xApp.startScript.wait);
                        // timeout is written whenever waitForScriptToFinish is present, and never
                        // without it.
                        if (xApp.startScript.timeout >= 0)
                        {
                            writer.WritePropertyName("timeout");
                            writer.WriteValue(xApp.startScript.timeout);
                        }
                    }
                    if (xApp.startScript.runOnce != null)
                    {
                        writer.WritePropertyName("runOnce");
                        writer.WriteValue(xApp.startScript.runOnce);
                    }
                    if (xApp.startScript.showWindow != null)
                    {
                        writer.WritePropertyName("showWindow");
                        writer.WriteValue(xApp.startScript.showWindow);
                    }
                    if (xApp.startScript.scriptPath != null)
                    {
                        writer.WritePropertyName("scriptPath");
                        writer.WriteValue(xApp.startScript.scriptPath);
                    }
                    if (xApp.startScript.scriptArguments != null)
                    {
                        writer.WritePropertyName("scriptArguments");
                        writer.WriteValue(xApp.startScript.scriptArguments);
                    }
                    if (xApp.startScript.runInVirtualEnvironment != null)
                    {
                        writer.WritePropertyName("runInVirtualEnvironment");
                        writer.WriteValue(xApp.startScript.runInVirtualEnvironment);
                    }
                    writer.WriteEndObject();
                }
                if (xApp.endScript != null)
                {
                    writer.WritePropertyName("endScript");
                    writer.WriteStartObject();
                    if (xApp.endScript.runOnce != null)
                    {
                        writer.WritePropertyName("runOnce");
                        writer.WriteValue(xApp.endScript.runOnce);
                    }
                    if (xApp.endScript.showWindow != null)
                    {
                        writer.WritePropertyName("showWindow");
                        writer.WriteValue(xApp.endScript.showWindow);
                    }
                    if (xApp.endScript.scriptPath != null)
                    {
                        writer.WritePropertyName("scriptPath");
                        writer.WriteValue(xApp.endScript.scriptPath);
                    }
                    if (xApp.endScript.scriptArguments != null)
                    {
                        writer.WritePropertyName("scriptArguments");
                        writer.WriteValue(xApp.endScript.scriptArguments);
                    }
                    if (xApp.endScript.runInVirtualEnvironment != null)
                    {
                        writer.WritePropertyName("runInVirtualEnvironment");
                        writer.WriteValue(xApp.endScript.runInVirtualEnvironment);
                    }
                    writer.WriteEndObject();
                }
                if (xApp.hasShellVerbs == true)
                {
                    writer.WritePropertyName("hasShellVerbs");
                    writer.WriteValue(xApp.hasShellVerbs);
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }

        /// <summary>
        /// Writes processes in list order. Within each process, all WaitForDebugger fixups are
        /// written first with only their 'dll', ahead of every other fixup, whatever order they had
        /// in the list.
        /// </summary>
        private void WriteProcesses(JsonTextWriter writer, List<JConfig_Process> processes)
        {
            writer.WriteStartArray();
            foreach (JConfig_Process xProc in processes)
            {
                writer.WriteStartObject();

                if (xProc.executable != null)
                {
                    writer.WritePropertyName("executable");
                    writer.WriteValue(xProc.executable);
                }
                // A process with a null or empty fixups list gets no 'fixups' key at all.
                if (xProc.fixups != null && xProc.fixups.Count > 0)
                {
                    writer.WritePropertyName("fixups");
                    writer.WriteStartArray();

                    foreach (JConfigFixup xFixup in xProc.fixups)
                    {
                        if (xFixup.dll != null)
                        {
                            if (xFixup.dll.ToUpper().Contains("WAITFORDEBUGGER"))
                            {
                                writer.WriteStartObject();
                                if (xFixup.dll != null)
                                {
                                    writer.WritePropertyName("dll");
                                    writer.WriteValue(xFixup.dll);
                                }
                                writer.WriteEndObject();
                            }
                        }
                    }

                    foreach (JConfigFixup xFixup in xProc.fixups)
                    {
                        if (xFixup.dll != null)
                        {
                            if (!xFixup.dll.ToUpper().Contains("WAITFORDEBUGGER"))
                            {
                                writer.WriteStartObject();

                                if (xFixup.dll != null)
                                {
                                    writer.WritePropertyName("dll");
                                    writer.WriteValue(xFixup.dll);
                                }
                                // The config block is chosen by the same case-insensitive
                                // substring tests, in the same order, as ReadFixup. A fixup read
                                // without a config is written with an empty one.
                                if (xFixup.dll.ToUpper().Contains("TRACEFIXUP"))
                                {
                                    writer.WritePropertyName("config");
                                    writer.WriteStartObject();

                                    if (xFixup.config?.trace != null)
                                    {
                                        if (xFixup.config.trace.traceMethod != null)
                                        {
                                            writer.WritePropertyName("traceMethod");
                                            writer.WriteValue(xFixup.config.trace.traceMethod.ToString());
                                        }
                                        if (xFixup.config.trace.tracelevels != null)
                                        {
                                            writer.WritePropertyName("traceLevels");
                                            writer.WriteStartObject();
                                            // Trace level values of 0 are treated as unset and
                                            // omitted.
                                            if (xFixup.config.trace.tracelevels.Sdefault != 0)
                                            {
                                                writer.WritePropertyName("default");
                                                writer.WriteValue(xFixup.config.trace.tracelevels.Sdefault.ToString());
                                            }
                                            if (xFixup.config.trace.tracelevels.dynamicLinkLibrary != 0)
                                            {
                                                writer.WritePropertyName("dynamicLinkLibrary");
                                                writer.WriteValue(xFixup.config.trace.tracelevels.dynamicLinkLibrary.ToString());
                                            }
                                            if (xFixup.config.trace.tracelevels.filesystem != 0)
                                            {
                                                writer.WritePropertyName("filesystem");
                                                writer.WriteValue(xFixup.config.trace.tracelevels.filesystem.ToString());
                                            }
                                            if (xFixup.config.trace.tracelevels.processAndThread != 0)
                                            {
                                                writer.WritePropertyName("processAndThread");
                                                writer.WriteValue(xFixup.config.trace.tracelevels.processAndThread.ToString());
                                            }
                                            if (xFixup.config.trace.tracelevels.registry != 0)
                                            {
                                                writer.WritePropertyName("registry");
                                                writer.WriteValue(xFixup.config.trace.tracelevels.registry.ToString());
                                            }

                                            writer.WriteEndObject();
                                        }
                                        if (xFixup.config.trace.waitForDebugger == true)
                                        {
                                            writer.WritePropertyName("waitForDebugger");
                                            writer.WriteValue(xFixup.config.trace.waitForDebugger);
                                        }
                                    }

                                    writer.WriteEndObject();
                                }
                                else if (xFixup.dll.ToUpper().Contains("FILEREDIRECTIONFIXUP"))
                                {
                                    writer.WritePropertyName("config");
                                    writer.WriteStartObject();

                                    // 'redirectedPaths' is always written, as an empty object when
                                    // frf is null.
                                    writer.WritePropertyName("redirectedPaths");
                                    writer.WriteStartObject();

                                    if (xFixup.config?.frf != null)
                                    {
                                        if (xFixup.config.frf.packageRelative != null)
                                        {
                                            writer.WritePropertyName("packageRelative");
                                            writer.WriteStartArray();
                                            foreach (JConfig_PackageRelative item in xFixup.config.frf.packageRelative)
                                            {
                                                writer.WriteStartObject();

                                                if (item.Sbase != null)
                                                {
                                                    writer.WritePropertyName("base");
                                                    writer.WriteValue(item.Sbase);
                                                }
                                                if (item.patterns != null)
                                                {
                                                    writer.WritePropertyName("patterns");
                                                    writer.WriteStartArray();
                                                    foreach (String str in item.patterns)
                                                    {
                                                        writer.WriteValue(str);
                                                    }
                                                    writer.WriteEndArray();
                                                }
                                                // An empty redirectTargetBase is treated like a
                                                // missing one and omitted.
                                                if (item.redirectTargetBase != null && item.redirectTargetBase.Length > 0)
                                                {
                                                    writer.WritePropertyName("redirectTargetBase");
                                                    writer.WriteValue(item.redirectTargetBase);
                                                }
                                                // For packageRelative, isExclusion and isReadOnly
                                                // are written only when true. packageDriveRelative
                                                // and knownFolders write isExclusion whenever it is
                                                // set, including false.
                                                if (item.IsExclusion == true)
                                                {
                                                    writer.WritePropertyName("isExclusion");
                                                    writer.WriteValue(item.IsExclusion);
                                                }
                                                if (item.IsReadOnly == true)
                                                {
                                                    writer.WritePropertyName("isReadOnly");
                                                    writer.WriteValue(item.IsReadOnly);
                                                }

                                                writer.WriteEndObject();
                                            }
                                            writer.WriteEndArray();
                                        }

                                        if (xFixup.config.frf.packageDriveRelative != null)
                                        {
                                            writer.WritePropertyName("packageDriveRelative");
                                            writer.WriteStartArray();
                                            foreach (JConfig_PackageDriveRelative item in xFixup.config.frf.packageDriveRelative)
                                            {
                                                writer.WriteStartObject();

                                                if (item.Sbase != null)
                                                {
                                                    writer.WritePropertyName("base");
                                                    writer.WriteValue(item.Sbase);
                                                }
                                                if (item.patterns != null)
                                                {
                                                    writer.WritePropertyName("patterns");
                                                    writer.WriteStartArray();
                                                    foreach (String str in item.patterns)
                                                    {
                                                        writer.WriteValue(str);
                                                    }
                                                    writer.WriteEndArray();
                                                }
                                                if (item.redirectTargetBase != null && item.redirectTargetBase.Length > 0)
                                                {
                                                    writer.WritePropertyName("redirectTargetBase");
                                                    writer.WriteValue(item.redirectTargetBase);
                                                }
                                                if (item.IsExclusion != null)
                                                {
                                                    writer.WritePropertyName("isExclusion");
                                                    writer.WriteValue(item.IsExclusion);
                                                }
                                                if (item.IsReadOnly != null)
                                                {
                                                    if (item.IsReadOnly == true)
                                                    {
                                                        writer.WritePropertyName("isReadOnly");
                                                        writer.WriteValue(item.IsReadOnly);
                                                    }
                                                }

                                                writer.WriteEndObject();
                                            }
                                            writer.WriteEndArray();
                                        }

                                        if (xFixup.config.frf.knownFolders != null)
                                        {
                                            writer.WritePropertyName("knownFolders");
                                            writer.WriteStartArray();
                                            foreach (JConfig_KnownFolders item in xFixup.config.frf.knownFolders)
                                            {
                                                writer.WriteStartObject();

                                                if (item.id != null)
                                                {
                                                    writer.WritePropertyName("id");
                                                    writer.WriteValue(item.id);
                                                }
                                                if (item.relativePaths != null)
                                                {
                                                    writer.WritePropertyName("relativePaths");
                                                    writer.WriteStartArray();
                                                    foreach (JConfig_KF_RelativePaths data in item.relativePaths)
                                                    {
                                                        writer.WriteStartObject();

                                                        if (data.Sbase != null)
                                                        {
                                                            writer.WritePropertyName("base");
                                                            writer.WriteValue(data.Sbase);
                                                        }
                                                        if (data.patterns != null)
                                                        {
                                                            writer.WritePropertyName("patterns");
                                                            writer.WriteStartArray();
                                                            foreach (String str in data.patterns)
                                                            {
                                                                writer.WriteValue(str);
                                                            }
                                                            writer.WriteEndArray();
                                                        }
                                                        if (data.redirectTargetBase != null && data.redirectTargetBase.Length > 0)
                                                        {
                                                            writer.WritePropertyName("redirectTargetBase");
                                                            writer.WriteValue(data.redirectTargetBase);
                                                        }
                                                        if (data.IsExclusion != null)
                                                        {
                                                            writer.WritePropertyName("isExclusion");
                                                            writer.WriteValue(data.IsExclusion);
                                                        }
                                                        if (data.IsReadOnly == true)
                                                        {
                                                            writer.WritePropertyName("isReadOnly");
                                                            writer.WriteValue(data.IsReadOnly);
                                                        }

                                                        writer.WriteEndObject();
                                                    }
                                                    writer.WriteEndArray();
                                                }

                                                writer.WriteEndObject();
                                            }
                                            writer.WriteEndArray();
                                        }
                                    }

                                    writer.WriteEndObject();
                                    writer.WriteEndObject();
                                }
                                else if (xFixup.dll.ToUpper().Contains("MFRFIXUP"))
                                {
                                    writer.WritePropertyName("config");
                                    writer.WriteStartObject();
                                    writer.WritePropertyName("ilvAware");
                                    // ilvAware and overrideCOW are always written, as JSON null
                                    // when unset.
                                    writer.WriteValue(xFixup.config?.mfr?.ilvAware);
                                    writer.WritePropertyName("overrideCOW");
                                    writer.WriteValue(xFixup.config?.mfr?.overrideCow);
                                    if (xFixup.config?.mfr?.overrideLocalRedirectionsList != null && xFixup.config.mfr.overrideLocalRedirectionsList.Count > 0)
                                    {
                                        writer.WritePropertyName("overrideLocalRedirections");
                                        writer.WriteStartArray();
                                        foreach (JConfig_FixupConfig_MfrOverrideLocalMapping mapping in xFixup.config.mfr.overrideLocalRedirectionsList)
                                        {
                                            writer.WriteStartObject();
                                            writer.WritePropertyName("name");
                                            writer.WriteValue(mapping.name);
                                            writer.WritePropertyName("mode");
                                            writer.WriteValue(mapping.mode);
                                            writer.WriteEndObject();
                                        }
                                        writer.WriteEndArray();
                                    }

                                    if (xFixup.config?.mfr?.overrideTraditionalRedirectionsList != null && xFixup.config.mfr.overrideTraditionalRedirectionsList.Count > 0)
                                    {
                                        writer.WritePropertyName("overrideTraditionalRedirections");
                                        writer.WriteStartArray();
                                        foreach (JConfig_FixupConfig_MfrOverrideTraditionalMapping mapping in xFixup.config.mfr.overrideTraditionalRedirectionsList)
                                        {
                                            writer.WriteStartObject();
                                            writer.WritePropertyName("name");
                                            writer.WriteValue(mapping.name);
                                            writer.WritePropertyName("mode");
                                            writer.WriteValue(mapping.mode);
                                            writer.WriteEndObject();
                                        }
                                        writer.WriteEndArray();
                                    }
                                    writer.WriteEndObject();
                                }
                                else if (xFixup.dll.ToUpper().Contains("DYNAMICLIBRARYFIXUP"))
                                {
                                    writer.WritePropertyName("config");
                                    writer.WriteStartObject();
                                    writer.WritePropertyName("forcePackageDllUse");
                                    writer.WriteValue(xFixup.config?.dynlib?.forcePackageDllUse == true);
                                    if (xFixup.config?.dynlib?.mappings != null && xFixup.config.dynlib.mappings.Count > 0)
                                    {
                                        writer.WritePropertyName("relativeDllPaths");
                                        writer.WriteStartArray();
                                        foreach (JConfig_FixupConfig_DllMapping map in xFixup.config.dynlib.mappings)
                                        {
                                            writer.WriteStartObject();
                                            writer.WritePropertyName("name");
                                            writer.WriteValue(map.name);
                                            writer.WritePropertyName("filepath");
                                            writer.WriteValue(map.filepath);
                                            if (map.architecture != null)
                                            {
                                                // Only the exact, case-sensitive values "x86", "x64"
                                                // and "anyCPU" are written. Any other architecture
                                                // string read from JSON is dropped.
                                                if (map.architecture.Equals("x86") || map.architecture.Equals("x64") || map.architecture.Equals("anyCPU"))
                                                {
                                                    writer.WritePropertyName("architecture");
                                                    writer.WriteValue(map.architecture);
                                                }
                                            }
                                            writer.WriteEndObject();
                                        }
                                        writer.WriteEndArray();
                                    }
                                    writer.WriteEndObject();
                                }
                                else if (xFixup.dll.ToUpper().Contains("REGLEGACYFIXUPS"))
                                {
                                    writer.WritePropertyName("config");
                                    // RegLegacy config is written as an array holding one object
                                    // with one 'remediation' array. ReadConfigRegLegacy expects
                                    // this shape.
                                    writer.WriteStartArray();
                                    writer.WriteStartObject();
                                    writer.WritePropertyName("remediation");
                                    writer.WriteStartArray();

                                    if (xFixup.config?.reglegacy?.remediations != null && xFixup.config.reglegacy.remediations.Count > 0)
                                    {
                                        foreach (JConfig_FixupConfig_RegLegacyFixups_Remediation item in xFixup.config.reglegacy.remediations)
                                        {
                                            writer.WriteStartObject();
                                            writer.WritePropertyName("type");
                                            // The type is written as the enum name. The reader
                                            // accepts it back because it compares type names
                                            // case-insensitively.
                                            writer.WriteValue(item.type.ToString());
                                            if (item.type == JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess)
                                            {
                                                writer.WritePropertyName("hive");
                                                writer.WriteValue(item.hive.ToString());
                                                if (item.patterns != null && item.patterns.Count > 0)
                                                {
                                                    writer.WritePropertyName("patterns");
                                                    writer.WriteStartArray();
                                                    foreach (string str in item.patterns)
                                                    {
                                                        writer.WriteValue(str);
                                                    }
                                                    writer.WriteEndArray();
                                                }
                                                writer.WritePropertyName("access");
                                                writer.WriteValue(item.access.ToString());
                                            }
                                            else if (item.type == JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete)
                                            {
                                                writer.WritePropertyName("hive");
                                                writer.WriteValue(item.hive.ToString());
                                                if (item.patterns != null && item.patterns.Count > 0)
                                                {
                                                    writer.WritePropertyName("patterns");
                                                    writer.WriteStartArray();
                                                    foreach (string str in item.patterns)
                                                    {
                                                        writer.WriteValue(str);
                                                    }
                                                    writer.WriteEndArray();
                                                }
                                            }
                                            else if (item.type == JConfig_FixupConfig_RegLegacyFixups_Types.DeletionMarker)
                                            {
                                                writer.WritePropertyName("hive");
                                                writer.WriteValue(item.hive.ToString());
                                                if (item.patterns != null && item.patterns.Count > 0)
                                                {
                                                    writer.WritePropertyName("patterns");
                                                    writer.WriteStartArray();
                                                    foreach (string str in item.patterns)
                                                    {
                                                        writer.WriteValue(str);
                                                    }
                                                    writer.WriteEndArray();
                                                }
                                            }
                                            else if (item.type == JConfig_FixupConfig_RegLegacyFixups_Types.JavaBlocker)
                                            {
                                                writer.WritePropertyName("majorVersion");
                                                // Version numbers are written as strings here.
                                                writer.WriteValue(item.majorVersion.ToString());
                                                writer.WritePropertyName("minorVersion");
                                                writer.WriteValue(item.minorVersion.ToString());
                                                writer.WritePropertyName("updateVersion");
                                                writer.WriteValue(item.updateVersion.ToString());
                                            }
                                            writer.WriteEndObject();
                                        }
                                    }

                                    writer.WriteEndArray();
                                    writer.WriteEndObject();
                                    writer.WriteEndArray();
                                }
                                else if (xFixup.dll.ToUpper().Contains("ENVVARFIXUP"))
                                {
                                    writer.WritePropertyName("config");
                                    writer.WriteStartObject();
                                    writer.WritePropertyName("envVars");
                                    writer.WriteStartArray();

                                    foreach (JConfig_FixupConfig_EnvVarFixups_Remediation item in xFixup.config?.envvar?.remediations ?? new List<JConfig_FixupConfig_EnvVarFixups_Remediation>())
                                    {
                                        writer.WriteStartObject();
                                        writer.WritePropertyName("name");
                                        writer.WriteValue(item.VariableName);
                                        writer.WritePropertyName("useregistry");
                                        // useregistry is written as the inverse of
                                        // UseJsonReadOnly, always as a string. A null
                                        // UseJsonReadOnly is written as "true".
                                        if (item.UseJsonReadOnly != null && item.UseJsonReadOnly.ToLower().Equals("true"))
                                        {
                                            writer.WriteValue("false");
                                        }
                                        else
                                        {
                                            writer.WriteValue("true");
                                        }
                                        writer.WritePropertyName("value");
                                        writer.WriteValue(item.VariableValue);
                                        writer.WriteEndObject();
                                    }

                                    writer.WriteEndArray();
                                    writer.WriteEndObject();
                                }
                                writer.WriteEndObject();
                            }
                        }
                    }

                    writer.WriteEndArray();
                }
                writer.WriteEndObject();
            }
            writer.WriteEndArray();
        }
    }
} 
