/*
 * Models an in-process COM class entry in the manifest: a validated Id, DisplayName and
 * Virtualization, plus the comments found inside the element. Construction clears all state and,
 * when given a node, reads attributes, then child nodes, then checks that Id is present. Problems
 * set IsBadEntry and are logged instead of thrown. CreateNode writes the attributes and comments
 * under an element name chosen by the caller, in the com5 namespace, and registers that namespace
 * first if it is missing. HasClsidReference and HasClsidDefinition compare Id with a given CLSID,
 * ignoring case.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// An in-process COM server class declared in the package manifest.
    /// </summary>
    //http://schemas.microsoft.com/appx/manifest/com/windows10/5
    public class InProcessClass
    {
        // <InProcessClass>
        public bool IsBadEntry;

        /// <summary>
        /// Required. Specifies the identifier of the COM object as a GUID.
        /// </summary>
        private string _Id;
        public string Id
        {
            get => _Id;
            // A non-null value that fails the GUID check is ignored and the old value stays. The
            // reader detects this by comparing the stored value with the raw text afterward.
            set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)) { _Id = value; } }
        }
        /// <summary>
        /// Optional. Surrounding whitespace is trimmed and an empty value is treated as not set.
        /// </summary>
        private string _DisplayName;
        public string DisplayName
        {
            get => _DisplayName;
            // Trimming happens before validation. For example, "  My Server " is validated and
            // stored as "My Server", while "   " becomes null and clears the property.
            set
            {
                string Val = value;
                if (Val != null)
                {
                    Val = Val.Trim();
                    if (Val.Length == 0) Val = null;
                }
                if (Val == null || GeneralTypes.Statics.Validate_DisplayName_String(Val)) { _DisplayName = Val; }
            }
        }
        /// <summary>
        /// Optional. Specifies whether virtualization is supported.
        /// </summary>
        private string _Virtualization;
        public string Virtualization
        {
            get => _Virtualization;
            // Like the other setters, this one drops a rejected value silently, and null always
            // clears it.
            set { if (value == null || Statics.Validate_Virtualization_String(value)) { _Virtualization = value; } }
        }

        public List<string> XmlCommentList { get; set; } = new();

        public List<ImplementedCategories> ImplementedCategoriesList { get; set; } = new();

        public List<Conversion> ConversionList { get; set; } = new();

        public List<DataFormats> DataFormatsList { get; set; } = new();

        public List<MiscStatus> MiscStatusList { get; set; } = new();

        public List<Verbs> VerbsList { get; set; } = new();

        public List<DefaultIcon> DefaultIconList { get; set; } = new();

        public List<ToolboxBitmap32> ToolboxBitmap32List { get; set; } = new();

        public List<TypeLib> TypeLibList { get; set; } = new();

        /// <summary>
        /// Passing null gives an empty object with every attribute null, which DeepClone uses as
        /// its starting point.
        /// </summary>
        public InProcessClass(XmlNode node)
        {
            Clear();
            if (node is not null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Id = null;
            DisplayName = null;
            Virtualization = null;
            ConversionList.Clear();
            DataFormatsList.Clear();
            MiscStatusList.Clear();
            VerbsList.Clear();
            DefaultIconList.Clear();
            ToolboxBitmap32List.Clear();
            TypeLibList.Clear();
            // </InProcessClass>
        }



        /// <summary>
        /// Values are copied through the setters, so they are validated again. DisplayName is
        /// already trimmed, so it passes through unchanged. The clone's comment list is empty and
        /// its IsBadEntry is false.
        /// </summary>
        public InProcessClass DeepClone()
        {
            InProcessClass tmp = new InProcessClass(null);

            if (_Id != null) { tmp.Id = (string)_Id.Clone(); }
            if (_DisplayName != null) { tmp.DisplayName = (string)_DisplayName.Clone(); }
            if (_Virtualization != null) { tmp.Virtualization = (string)_Virtualization.Clone(); }

            foreach (Conversion tmpConversion in ConversionList)
                tmp.ConversionList.Add(tmpConversion.DeepClone());

            foreach (DataFormats tmpDataFormats in DataFormatsList)
                tmp.DataFormatsList.Add(tmpDataFormats.DeepClone());

            foreach (MiscStatus tmpMiscStatus in MiscStatusList)
                tmp.MiscStatusList.Add(tmpMiscStatus.DeepClone());

            foreach (Verbs tmpVerbs in VerbsList)
                tmp.VerbsList.Add(tmpVerbs.DeepClone());

            foreach (DefaultIcon tmpDefaultIcon in DefaultIconList)
                tmp.DefaultIconList.Add(tmpDefaultIcon.DeepClone());

            foreach (ToolboxBitmap32 tmpToolboxBitmap32 in ToolboxBitmap32List)
                tmp.ToolboxBitmap32List.Add(tmpToolboxBitmap32.DeepClone());

            foreach (TypeLib tmpTypeLib in TypeLibList)
                tmp.TypeLibList.Add(tmpTypeLib.DeepClone());

            return tmp;
        }



        /// <summary>
        /// Creates a node for this object's data in a XmlNode object using the passed XmlDocument object
        /// </summary>
        /// <param name="WriteManifestDoc">Manifest XmlDocument </param>
        /// <param name="NameSpaceDefinitions">NameSpaces that have been passed on the node</param>
        /// <param name="NodeName">The name of the node being generated</param>
        /// <returns></returns>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // The com5 prefix is added only when the caller's set has no entry for the URI. The
            // lookup is then repeated, so TmpNameSpace refers to the registered entry.
            if (TmpNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // Because the element name comes from the caller, the same data can be written under
            // whichever element name the surrounding manifest needs.
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, TmpNameSpace.Key, NodeName, TmpNameSpace.Value);

            // Only non-null attributes are written. An object built from a null node therefore
            // produces an element with no attributes.
            if (Id != null) { XmlAttribute atId = WriteManifestDoc.CreateAttribute("Id"); atId.Value = Id; node.Attributes.Append(atId); }
            if (DisplayName != null) { XmlAttribute atDisplayName = WriteManifestDoc.CreateAttribute("DisplayName"); atDisplayName.Value = DisplayName; node.Attributes.Append(atDisplayName); }
            if (Virtualization != null) { XmlAttribute atVirtualization = WriteManifestDoc.CreateAttribute("Virtualization"); atVirtualization.Value = Virtualization; node.Attributes.Append(atVirtualization); }


            if (XmlCommentList != null)
                foreach (string s in XmlCommentList)
                {
                    XmlComment mXmlComment = WriteManifestDoc.CreateComment(s);
                    node.AppendChild(mXmlComment);
                }
            return node;
        }


        public bool HasClsidReference(string clsid)
        {
            // Lower-casing both sides makes the match case-insensitive, so an upper-case GUID
            // matches its lower-case form. Any other difference, such as braces present on one
            // side only, still makes the match fail.
            if (Id.ToLower().Equals(clsid.ToLower())) return true;
            return false;
        }
        /// <summary>
        /// Uses the same case-insensitive comparison against Id as HasClsidReference.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            if (Id.ToLower().Equals(clsid.ToLower())) return true;
            return false;
        }




        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute xmln in node.Attributes)
            {
                try
                {
                    switch (xmln.Name.Trim_NS())
                    {
                        // A mismatch between the raw text and the stored property flags the entry.
                        // For DisplayName, trimming also makes them differ, so a padded value is
                        // stored trimmed and the entry is still flagged.
                        case "Id": Id = xmln.Value; if (!xmln.Value.Equals(Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "DisplayName": DisplayName = xmln.Value; if (!xmln.Value.Equals(DisplayName)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "Virtualization": Virtualization = xmln.Value; if (!xmln.Value.Equals(Virtualization)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;

                        // Any attribute other than Id, DisplayName and Virtualization marks the
                        // entry bad, and the remaining attributes are still read.
                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmln.Name, xmln.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode xmln in node.ChildNodes)
            {
                try
                {
                    // Only comments are kept. Every other child element is logged as unknown
                    // without setting IsBadEntry.
                    if (xmln.Name.Trim_NS() == "#comment") XmlCommentList.Add(xmln.InnerText.FormatComment());
                    else RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmln.Name);
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }


            // Requirements are checked after all attributes are read, so an Id that the setter
            // rejected also fails here.
            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        } // private void ReadInXmlNodeData(XmlNode node)



        private bool VerifyRequirements()
        {
            // Id is the only required value; DisplayName and Virtualization may stay null.
            if (Id == null) return false;
            return true;
        } // private bool VerifyRequirements()
    } // public class InProcessClass
}
