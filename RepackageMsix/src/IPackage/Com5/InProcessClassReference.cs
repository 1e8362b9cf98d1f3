using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Com5
{
    /// <summary>
    /// A reference to an in-proc COM server instantiated by the app, declared in the package manifest.
    /// </summary>
    /// <remarks>Required if specifying a COM class object for activations; otherwise optional.</remarks>
    public class InProcessClassReference
    {
        // <InProcessClassReference>
        public bool IsBadEntry;

        /// <summary>
        /// Required. An in-proc COM server instantiated by the app. Specifies the identifier of the COM object as a GUID.
        /// </summary>
        private string _Id;
        public string Id
        {
            get => _Id;
            // Only GUID text that passes validation is stored; anything else leaves the previous
            // Id unchanged.
            set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)) { _Id = value; } }
        }

        /// <summary>
        /// Optional. Specifies the manner in which the COM object handles threading and synchronization.
        /// </summary>
        private string _ThreadingModel;
        public string ThreadingModel
        {
            get => _ThreadingModel;
            set { if (value == null || GeneralTypes.Statics.Validate_ThreadingModelCom_String(value)) { _ThreadingModel = value; } }
        }
        /// <summary>
        /// Required. Specifies whether virtualization is supported.
        /// </summary>
        private string _Virtualization;
        public string Virtualization
        {
            get => _Virtualization;
            set { if (value == null || Statics.Validate_Virtualization_String(value)) { _Virtualization = value; } }
        }

        public List<string> XmlCommentList { get; set; } = new();

        public InProcessClassReference(XmlNode node)
        {
            Clear();
            if (node is not null) ReadInXmlNodeData(node);
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Id = null;
            ThreadingModel = null;
            Virtualization = null;
            // </InProcessClassReference>
        }



        public InProcessClassReference DeepClone()
        {
            InProcessClassReference tmp = new InProcessClassReference(null);

            if (_Id != null) { tmp.Id = (string)_Id.Clone(); }
            if (_ThreadingModel != null) { tmp.ThreadingModel = (string)_ThreadingModel.Clone(); }
            if (_Virtualization != null) { tmp.Virtualization = (string)_Virtualization.Clone(); }
            return tmp;
        }



        /// <summary>
        /// Creates a node for this object's data in a XmlNode object using the passed XmlDocument object
        /// </summary>
        /// <param name="WriteManifestDoc">Manifest XmlDocument </param>
        /// <param name="NameSpaceDefinitions">NameSpaces that have been passed on the node</param>
        /// <param name="NodeName">Name of node being created</param>
        /// <returns></returns>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            // The com5 namespace is added to the definitions on first use, so later lookups for
            // the same URI find it.
            NameSpace TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (TmpNameSpace == null)
            {
                NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri);
                TmpNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, TmpNameSpace.Key, NodeName, TmpNameSpace.Value);

            if (Id != null) { XmlAttribute atId = WriteManifestDoc.CreateAttribute("Id"); atId.Value = Id; node.Attributes.Append(atId); }
            // ThreadingModel is optional and is written only when set.
            if (ThreadingModel != null) { XmlAttribute atThreadingModel = WriteManifestDoc.CreateAttribute("ThreadingModel"); atThreadingModel.Value = ThreadingModel; node.Attributes.Append(atThreadingModel); }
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
            // The comparison ignores case. It throws if either Id or clsid is null, so this should
            // be called only on entries that passed VerifyRequirements.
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
                        case "Id": Id = xmln.Value; if (!xmln.Value.Equals(Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        // An invalid ThreadingModel flags the entry even though the attribute is
                        // optional, because the rejected value no longer matches the raw text.
                        case "ThreadingModel": ThreadingModel = xmln.Value; if (!xmln.Value.Equals(ThreadingModel)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;
                        case "Virtualization": Virtualization = xmln.Value; if (!xmln.Value.Equals(Virtualization)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmln.Name, xmln.Value); } break;

                        default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmln.Name, xmln.Value, node.Name); break;
                    }
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode xmln in node.ChildNodes)
            {
                try
                {
                    // Child elements are only logged and never flag the entry; only comments are
                    // kept.
                    if (xmln.Name.Trim_NS() == "#comment") XmlCommentList.Add(xmln.InnerText.FormatComment());
                    else RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmln.Name);
                }
                catch (Exception ex) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }


            if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
        } // private void ReadInXmlNodeData(XmlNode node)



        private bool VerifyRequirements()
        {
            // Id and Virtualization are both required, while ThreadingModel may be absent.
            if (Id == null || Virtualization == null) return false;
            return true;
        } // private bool VerifyRequirements()
    } // public class InProcessClassReference
}
