/*
 * Holds one execution alias entry of a package manifest. It reads the Alias and AllowOverride
 * attributes and any comments from an XML node, logs each invalid, unknown or failing item and
 * flags it in IsBadEntry, and can write an equivalent element into a new manifest. The constructor
 * clears all state and then parses the node when one is given. DeepClone and CreateNode work only
 * from the parsed fields. CreateNode adds the uap5 and uap8 namespaces to the shared namespace
 * list when they are missing, so writing an entry can change that list.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap5
{
    /// <summary>
    /// Support for write support of an ExecutionAlias. 
    /// </summary>
    public class ExecutionAlias
    {
        /// <summary>
        /// Set to true by any parse problem and reset only by Clear.
        /// </summary>
        public bool IsBadEntry = false;

        private string _Alias;
        public string Alias
        {
            get { return _Alias; }
            // A non-null value that fails validation is dropped without notice and the previous
            // value stays, so callers compare afterwards to find out whether it was accepted.
            set
            {   /***********/
                /* Special */
                /***********/
                if (value == null || Statics.Validate_ExecutableNoPath_String(value)) {
                    _Alias = value;
                }
            }
        }

        /// <summary>
        /// Null means the attribute was absent, and CreateNode then writes no AllowOverride
        /// attribute.
        /// </summary>
        public bool? Uap8_AllowOverride { get; set; }

        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Passing null skips parsing and gives an empty entry, which is how DeepClone builds its
        /// copy.
        /// </summary>
        public ExecutionAlias(XmlNode node)
        {
            Clear();
            if (node != null) {
                ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();

            Alias = null;
            Uap8_AllowOverride = null;
        }

        public ExecutionAlias DeepClone()
        {
            // Only Alias and Uap8_AllowOverride are carried over, so the clone starts with
            // IsBadEntry false and an empty comment list.
            var clone = new ExecutionAlias(null);

            if (this._Alias != null) {
                // Assigning through the property runs validation again on the copied value.
                clone.Alias = (string)this._Alias.Clone();
            }
            clone.Uap8_AllowOverride = this.Uap8_AllowOverride;

            return clone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The entry found gives the prefix in Key and the namespace URI in Value, and both are
            // passed to CreateNode below.
            var ns0 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns0 == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                ns0 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newChildElement = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns0.Key, "ExecutionAlias", ns0.Value);

            if (Alias != null)
            {
                XmlAttribute attribute = WriteManifestDoc.CreateAttribute("Alias");
                attribute.Value = Alias;
                newChildElement.Attributes.Append(attribute);
            }

            if (Uap8_AllowOverride.HasValue)
            {
                var ns8 = NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri);
                if (ns8 == null)
                {
                    NameSpaceDefinitions.AddToList("uap8", Uap8.DeclareNameSpace.uri);
                    ns8 = NameSpaceDefinitions.FindByUrl(Uap8.DeclareNameSpace.uri);
                }

                XmlAttribute attribute = WriteManifestDoc.CreateAttribute(ns8.Key, "AllowOverride", ns8.Value);
                // bool.ToString gives "True" or "False", and lowering it gives the XML boolean
                // form "true" or "false".
                attribute.Value = Uap8_AllowOverride.ToString().ToLower();
                newChildElement.Attributes.Append(attribute);
            }

            if (XmlCommentList != null)
            {
                // Comments are appended as child nodes in the order they were read.
                foreach (var aComment in XmlCommentList)
                {
                    XmlComment cmt = WriteManifestDoc.CreateComment(aComment);
                    newChildElement.AppendChild(cmt);
                }
            }

            return newChildElement;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    switch (Statics.Trim_NS(attribute.Name))
                    {
                        case "Alias":
                            this.Alias = attribute.Value;
                            // The setter may reject the value, so a mismatch here shows it failed
                            // validation. For example, a rejected value leaves Alias null, and
                            // null does not equal the attribute text.
                            if (!attribute.Value.Equals(this.Alias))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                        case "AllowOverride":
                            this.Uap8_AllowOverride = Statics.Convert_To_Boolean(attribute.Value);
                            break;
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The catch sits inside the loop, so a failing attribute is logged and the
                    // remaining attributes are still read.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            /********* Process the Child Nodes **********/
            foreach (XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    var eleName = Statics.Trim_NS(childNode.Name);
                    // Only comments are kept. Other child elements are logged, but unlike unknown
                    // attributes they do not set IsBadEntry.
                    if (eleName == ("#comment"))
                    {
                        XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                        continue;
                    }
                    else
                    {   // unknown element
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // This check runs after all attributes are read, so an entry with no accepted Alias is
            // marked bad.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (this.Alias == null)
            {
                return false;
            }

            return true;
        }
    }
}
