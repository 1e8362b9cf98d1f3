/*
 * Represents the DLL entry of an in-process COM server: a Path and a non-neutral
 * ProcessorArchitecture, both validated by their setters, read from a com5 manifest element and
 * written back by CreateNode. ReadInXmlNodeData flags the entry bad and logs when an attribute is
 * unknown or rejected, a step throws, or either value is missing at the end. Child elements other
 * than comments are only logged.
 */
using System;
using System.Collections.Generic;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com5
{
    public class InProcessServerDll
    {
        public bool IsBadEntry;

        private string? _Path;
        /// <summary>
        /// Accepted only when Validate_FileName_String passes; the text is stored exactly as given,
        /// without trimming.
        /// </summary>
        public string? Path
        {
            get { return _Path; }
            set
            {
                if (value is null) { _Path = null; return; }
                if (GeneralTypes.Statics.Validate_FileName_String(value))
                    _Path = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = [];
        private string? _ProcessorArchitecture;
        /// <summary>
        /// Validated with Validate_ArchitectureNonNeutral_String; a rejected value leaves the
        /// property unchanged, and the read check then reports it.
        /// </summary>
        public string? ProcessorArchitecture
        {
            get { return _ProcessorArchitecture; }
            set
            {
                if (value is null) { _ProcessorArchitecture = null; return; }
                if (GeneralTypes.Statics.Validate_ArchitectureNonNeutral_String(value))
                    _ProcessorArchitecture = value;
            }
        }

        public InProcessServerDll(System.Xml.XmlNode? node)
        {
            Clear();
            if (node is not null)
                ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Path = null;
            ProcessorArchitecture = null;
        }
        /// <summary>
        /// Copies only Path and ProcessorArchitecture, which the setters validate again; comments
        /// and IsBadEntry keep their cleared values.
        /// </summary>
        public InProcessServerDll DeepClone()
        {
            InProcessServerDll rObject = new(null);
            if (_Path is not null) rObject.Path = (string)_Path.Clone();
            if (_ProcessorArchitecture is not null) rObject.ProcessorArchitecture = (string)_ProcessorArchitecture.Clone();
            return rObject;
        }
        /// <summary>
        /// Registers the com5 namespace under the prefix "com5" if it is missing, then writes Path
        /// and ProcessorArchitecture attributes when set, followed by the saved comments.
        /// </summary>
        public System.Xml.XmlNode? CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace? xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (xnsN is null) { NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri); xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }
            System.Xml.XmlNode xNodeN = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, xnsN!.Key, NodeName, xnsN.Value);
            if (Path is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("Path");
                xxA.Value = Path; xNodeN.Attributes.Append(xxA);
            }
            if (ProcessorArchitecture is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("ProcessorArchitecture");
                xxA.Value = ProcessorArchitecture; xNodeN.Attributes.Append(xxA);
            }

            if (XmlCommentList is not null)
                foreach (string c in XmlCommentList)
                {
                    System.Xml.XmlComment xc = WriteManifestDoc.CreateComment(c);
                    xNodeN.AppendChild(xc);
                }
            return xNodeN;
        }
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute r in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(r.Name))
                    {
                        case "Path":
                            // A rejected path leaves Path null, so the comparison with the raw
                            // text fails and the attribute is logged as a bad value.
                            Path = r.Value;
                            if (r.Value.Equals(Path) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "ProcessorArchitecture":
                            ProcessorArchitecture = r.Value;
                            if (r.Value.Equals(ProcessorArchitecture) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(r.Name, r.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (System.Xml.XmlNode n in node.ChildNodes)
            {
                try
                {
                    // Non-comment children are logged but are neither kept nor counted as errors.
                    if (GeneralTypes.Statics.Trim_NS(n.Name) == "#comment")
                        XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
                    else
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Both Path and ProcessorArchitecture must end up set. A value rejected by its
            // validator counts as missing, so a bad Path is reported twice: once as a bad value
            // and once here.
            if (VerifyRequirements() is false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            bool VerifyRequirements()
            {
                if (Path is null || ProcessorArchitecture is null) return false;
                return true;
            }
        }
    }
}
