/*
 * Maps a desktop8 Publishing manifest element, which carries only attributes, to an object and
 * back. The constructor clears every field and, given a node, reads each known attribute through a
 * setter that validates it with the Desktop8 Statics checks. Numeric attributes must therefore be
 * 0x-prefixed hex strings, and ClockType and SidType must be one of a fixed set of words. Rejected
 * or unknown attributes and exceptions set IsBadEntry and go to the event log, while comment
 * children are kept and written back by CreateNode. No attribute is required, so
 * VerifyRequirements always succeeds.
 */
namespace RepackageMsix.IPackage.Desktop8
{
    using IPackage = global::RepackageMsix.IPackage;
    using System;
    using System.Collections.Generic;
    using System.Xml;

    // 0        0x0 - 0xff    
    // 0        0x0 - 0xffff   
    // 0        0x0 - 0xffffffff    
    // 00000    0x0 - 0xffffffffffffffff

    public class Publishing
    {
        /// <summary>
        /// Set while parsing for any rejected, unknown or failing attribute; only Clear resets it.
        /// </summary>
        public bool IsBadEntry;


        private string _Level;
        public string Level
        {
            get { return _Level; }
            // Level is validated by Validate_UInt8_String, which requires 0x followed by hex
            // digits. For example, "0x4" is stored, while "4" is dropped and _Level keeps its old
            // value. Null bypasses validation so that Clear can reset the field.
            set
            {
                if ((value == null) || Statics.Validate_UInt8_String(value))
                {
                    _Level = value;
                }
            }
        }


        private string _Keywords;
        public string Keywords
        {
            get { return _Keywords; }
            // Keywords accepts up to sixteen hex digits after 0x, for example
            // "0x8000000000000000"; other text is ignored.
            set
            {
                if ((value == null) || Statics.Validate_UInt64_String(value))
                {
                    _Keywords = value;
                }
            }
        }

        private string _ControlGuid;
        public string ControlGuid
        {
            get { return _ControlGuid; }
            // ControlGuid must pass the shared GUID check; a failing value is ignored like the
            // others.
            set
            {
                if ((value == null) || IPackage.GeneralTypes.Statics.Validate_GUID_String(value))
                {
                    _ControlGuid = value;
                }
            }
        }

        private string _BufferSize;
        public string BufferSize
        {
            get { return _BufferSize; }
            // BufferSize, FileMax, MinBuffers, MaxBuffers and Latency all use the 32-bit rule of
            // 0x plus hex digits, for example "0x40"; a rejected value leaves the field unchanged.
            set
            {
                if ((value == null) || Statics.Validate_UInt32_String(value))
                {
                    _BufferSize = value;
                }
            }
        }

        private string _FileMax;
        public string FileMax
        {
            get { return _FileMax; }
            set
            {
                if ((value == null) || Statics.Validate_UInt32_String(value))
                {
                    _FileMax = value;
                }
            }
        }

        private string _MinBuffers;
        public string MinBuffers
        {
            get { return _MinBuffers; }
            set
            {
                if ((value == null) || Statics.Validate_UInt32_String(value))
                {
                    _MinBuffers = value;
                }
            }
        }

        private string _MaxBuffers;
        public string MaxBuffers
        {
            get { return _MaxBuffers; }
            set
            {
                if ((value == null) || Statics.Validate_UInt32_String(value))
                {
                    _MaxBuffers = value;
                }
            }
        }

        private string _Latency;
        public string Latency
        {
            get { return _Latency; }
            set
            {
                if ((value == null) || Statics.Validate_UInt32_String(value))
                {
                    _Latency = value;
                }
            }
        }

        private string _ClockType;
        public string ClockType
        {
            get { return _ClockType; }
            // Only the exact, case-sensitive words systemTime and queryPerformanceCounter are
            // kept.
            set
            {
                if ((value == null) || Statics.Validate_ClockType_String(value))
                {
                    _ClockType = value;
                }
            }
        }

        private string _SidType;
        public string SidType
        {
            get { return _SidType; }
            // Only none or publishing is kept; any other text is dropped and the field keeps its
            // previous value.
            set
            {
                if ((value == null) || Statics.Validate_SidType_String(value))
                {
                    _SidType = value;
                }
            }
        }

        /// <summary>
        /// Holds comment texts from comment children, after FormatComment; CreateNode replays them
        /// as XML comments.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        // Constructor
        public Publishing(XmlNode node)
        {
            // Clearing first gives a null node an empty instance with IsBadEntry false, which
            // DeepClone builds on.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }


        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            // Null always passes every setter, so each field is reset whatever it held.
            Level = null;
            Keywords = null;
            ControlGuid = null;
            BufferSize = null;
            FileMax = null;
            MinBuffers = null;
            MaxBuffers = null;
            Latency = null;
            ClockType = null;
            SidType = null;
        }


