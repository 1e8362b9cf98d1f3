namespace RepackageMsix.IPackage.Uap10
{
    public class Statics : GeneralTypes.Statics
    {
        /// <summary>uap10 TrustLevel: "mediumIL" or "appContainer".</summary>
        public static bool Validate_TrustLevel_String(string test) => test == "mediumIL" || test == "appContainer";
    }
}
