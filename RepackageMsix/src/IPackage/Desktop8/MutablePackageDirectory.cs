/*
 * Models a single desktop8 MutablePackageDirectory element with a required Target attribute, an
 * optional Shared attribute and preserved XML comments. Target must pass
 * Validate_FileNameSegment_String and Shared must convert with Convert_To_Boolean. Both setters
 * ignore values that fail, and the reader detects this by comparing the stored value with the raw
 * attribute. Attribute problems, caught exceptions and a missing Target are logged and set
 * IsBadEntry, which MutablePackageDirectories checks before keeping the object. CreateNode writes
 * the stored strings back under the desktop8 namespace, followed by the comments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class MutablePackageDirectory
    {
        public bool IsBadEntry;
        private string _Target;
        private string _Shared;

        /// <summary>
        /// A non-null value that fails Validate_FileNameSegment_String is ignored and the old value
        /// kept, with no exception.
        /// </summary>
        public string Target
        {
            get
            {
                return _Target;
            }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_FileNameSegment_String(value))
                {
                    _Target = value;
                }
            }
        }
        /// <summary>
        /// Null, or a string that Convert_To_Boolean accepts, is stored as given. A failed or
        /// throwing conversion keeps the previous value.
        /// </summary>
        public string Shared
        {
            get { return _Shared; }
            set
            {
                if (value == null)
                {
                    _Shared = value; return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value).HasValue)
                    {
                        _Shared = value;
                    }
                }
                catch
                {
                }
            }
        }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public MutablePackageDirectory(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Null passes both setters, so Clear always empties Target and Shared.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Target = null;
            Shared = null;
        }

        /// <summary>
        /// Values are reassigned through the setters, which accept them again. Comments are not
        /// copied, and IsBadEntry starts false.
        /// </summary>
        public MutablePackageDirectory DeepClone()
        {
            MutablePackageDirectory returnValue = new MutablePackageDirectory(null);
            if (_Target != null)
            {
                returnValue.Target = (String)_Target.Clone();
            }
            if (_Shared != null)
            {
                returnValue.Shared = (String)_Shared.Clone();
            }
            return returnValue;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (item == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, "MutablePackageDirectory", item.Value);
            // Target is written before Shared, each only when set, followed by the comments.
            if (_Target != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("Target");
                newAttributeNode.Value = Target;
                returnValue.Attributes.Append(newAttributeNode);
            }
            if (_Shared != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("Shared");
                newAttributeNode.Value = Shared;
                returnValue.Attributes.Append(newAttributeNode);
            }
            if (XmlCommentList != null)
            {
                foreach (String listItem in XmlCommentList)
                {
                    XmlComment newNode = WriteManifestDoc.CreateComment(listItem);
                    returnValue.AppendChild(newNode);
                }
            }
            return returnValue;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute eachAttribute in node.Attributes)
            {
                try
                {
                    String sName = GeneralTypes.Statics.Trim_NS(eachAttribute.Name);
                    switch (sName)
                    {
                        case "Target":
                            {
                                // A refused Target stays null after Clear, so Equals fails and a
                                // BadValue event is logged. VerifyRequirements then reports the
                                // missing Target too, giving two events for one bad attribute.
                                Target = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(Target))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        case "Shared":
                            {
                                // Shared is optional, so a refused value is logged here but not
                                // reported again by VerifyRequirements.
                                Shared = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(Shared))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        // Any attribute other than Target and Shared marks the entry bad.
                        default:
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(eachAttribute.Name, eachAttribute.Value, node.Name);
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode eachChild in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(eachChild.Name))
                    {
                        case "#comment":
                            {
                                XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(eachChild.InnerText));
                                break;
                            }
                        // Child elements are unexpected; they are logged but leave IsBadEntry
                        // unchanged.
                        default:
                            {
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, eachChild.Name);
                                break;
                            }

                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Target is the only required value.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (Target == null)
            {
                return false;
            }
            return true;
        }

    }
}
