namespace RepackageMsix.IPackage.Desktop6
{
    public class Statics : GeneralTypes.Statics
    {
        /// <summary>desktop6 service StartAccount: "localSystem", "localService" or "networkService".</summary>
        public static bool Validate_StartAccount_String(string test) => test == "localSystem" || test == "localService" || test == "networkService";
    }
}
