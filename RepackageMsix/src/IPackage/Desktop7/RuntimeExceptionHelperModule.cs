/*
 * Models a RuntimeExceptionHelperModule manifest element with a single optional Path attribute,
 * validated as a file name. Reading stores the attribute through the validating setter and flags
 * the entry when the stored value differs from the raw one. It also flags any other attribute, and
 * it keeps comment children. ErrorReporting builds one instance per child node and keeps only
 * those left unflagged. CreateNode writes Path and the comments under the desktop7 namespace.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using static RepackageMsix.RepackageMsix;

namespace RepackageMsix.IPackage.Desktop7
{
    public class RuntimeExceptionHelperModule 
    {
        public bool IsBadEntry = false;

        private string _Path;
        /// <summary>
        /// Checked with Validate_FileName_String. Rejected non-null input is dropped and the old
        /// value is kept.
        /// </summary>
        public string Path
        {
            get { return _Path; }
            set
            {
                if (value == null)
                {
                    _Path = value;
                    return;
                }
                if (value.Validate_FileName_String())
                {
                    _Path = value;
                    return;
                }
            }
        }


        public List<string> XmlCommentList { get; set; } = new List<string>() ;
     
        public RuntimeExceptionHelperModule(XmlNode node)
        {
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
            Path = null;
        }

        public RuntimeExceptionHelperModule DeepClone()
        {
            // Only Path is copied; comments and IsBadEntry are not.
            RuntimeExceptionHelperModule var = new RuntimeExceptionHelperModule(null);

            if (_Path != null)
            {
                var.Path = (string)_Path.Clone();
            }

            return var;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the desktop7 prefix, or registers it if it is not yet known, before creating
            // the element.
            NameSpace NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (NS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                NS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode elem = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS.Key, "RuntimeExceptionHelperModule", NS.Value);

            //Add Attributes to Node

            if (Path != null)
            {
                XmlAttribute a = WriteManifestDoc.CreateAttribute("Path");
                a.Value = Path;
                elem.Attributes.Append(a);
            }

            //Add Comments to Node
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment c = WriteManifestDoc.CreateComment(item);
                    elem.AppendChild(c);
                }
            }


            return elem;
        }

      
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    string attr = attribute.Name.Trim_NS();
                    switch (attr)
                    {
                        case "Path":
                            Path = attribute.Value;
                            // Flags a rejected Path. Path is null after Clear, so an invalid value
                            // leaves it null, and Equals(null) is false.
                            if (!attribute.Value.Equals(Path))
                            {
                                IsBadEntry = true;
                                DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);

                            }
                            break;
                        // Any attribute other than Path flags the entry.
                        default:
                            IsBadEntry = true;
                            DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }


            foreach (XmlNode childnode in node.ChildNodes)
            {
                try
                {
                    switch (childnode.Name.Trim_NS())
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
                            break;
                        // Non-comment children are reported but do not flag the entry.
                        default:
                            DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name);
                            break;
                    }

                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// Returns true unconditionally, so Path is optional and the Missing Requirements branch in
        /// ReadInXmlNodeData is never taken.
        /// </summary>
        private bool VerifyRequirements()
        {
           
            return true;

        }
    }
}
