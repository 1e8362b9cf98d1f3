namespace RepackageMsix.Analysis
{
    /// <summary>
    /// A Squirrel-installed entry point: the launcher it goes through and the versioned exe that
    /// should replace it, in the manifest or, when Json_Application names one, in config.json.
    /// </summary>
    public class AnalyzedSquirrel_Data
    {
        public string PathToSquirrel { get; set; }
        public string Entry_Exe_Path { get; set; }
        public string Replacement_Exe_Path { get; set; }
        public string Json_Application { get; set; }
        public AnalyzedPotentialEntryPoints aep { get; set; }
        public bool Fixed { get; set; }
    }
}
