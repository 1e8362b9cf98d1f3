/*
 * Declares the uap16 namespace URI, its upper-cased copy and its prefix, plus a string holder
 * whose setter stores only values that Validate_UpdateWhileInUse_String accepts.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;

namespace RepackageMsix.IPackage.Uap16
{
    public static class DeclareNameSpace
    {
        public static string uri = "http://schemas.microsoft.com/appx/manifest/uap/windows10/16";
        /// <summary>
        /// Static field initializers run in textual order, so uri is already set when this copy is
        /// made.
        /// </summary>
        public static string URI = uri.ToUpper();
        public static string prefix = "uap16";
    }
    public class UpdateWhileInUse
    {
        string? _Value = null;
        public string? Value
        {
            get
            {
                return (_Value);
            }
            set
            {
                // A rejected value is dropped silently and the previous value stays; null also
                // goes through the validator, so whether null clears the field depends on it.
                if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_UpdateWhileInUse_String(value) == true)
                {
                    _Value = value;
                    return;
                }
            }
        }
    }
}
