namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// The PSF config.json found in the package, read from its file or taken as already loaded.
    /// </summary>
    public class IConfigJson
    {
        public PsfJson.PsfJson Psfjson { get; set; }

        public IConfigJson(string jsonPath)
        {
            Psfjson = new PsfJson.PsfJson();
            Psfjson.ReadFile(jsonPath);
        }

        public IConfigJson(PsfJson.PsfJson psfjson)
        {
            Psfjson = psfjson;
        }
    }
}
