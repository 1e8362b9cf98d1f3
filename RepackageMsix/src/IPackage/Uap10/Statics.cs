namespace RepackageMsix.IPackage.Uap10
{
    public class Statics : GeneralTypes.Statics
    {
        /// <summary>uap10 TrustLevel: "mediumIL" or "appContainer", the values of a TrustLevelGroup.</summary>
        public static bool Validate_TrustLevel_String(string test) => Validate_TrustLevelGroup_String(test);
    }
}
