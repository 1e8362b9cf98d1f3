/*
 * Three desktop6 manifest elements bound to their namespace through ManifestElement, each cloning
 * through CloneInto. Service exposes its Name, StartupType and Arguments attributes through Get
 * and Set; the other two only keep their node.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Desktop6
{
    /// <summary>The desktop6:TriggerCustom element, kept as read.</summary>
    public class TriggerCustom : ManifestElement
    {
        public TriggerCustom(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "TriggerCustom") { }
        public TriggerCustom DeepClone() => CloneInto(new TriggerCustom(null));
    }

    /// <summary>The desktop6:Service element, kept as read.</summary>
    public class Service : ManifestElement
    {
        public Service(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "Service") { }
        /// <summary>
        /// A non-null name is written only when GeneralTypes.Statics accepts it. An invalid name is
        /// dropped without error and the old value stays. Null goes to Set without the check.
        /// </summary>
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_ServiceName_String(value)) Set("Name", value); } }
        /// <summary>
        /// The text is stored unchecked; AnalyzedService.StartupTypeAsInt parses it and falls back
        /// to auto.
        /// </summary>
        public string StartupType { get => Get("StartupType"); set => Set("StartupType", value); }
        public string Arguments { get => Get("Arguments"); set => Set("Arguments", value); }

        public Service DeepClone() => CloneInto(new Service(null));
    }

    /// <summary>The desktop6:RepairActions element, kept as read.</summary>
    public class RepairActions : ManifestElement
    {
        public RepairActions(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "RepairActions") { }
        public RepairActions DeepClone() => CloneInto(new RepairActions(null));
    }
}
