namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// One file type entry point found in the registry: a shell verb (shellEntryPoint) or a
    /// shell extension (shellExEntryPoint), with the icon and default flag of its file type.
    /// </summary>
    public class RegistryEntryPoint
    {
        public RegistryFTAShellEntryPoint shellEntryPoint { get; set; }
        public RegistryFTAShellExEntryPoint shellExEntryPoint { get; set; }
        public bool IsShellPresent => shellEntryPoint != null;
        public bool IsShellExPresent => shellExEntryPoint != null;
        public string DefaultIcon { get; set; }
        public bool? ThisAppIsDefaultForThisFileTypeInRegistry { get; set; }
        /// <summary>The verb key, for verbs read from a ProgID.</summary>
        public VRegKey RelevantShellKey { get; set; }
        public string GetSourceReference => shellEntryPoint?.GetSourceReference;

        public RegistryEntryPoint(RegistryFTAShellEntryPoint shellEntryPoint)
        {
            this.shellEntryPoint = shellEntryPoint;
        }
    }
}
