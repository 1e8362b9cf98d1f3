// Stands in for System.Diagnostics.Eventing.EventProvider and EventDescriptor (System.Core on
// Windows, ETW). Mono has no System.Diagnostics.Eventing, so the generated ZalsaTia_PROVIDER
// (RepackageMsix/src/ZalsaTia/EtwManifest_PROVIDER.cs) cannot load there. Compiled into
// RepackageMsix only on builds off Windows; the C# compiler then takes this source type over
// System.Core's (warning CS0436), so the Windows build keeps the real ETW provider. (A separate
// stand-in assembly would not do: the compiled type reference names System.Core.)
// No ETW session listens here: IsEnabled is false and nothing is written.
namespace System.Diagnostics.Eventing
{
    internal struct EventDescriptor
    {
        public EventDescriptor(int id, byte version, byte channel, byte level, byte opcode, int task, long keywords)
        {
            Level = level;
            Keywords = keywords;
        }

        public byte Level { get; }
        public long Keywords { get; }
    }

    internal class EventProvider
    {
        public EventProvider(Guid providerGuid) { }

        public bool IsEnabled() => false;

        public bool IsEnabled(byte level, long keywords) => false;

        public bool WriteEvent(ref EventDescriptor eventDescriptor, string data) => true;

        protected bool WriteEvent(ref EventDescriptor eventDescriptor, int dataCount, IntPtr data) => true;
    }
}
