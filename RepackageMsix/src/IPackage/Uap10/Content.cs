/*
 * Holds the uap10 Content element's Enforcement attribute, dropping any value its validator
 * rejects, and declares the uap10 namespace URI and prefix used when writing elements.
 */
namespace RepackageMsix.IPackage.Uap10
{
    public class Content
    {
        #region Enforcement (Attr Only) [string] [Mandatory]
        private string _Enforcement;
        public string Enforcement
        {
            get => _Enforcement;
            set
            {
                if (GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Enforcement = value;
                }
            }
        }

        #endregion
    }

    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/10";
        /// <summary>
        /// Declared after uri so that it is set after uri, because static fields initialize in
        /// textual order.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap10";
    }
}
