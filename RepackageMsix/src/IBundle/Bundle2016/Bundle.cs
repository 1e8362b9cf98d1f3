/*
 * Holds a bundle's Identity and Packages children, at most one of each, and converts between them
 * and XML. The constructor parses an XmlNode: each child parses itself in its own constructor, and
 * its IsBadEntry is copied upward. Unknown, duplicate, failing or missing items set IsBadEntry and
 * are logged through the RepackageMsix.DumpManifestEventToEventLog_* calls rather than stopping
 * the parse. CreateNode builds the element back inside a caller-supplied XmlDocument.
 * DeclareNameSpace pairs this schema's namespace URI with the prefix b3.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.IO.Packaging;
using System.Xml;
using System.Xml.Linq;


namespace RepackageMsix.IBundle.Bundle2016
{
    //  https://learn.microsoft.com/en-us/uwp/schemas/bundlemanifestschema/element-bundle

    public class Bundle
    {
        /// <summary>
        /// Error flag set by any rejected attribute, unknown or duplicate child, child reporting
        /// its own IsBadEntry, caught exception or missing requirement, and reset by Clear. Parsed
        /// data is kept even when the flag is set.
        /// </summary>
        public bool IsBadEntry;

        /// <summary>
        /// Filled only while reading, one entry per comment child, each passed through
        /// StaticClass.FormatComment. CreateNode does not write these back.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Identity? Identity {  get; set; } = null;    //max 1
        public Packages? Packages { get; set; } = null;  //max 1

        /// <summary>
        /// A null node leaves an empty object, which DeepClone uses as the blank target for its
        /// copy.
        /// </summary>
        public Bundle(XmlNode? node)
        {
            Clear();

            if (node != null) ReadInXmlNodeData(node);
        }
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();

            Identity = null;
            Packages = null;
        }

        /// <summary>
        /// Copies only Identity and Packages, each through its own DeepClone. The copy starts with
        /// IsBadEntry false and no comments.
        /// </summary>
        public Bundle DeepClone()
        {
            Bundle rv = new Bundle(null);

            if(Identity != null) rv.Identity = Identity.DeepClone();
            if (Packages != null) rv.Packages = Packages.DeepClone();
            return rv;
        }

        /// <summary>
        /// Node_Ns.Key becomes the prefix and Node_Ns.Value the namespace URI. Identity is appended
        /// before Packages, both with the same namespace. An absent child is simply left out, so a
        /// model that failed VerifyRequirements still yields an element.
        /// </summary>
        public XmlNode? CreateNode
            (
            XmlDocument WriteManifestDoc,
            NameSpaces NameSpaceDefinitions,
            string Node_Name,
            NameSpace Node_Ns
            )
        {
            XmlNode? rv;

            rv = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);

            //
            //  Add the Identity and Packages data to the Node
            //
            if (this.Identity != null)
            {
                XmlNode? SubNode = this.Identity.CreateNode
                    (
                    WriteManifestDoc,
                    NameSpaceDefinitions,
                    "Identity", 
                    Node_Ns
                    );

                rv.AppendChild(SubNode);
            }
            if (this.Packages != null)
            {
                XmlNode? SubNode = this.Packages.CreateNode
                    (
                    WriteManifestDoc,
                    NameSpaceDefinitions,
                    "Packages",
                    Node_Ns
                    );

                rv.AppendChild(SubNode);
            }

            return rv;
        }

        /// <summary>
        /// Attributes are read first, then children, each item inside its own try/catch so a
        /// failure is logged against this node and the loop moves on. The requirement check comes
        /// last, once both children have had a chance to be set.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode? node)
        {
            //
            //  Attributes
            //
            foreach (XmlAttribute xa in node.Attributes)
            {
                try
                {
                    string a = IPackage.GeneralTypes.Statics.Trim_NS(xa.Name);
                    // No attribute is accepted here, so every attribute reaches the default branch
                    // and marks the entry bad.
                    switch (a)
                    {
                        //  none yet
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xa.Name, xa.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            //
            //  Child Nodes
            //
            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    string s = IPackage.GeneralTypes.Statics.Trim_NS(x.Name);
                    switch (s)
                    {
                        case ("#comment"):
                            XmlCommentList.Add(Statics.StaticClass.FormatComment(x.InnerText));
                            break;

                        case ("Identity"):
                            {
                                Identity xn = new Identity(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                // The first Identity wins; a later one is logged as too many and
                                // discarded.
                                if (this.Identity == null) this.Identity = xn;
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        case ("Packages"):       //max 1
                            {
                                Packages xn = new Packages(x);
                                if (xn.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                                }
                                if (this.Packages == null) this.Packages= xn;
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, x.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // Runs even after earlier failures, so a missing Identity or Packages is logged in
            // addition to other problems.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        private bool VerifyRequirements()
        {
            if (Identity == null) return false;
            if (Packages == null) return false;

            return true;
        }
    }
    public static class DeclareNameSpace
    {
        /// <summary>
        /// URI is an upper-cased copy of uri, computed once at class initialisation.
        /// </summary>
        public static string uri = "http://schemas.microsoft.com/appx/2016/bundle";
        public static string URI = uri.ToUpper();
        public static string prefix = "b3";
    }
}
