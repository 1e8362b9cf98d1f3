/*
 * Models a desktop8 Logging element with three optional attributes (AutoBackup, Retention and
 * MaxSize), preserved XML comments and no child elements. Each attribute is stored as its original
 * string, but its setter accepts only text that passes a check: a Boolean conversion for
 * AutoBackup and Retention, and a UInt64 check for MaxSize. The reader assigns each attribute
 * through its setter and treats a mismatch between the stored and raw values as a refusal, setting
 * IsBadEntry and logging a BadValue event. CreateNode writes the accepted strings back unchanged
 * under the desktop8 namespace, and DeepClone copies the three values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class Logging
    {
        /// <summary>
        /// Becomes true on any unknown attribute, refused value or caught exception. Unknown child
        /// elements are only logged.
        /// </summary>
        public bool IsBadEntry;
        private string _AutoBackup;
        private string _Retention;
        private string _MaxSize;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Accepts null or any string for which Convert_To_Boolean yields a value. An exception
        /// from the conversion is swallowed and, like a failed conversion, leaves the previous
        /// value in place. The string itself is kept, so the written manifest repeats the input
        /// spelling instead of a normalized Boolean.
        /// </summary>
        public string AutoBackup
        {
            get { return _AutoBackup; }
            set
            {
                if (value == null)
                {
                    _AutoBackup = value; return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value).HasValue)
                    {
                        _AutoBackup = value;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Follows the same rule as AutoBackup: it accepts null or a string that Convert_To_Boolean
        /// reads. Anything else keeps the old value without an error.
        /// </summary>
        public string Retention
        {
            get { return _Retention; }
            set
            {
                if (value == null)
                {
                    _Retention = value; return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value).HasValue)
                    {
                        _Retention = value;
                    }
                }
                catch
                {
                }
            }
        }
        /// <summary>
        /// Accepts null or a string that Validate_UInt64_String approves. Unlike the Boolean
        /// setters it has no try block, so any exception from the check propagates to the caller,
        /// which in ReadInXmlNodeData is the per-attribute catch.
        /// </summary>
        public string MaxSize
        {
            get { return _MaxSize; }
            set
            {
                if (value == null || Statics.Validate_UInt64_String(value))
                {
                    _MaxSize = value;
                }
            }
        }

        public Logging(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Null passes every setter, so Clear always empties all three values.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            AutoBackup = null;
            Retention = null;
            MaxSize = null;
        }

        /// <summary>
        /// Values go back through the setters, which accept them again because they already passed
        /// once. Comments are not copied, and IsBadEntry starts false.
        /// </summary>
        public Logging DeepClone()
        {
            Logging returnValue = new Logging(null);
            if (_AutoBackup != null)
            {
                returnValue.AutoBackup = (String)_AutoBackup.Clone();
            }
            if (_Retention != null)
            {
                returnValue.Retention = (String)_Retention.Clone();
            }
            if (_MaxSize != null)
            {
                returnValue.MaxSize = (String)_MaxSize.Clone();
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
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, "Logging", item.Value);
            // Attributes are written in the fixed order AutoBackup, Retention, MaxSize, whatever
            // order the input used, and each only when set.
            if (_AutoBackup != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("AutoBackup");
                newAttributeNode.Value = AutoBackup;
                returnValue.Attributes.Append(newAttributeNode);
            }
            if (_Retention != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("Retention");
                newAttributeNode.Value = Retention;
                returnValue.Attributes.Append(newAttributeNode);
            }
            if (_MaxSize != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("MaxSize");
                newAttributeNode.Value = MaxSize;
                returnValue.Attributes.Append(newAttributeNode);
            }
            // The stored comments are the only children written, since Logging has no other
            // content.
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
                        case "AutoBackup":
                            {
                                // After Clear the field is null, so a refused value leaves
                                // AutoBackup null and the Equals check fails. For example, an
                                // AutoBackup value that Convert_To_Boolean cannot read is logged
                                // as a bad value and left out of the output.
                                AutoBackup = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(AutoBackup))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        case "Retention":
                            {
                                Retention = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(Retention))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        case "MaxSize":
                            {
                                MaxSize = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(MaxSize))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachAttribute.Name, eachAttribute.Value);
                                }
                                break;
                            }
                        // Only the three known attributes are allowed, so any other one marks the
                        // entry bad.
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
                        // Any child element is unexpected and is logged, but it does not set
                        // IsBadEntry.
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
        /// No attribute is required, so this always returns true and the Requirements branch in the
        /// reader is never taken.
        /// </summary>
        private Boolean VerifyRequirements()
        {

            return true;
        }

    }
}
