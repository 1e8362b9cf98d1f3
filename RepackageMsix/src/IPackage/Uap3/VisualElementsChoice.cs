/*
 * Reads and writes a uap3 visual-elements choice from a package manifest. The class keeps only an
 * optional VisualGroup attribute and its XML comments, and hands the rest of the same node to a
 * nested Uap.VisualElementsChoice. Reading runs through the constructor: Clear resets state, then
 * ReadInXmlNodeData parses the attributes and builds the nested object, setting IsBadEntry and
 * logging when anything is rejected. CreateNode writes the data back. It asks the nested object
 * for the element, then adds VisualGroup and the stored comments to it.
 */
using RepackageMsix.IPackage.GeneralTypes;

using System;
using System.Collections.Generic;
using System.Xml;
namespace RepackageMsix.IPackage.Uap3
{
    public class VisualElementsChoice
    {
        /// <summary>
        /// Once set to true, it stays true until Clear. It is set by a rejected VisualGroup value,
        /// an exception while reading an attribute, or a bad nested entry.
        /// </summary>
        public bool IsBadEntry = false;

        //----------------------------------------
        // Members.
        //----------------------------------------

        public List<string> XmlCommentList { get;set;} = new List<string>();

        private string _VisualGroup = null;
        public string VisualGroup
        {
            get => _VisualGroup;
            set
            {
                // Values that fail validation are dropped without notice, so the previous value
                // stays. ReadInXmlNodeData relies on this to detect bad input.
                if (value == null || GeneralTypes.Statics.Validate_NonPathDisplayName_String(value) == true) _VisualGroup = value;
            }
        }

        public Uap.VisualElementsChoice Uap_VisualElementsChoice { get; set; } = null;

        //----------------------------------------
        // Methods.
        //----------------------------------------
        public VisualElementsChoice(XmlNode node)
        {
            // Passing a null node gives an empty instance, which DeepClone uses.
            Clear();

            if (node != null)
                ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;

            XmlCommentList.Clear();
            VisualGroup = null;
            Uap_VisualElementsChoice = null;
        }

        public VisualElementsChoice DeepClone()
        {
            // The clone gets an empty comment list and IsBadEntry false.
            var ret = new VisualElementsChoice(null);
            if (Uap_VisualElementsChoice != null) ret.Uap_VisualElementsChoice = Uap_VisualElementsChoice.DeepClone();
            if (VisualGroup != null) ret.VisualGroup = (string)VisualGroup.Clone();
            return ret;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions )
        {
            // If the uap3 URI is not registered yet, it is added under the prefix "uap3" and
            // looked up again, so SharedNS is non-null for the nested call.
            var SharedNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (SharedNS == null) {
                NameSpaceDefinitions.AddToList("uap3",DeclareNameSpace.uri);
                SharedNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The nested object creates the element, so Uap_VisualElementsChoice must be non-null
            // here.
            XmlNode ret_node = Uap_VisualElementsChoice.CreateNode(WriteManifestDoc, NameSpaceDefinitions, SharedNS);

            if (VisualGroup != null)
            {
                XmlAttribute attr = WriteManifestDoc.CreateAttribute("VisualGroup");
                attr.Value = VisualGroup;
                ret_node.Attributes.Append(attr);
            }

            if (XmlCommentList != null)
            {
                // The comments are appended as the element's last children.
                foreach (string Comment in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(Comment);
                    ret_node.AppendChild(comment);
                }
            }

            return ret_node;


        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            //----------------------------------------
            // Attributes
            //----------------------------------------

            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    string sName = GeneralTypes.Statics.Trim_NS(attr.Name);
                    if (sName == "VisualGroup")
                    {
                        VisualGroup =  attr.Value;

                        // If the setter rejected the value, VisualGroup is still null after Clear.
                        // For example, an invalid "x" leaves null, Equals fails, and the entry is
                        // flagged.
                        if (!attr.Value.Equals(VisualGroup))
                        {
                            //Bad entry
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
                        }
                    }

                }
                catch (Exception ex)
                {
                    //Bad entry
                    IsBadEntry = true;
                    // The exception is caught for each attribute, so the remaining attributes are
                    // still read.
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //----------------------------------------
            // Sub nodes
            //----------------------------------------
            Uap_VisualElementsChoice = new Uap.VisualElementsChoice(node);
            // The nested object parses this same node, and its bad state is copied to this one.
            if (Uap_VisualElementsChoice.IsBadEntry == true)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, "VisualElements for Uap", node.InnerText);
            }

            if (VerifyRequirements() != true)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            return (true);
        }
    }

}
