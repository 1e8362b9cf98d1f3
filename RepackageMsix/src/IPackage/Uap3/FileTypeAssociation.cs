/*
 * Holds a uap3 FileTypeAssociation as two uap3-only attributes, Parameters and MultiSelectModel,
 * layered over a Uap.FileTypeAssociation that handles the rest of the element. Reading takes the
 * two attributes from the node first and then passes the whole node to a new
 * Uap.FileTypeAssociation, whose IsBadEntry also flags this object. Writing asks that base object
 * to build the element with the uap3 namespace entry, then appends the two attributes and the
 * saved comments. CLSID queries and cloning are delegated to the base object as well.
 */
using RepackageMsix.IPackage.Uap;
using System;
using System.Xml;
using System.Windows.Controls;
using System.Linq;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap3
{
    public class FileTypeAssociation
    {
        /// <summary>
        /// Set by rejected attribute values, by exceptions while reading, or by errors the base
        /// object reports. Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// Inherited Uap elements
        /// </summary>
        public Uap.FileTypeAssociation BaseUAP_FileAssociation { get; set; } = new Uap.FileTypeAssociation(null);

        /// <summary>
        /// This is a #comment that was found in the xml. This will be written to a file
        /// </summary>
        public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();

        /// <summary>
        /// A Xml attribute and Values for the Parameters
        /// Some thing like this: "%1"
        /// </summary>
        private string _Parameters;
        public string Parameters
        {
            get
            {
                return _Parameters;
            }
            set
            {
                // Null is always stored. Other values are stored only when
                // Validate_NonEmpty_String accepts them; otherwise the old value stays.
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Parameters = value;
                }
            }
        }

        // uap3 only  list of modes
        private string _MultiSelectModel;
        public string MultiSelectModel {
            get
            {
                return _MultiSelectModel;
            }
            set
            {
                // Follows the same pattern as Parameters, validated with
                // Validate_MultiSelectModel_String.
                if (value == null || GeneralTypes.Statics.Validate_MultiSelectModel_String(value))
                {
                    _MultiSelectModel = value;
                }
            }
        }

        public FileTypeAssociation(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the flag, the comments and both uap3 attributes, but leaves
        /// BaseUAP_FileAssociation as it is. ReadInXmlNodeData replaces that object with a freshly
        /// read instance.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Parameters = null;
            MultiSelectModel = null;
        }

        /// <summary>
        /// Both attributes are copied through their validating setters, and the base object through
        /// its own DeepClone. Comments and IsBadEntry are not copied.
        /// </summary>
        public FileTypeAssociation DeepClone()
        {
            FileTypeAssociation c = new FileTypeAssociation(null);

            if(BaseUAP_FileAssociation != null)
            {
                c.BaseUAP_FileAssociation = BaseUAP_FileAssociation.DeepClone();
            }

            if(_Parameters != null)
            {
                c.Parameters = (string)_Parameters.Clone();
            }

            if(_MultiSelectModel != null)
            {
                c.MultiSelectModel = (string)_MultiSelectModel.Clone();
            }

            return c;
        }

        /// <summary>
        /// Only the base object is searched; Parameters and MultiSelectModel are not examined.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            if(BaseUAP_FileAssociation != null && BaseUAP_FileAssociation.HasClsidReference(clsid))
            {
                return true;
            }

            return false;
        }

        public bool HasClsidDefinition(string clsid)
        {
            if (BaseUAP_FileAssociation != null && BaseUAP_FileAssociation.HasClsidDefinition(clsid))
            {
                return true;
            }

            return false;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap3", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            // The uap3 namespace entry is handed to the base object's CreateNode, and the uap3
            // attributes and comments are then added to the node it returns.
            XmlNode xmlNode = BaseUAP_FileAssociation.CreateNode(WriteManifestDoc, NameSpaceDefinitions, ns);

            // Each attribute is written only when its value is non-null, so a value rejected on
            // read is simply omitted.
            if (Parameters != null)
            {
                XmlAttribute newXA = WriteManifestDoc.CreateAttribute("Parameters");
                newXA.Value = Parameters;
                xmlNode.Attributes.Append(newXA);
            }

            if (MultiSelectModel != null)
            {
                XmlAttribute newXA = WriteManifestDoc.CreateAttribute("MultiSelectModel");
                newXA.Value = MultiSelectModel;
                xmlNode.Attributes.Append(newXA);
            }

            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    var newXC = WriteManifestDoc.CreateComment(item);
                    xmlNode.AppendChild(newXC);
                }
            }

            return xmlNode;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    // Names are compared raw, without Trim_NS, and there is no default arm.
                    // Attributes other than these two are not flagged here and are left to the
                    // base object, which reads the same node afterwards.
                    switch (attribute.Name)
                    {
                        // "%0" "%1" Place the full path being passed to the application and may be be "%0" or "%1" wrapped with teh ''quotes.
                        case "Parameters":
                            // Store-then-compare detects a value the setter refused. The entry is
                            // flagged, but reading continues with the next attribute.
                            Parameters = attribute.Value;
                            if (attribute.Value.Equals(Parameters) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;

                        // MultiSelectModel set to "Player" to specify that the app can accept and operate on multiple input files. 
                        case "MultiSelectModel":
                            MultiSelectModel = attribute.Value;
                            if (attribute.Value.Equals(MultiSelectModel) == false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                    continue;
                }
            }


            // Replaces the instance created by the property initializer, so the base data always
            // comes from this node. Any errors in it are logged with a fixed message and flag this
            // object too.
            BaseUAP_FileAssociation = new Uap.FileTypeAssociation(node);
            if (BaseUAP_FileAssociation.IsBadEntry)
            {
                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, "Uap base had errors");
                IsBadEntry = true;
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Always true, so only the attribute checks above and the base object can flag this entry.
        /// </summary>
        private bool VerifyRequirements()
        {
            // Nothing is required at this level.

            return true;
        }
    }
}
