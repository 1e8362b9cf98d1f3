/*
 * Wraps win32dependencies:ExternalDependency, exposing Name, Publisher, MinVersion and Optional as
 * typed accessors over ManifestElement attributes; the three string setters drop values that fail
 * their validators, and null goes straight to Set.
 */
using System.Xml;

namespace RepackageMsix.IPackage.Win32Dependencies
{
    /// <summary>The win32dependencies:ExternalDependency element, kept as read.</summary>
    public class ExternalDependency : ManifestElement
    {
        public ExternalDependency(XmlNode node) : base(node, DeclareNameSpace.prefix, DeclareNameSpace.uri, "ExternalDependency") { }
        public string Name { get => Get("Name"); set { if (value == null || GeneralTypes.Statics.Validate_PackageName_String(value)) Set("Name", value); } }
        public string Publisher { get => Get("Publisher"); set { if (value == null || GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value)) Set("Publisher", value); } }
        public string MinVersion { get => Get("MinVersion"); set { if (value == null || GeneralTypes.Statics.Validate_VersionQuad_String(value)) Set("MinVersion", value); } }
        /// <summary>
        /// bool.ToString gives "True" or "False", lowered to the "true"/"false" form of XML
        /// booleans; null passes null to Set.
        /// </summary>
        public bool? Optional { get => GeneralTypes.Statics.Convert_To_Boolean(Get("Optional")); set => Set("Optional", value?.ToString().ToLower()); }

        public ExternalDependency DeepClone() => CloneInto(new ExternalDependency(null));
    }
}
