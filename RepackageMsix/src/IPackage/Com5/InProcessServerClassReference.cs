/*
 * Holds a reference to an in-process COM server class, carrying just Id, Virtualization and
 * ThreadingModel, read from and written back to a com5 manifest element. The constructor clears
 * all fields and, when given a node, ReadInXmlNodeData applies each attribute through a validating
 * setter and flags the entry bad when the stored value differs from the raw text. Only comments
 * are kept from child nodes. ThreadingModel is the only required value, so a reference without an
 * Id is accepted.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com5
{
    public class InProcessServerClassReference
    {
        public bool IsBadEntry;

        private string? _Id;
        /// <summary>
        /// Uses the same GUID validation as InProcessServerClass.Id; a rejected value is dropped
        /// and the previous value is kept.
        /// </summary>
        public string? Id
        {
            get { return _Id; }
            set
            {
                if (value is null) { _Id = null; return; }
                if (GeneralTypes.Statics.Validate_GUID_String(value))
                    _Id = value;
            }
        }

        public List<string> XmlCommentList { get; set; } = [];
        private string? _Virtualization;
        public string? Virtualization
        {
            get { return _Virtualization; }
            set
            {
                if (value is null) { _Virtualization = null; return; }
                if (Statics.Validate_Virtualization_String(value))
                    _Virtualization = value;
            }
        }
        private string? _ThreadingModel;
        /// <summary>
        /// A rejected value whose ToUpper form is "APARTMENT" is stored as "STA"; during reading
        /// that still differs from the raw attribute, so the entry is marked bad while the value is
        /// kept.
        /// </summary>
        public string? ThreadingModel
        {
            get { return _ThreadingModel; }
            set
            {
                if (value is null) { _ThreadingModel = null; return; }
                if (GeneralTypes.Statics.Validate_ThreadingModelCom_String(value))
                    _ThreadingModel = value;
                else if (value.ToUpper().Equals("APARTMENT"))  //<< Kludge for XBox Com object
                    _ThreadingModel = "STA";
            }
        }

        public InProcessServerClassReference(System.Xml.XmlNode? node)
        {
            Clear();
            if (node is not null)
                ReadInXmlNodeData(node);
        }
        /// <summary>
        /// Every setter handles null before validating, so these assignments always clear the
        /// fields.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Id = null;
            Virtualization = null;
            ThreadingModel = null;
        }
        /// <summary>
        /// Copies only the three properties, through their setters, onto an empty instance, so
        /// XmlCommentList and IsBadEntry keep their cleared values in the copy.
        /// </summary>
        public InProcessServerClassReference DeepClone()
        {
            InProcessServerClassReference rObject = new(null);
            if (_Id is not null) rObject.Id = (string)_Id.Clone();
            if (_Virtualization is not null) rObject.Virtualization = (string)_Virtualization.Clone();
            if (_ThreadingModel is not null) rObject.ThreadingModel = (string)_ThreadingModel.Clone();
            return rObject;
        }
        /// <summary>
        /// Writes an unattached element named NodeName in the com5 namespace, registering that
        /// namespace under the prefix "com5" if it is absent. Attributes appear only for non-null
        /// properties, followed by the saved comments.
        /// </summary>
        public System.Xml.XmlNode? CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
        {
            NameSpace? xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (xnsN is null) { NameSpaceDefinitions.AddToList("com5", DeclareNameSpace.uri); xnsN = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }
            System.Xml.XmlNode xNodeN = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, xnsN!.Key, NodeName, xnsN.Value);
            if (Id is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("Id");
                xxA.Value = Id; xNodeN.Attributes.Append(xxA);
            }
            if (Virtualization is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("Virtualization");
                xxA.Value = Virtualization; xNodeN.Attributes.Append(xxA);
            }
            if (ThreadingModel is not null)
            {
                System.Xml.XmlAttribute xxA = WriteManifestDoc.CreateAttribute("ThreadingModel");
                xxA.Value = ThreadingModel; xNodeN.Attributes.Append(xxA);
            }

            if (XmlCommentList is not null)
                foreach (string c in XmlCommentList)
                {
                    System.Xml.XmlComment xc = WriteManifestDoc.CreateComment(c);
                    xNodeN.AppendChild(xc);
                }
            return xNodeN;
        }
        /// <summary>
        /// Returns false when no Id is set, which can happen here because Id is optional; otherwise
        /// compares the two strings after lowercasing both.
        /// </summary>
        public bool HasClsidReference(string clsid)    // Caller name may be in references 
        {
            if (Id is null) return false;
            if (Id.ToLower().Equals(clsid.ToLower())) return true;
            return false;
        }
        /// <summary>
        /// Attributes are handled with the same set-then-compare check as in InProcessServerClass,
        /// each in its own try so that one failure does not stop the rest.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            foreach (System.Xml.XmlAttribute r in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(r.Name))
                    {
                        case "Id":
                            Id = r.Value;
                            if (r.Value.Equals(Id) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "Virtualization":
                            Virtualization = r.Value;
                            if (r.Value.Equals(Virtualization) is false)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, r.Name, r.Value);
                            }
                            break;
                        case "ThreadingModel":
                            ThreadingModel = r.Value;
                            if (r.Value.Equals(ThreadingModel) is false)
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
                    // Anything other than a comment is logged as an unknown element but does not
                    // make the entry bad, and it is not kept for writing.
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
            // Only ThreadingModel must end up set; a ThreadingModel rejected by its setter counts
            // as missing and is reported both as a bad value and here.
            if (VerifyRequirements() is false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }

            bool VerifyRequirements()
            {
                if (ThreadingModel is null) return false;
                return true;
            }
        }
    }
}