        public Publishing DeepClone()
        {
            // The copy starts from an empty instance, and each non-null field is copied through
            // its setter, which validates it again against the same rule it passed before.
            Publishing item = new Publishing(null);

            if (_Level != null)
            {
                item.Level = (string)_Level.Clone();
            }

            if (_Keywords != null)
            {
                item.Keywords = (string)_Keywords.Clone();
            }

            if (_BufferSize != null)
            {
                item.BufferSize = (string)_BufferSize.Clone();
            }

            if (_ControlGuid != null)
            {
                item.ControlGuid = (string)_ControlGuid.Clone();
            }

            if (_FileMax != null)
            {
                item.FileMax = (string)_FileMax.Clone();
            }

            if (_MinBuffers != null)
            {
                item.MinBuffers = (string)_MinBuffers.Clone();
            }

            if (_MaxBuffers != null)
            {
                item.MaxBuffers = (string)_MaxBuffers.Clone();
            }

            if (_Latency != null)
            {
                item.Latency = (string)_Latency.Clone();
            }

            if (_ClockType != null)
            {
                item.ClockType = (string)_ClockType.Clone();
            }

            if (_SidType != null)
            {
                item.SidType = (string)_SidType.Clone();
            }

            return item;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up desktop8 by URI in the shared list and registers it under the desktop8
            // prefix on first use, so every element from this namespace shares one prefix.
            NameSpace nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (nameSpace == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                nameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }


            // The element takes its prefix from nameSpace.Key and its namespace URI from
            // nameSpace.Value.
            XmlNode item2 = WriteManifestDoc.CreateNode(XmlNodeType.Element, nameSpace.Key, "Publishing", nameSpace.Value);


            // Each attribute is written without a namespace and only when its property is
            // non-null. For example, an element read without Level is written without it.
            if (Level != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Level");
                typeAtt.Value = Level;
                item2.Attributes.Append(typeAtt);
            }

            if (Keywords != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Keywords");
                typeAtt.Value = Keywords;
                item2.Attributes.Append(typeAtt);
            }

            if (BufferSize != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("BufferSize");
                typeAtt.Value = BufferSize;
                item2.Attributes.Append(typeAtt);
            }

            if (ControlGuid != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("ControlGuid");
                typeAtt.Value = ControlGuid;
                item2.Attributes.Append(typeAtt);
            }

            if (FileMax != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("FileMax");
                typeAtt.Value = FileMax;
                item2.Attributes.Append(typeAtt);
            }

            if (MinBuffers != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("MinBuffers");
                typeAtt.Value = MinBuffers;
                item2.Attributes.Append(typeAtt);
            }

            if (MaxBuffers != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("MaxBuffers");
                typeAtt.Value = MaxBuffers;
                item2.Attributes.Append(typeAtt);
            }

            if (Latency != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("Latency");
                typeAtt.Value = Latency;
                item2.Attributes.Append(typeAtt);
            }

            if (ClockType != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("ClockType");
                typeAtt.Value = ClockType;
                item2.Attributes.Append(typeAtt);
            }

            if (SidType != null)
            {
                XmlAttribute typeAtt = WriteManifestDoc.CreateAttribute("SidType");
                typeAtt.Value = SidType;
                item2.Attributes.Append(typeAtt);
            }


            // Comments are appended after the attributes as child comment nodes, in the order they
            // were read.
            if (XmlCommentList != null)
            {
                foreach (string item4 in XmlCommentList)
                {
                    XmlComment comOverride = WriteManifestDoc.CreateComment(item4);
                    item2.AppendChild(comOverride);
                }
            }

            return item2;
        }


        // This method will accept one node, and read in all of its attributes and children
        //          Attributes will be read here
        //          XmlNodes will be defferred to subclasses     
        private void ReadInXmlNodeData(XmlNode node)
        {
            // read in the XmlAttributes of the passed in node
            foreach (XmlAttribute attr in node.Attributes)
            {
                // The try wraps each attribute separately, so one failing attribute is logged and
                // the loop continues with the next.
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(attr.Name);
                    switch (name)
                    {
                        case "Level":
                            // The setter may silently drop the value, and comparing attr.Value
                            // with the stored property detects that. Example: Level="255" lacks
                            // the 0x prefix, so Level stays null, Equals fails and the attribute
                            // is logged as a bad value.
                            Level = attr.Value;
                            if (attr.Value.Equals(Level) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "Keywords":
                            Keywords = attr.Value;
                            if (attr.Value.Equals(Keywords) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "BufferSize":
                            BufferSize = attr.Value;
                            if (attr.Value.Equals(BufferSize) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "ControlGuid":
                            ControlGuid = attr.Value;
                            if (attr.Value.Equals(ControlGuid) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "FileMax":
                            FileMax = attr.Value;
                            if (attr.Value.Equals(FileMax) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "MinBuffers":
                            MinBuffers = attr.Value;
                            if (attr.Value.Equals(MinBuffers) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "MaxBuffers":
                            MaxBuffers = attr.Value;
                            if (attr.Value.Equals(MaxBuffers) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "Latency":
                            Latency = attr.Value;
                            if (attr.Value.Equals(Latency) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                            }
                            break;

                        case "ClockType":
                            // ClockType and SidType are checked against word lists rather than hex
                            // patterns, but the drop-and-compare detection works the same way.
                            ClockType = attr.Value;
                            if (attr.Value.Equals(ClockType) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                break;
                            }
                            break;

                        case "SidType":
                            SidType = attr.Value;
                            if (attr.Value.Equals(SidType) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                                break;
                            }
                            break;


                        // Any attribute outside the ten known names marks the entry bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(AttName: attr.Name, AttValue: attr.Value, Parent: node.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // read in the XmlNodes of the passed in node
            foreach (XmlNode childItem in node.ChildNodes)
            {
                try
                {
                    string name = IPackage.GeneralTypes.Statics.Trim_NS(childItem.Name);
                    switch (name)
                    {
                        // Comment nodes report the name "#comment" and are stored; Publishing
                        // accepts no child elements.
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childItem.InnerText));
                            break;

                        // Any other child, including text, is logged as unknown without setting
                        // IsBadEntry.
                        default:
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childItem.Name);
                            break;
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            // This runs after all reading is done; because no attribute is required, it never adds
            // a failure here.
            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }


        // Validate the required filesList are present
        //          Foreach attribute needed, check has value
        //          Foreach ChildNode needed,  check count > 0
        private bool VerifyRequirements()
        {
            // Every Publishing attribute is optional, so an element with none of them is still
            // accepted.
            return true;
        }
    }
}
