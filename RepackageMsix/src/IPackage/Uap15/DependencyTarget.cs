/*
 * Wraps one boolean flag that starts false; the property reads and writes the backing field with
 * no checks or side effects.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap15
{
    public class DependencyTarget
    {
        bool _Value = false;
        public bool Value
        {
            get
            {
                return(_Value);
            }
            set
            {
                _Value = value;
                return;
            }
        }
    }
}
