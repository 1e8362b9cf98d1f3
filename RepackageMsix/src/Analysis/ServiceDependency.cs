/*
 * Declares an analysis class with no state and no behaviour beyond a parameterless constructor.
 */
using Microsoft.Win32;

namespace RepackageMsix.Analysis
{
    public class ServiceDependency
    {
        public ServiceDependency() { }
    }
}
