/*
 * Declares an analysis class with no state and no behaviour beyond a parameterless constructor.
 */
using System.Diagnostics.Eventing.Reader;

namespace RepackageMsix.Analysis
{
    public class ServiceTriggerEvent
    {
        public ServiceTriggerEvent() { }
    }
}
