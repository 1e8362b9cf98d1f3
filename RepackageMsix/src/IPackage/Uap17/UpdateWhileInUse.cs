/*
 * Holds one optional string that changes only when Validate_UpdateWhileInUse_String accepts the
 * new value, null included; a rejected value leaves the old one in place with no error.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap17
{
    public class UpdateWhileInUse
    {
        string? _Value = null;
        public string? Value
        {
            get
            {
                return(_Value);
            }
            set
            {
                if (global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_UpdateWhileInUse_String(value) == true)
                {
                    _Value = value;
                    return;
                }
            }
        }
    }
}
