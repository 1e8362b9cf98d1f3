/*
 * Collects AppMigration entries under one desktop7 element, reading each child through
 * AppMigration's constructor and writing each back through its CreateNode. A child that reports
 * IsBadEntry is logged and left out, and that marks the whole collection bad. Valid children are
 * kept up to 1000. The element accepts no attributes of its own, so any attribute marks it bad.
 * Comments are kept and written after all entries.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop7
{
    public class AppMigrations
    {
        public bool IsBadEntry;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        public List<AppMigration> AppMigrationList { get; set; } = new List<AppMigration>();

        public AppMigrations(XmlNode node) { Clear(); if (node != null) { ReadInXmlNodeData(node); } }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            // The entry list is replaced with a new list rather than emptied, so a list obtained
            // earlier from AppMigrationList keeps its items.
            AppMigrationList = new List<AppMigration>();
        }

        public AppMigrations DeepClone()
        {
            // Only the entries are cloned, each through AppMigration.DeepClone; the collection's
            // own comments and flag start fresh from Clear.
            AppMigrations retVal = new AppMigrations(null);
            foreach (AppMigration oAppMigration in AppMigrationList)
            {
                retVal.AppMigrationList.Add(oAppMigration.DeepClone());
            }
            return retVal;
        }
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName = "AppMigrations")
        {
            NameSpace declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (declareNameSpace_ns == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", DeclareNameSpace.uri);
                declareNameSpace_ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode retVal = WriteManifestDoc.CreateNode(XmlNodeType.Element, declareNameSpace_ns.Key, NodeName, declareNameSpace_ns.Value);

            // Entries are appended before comments, so a comment read from between two entries is
            // written after all of them.
            foreach (AppMigration ext in AppMigrationList)
            {
                XmlNode node = ext.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                retVal.AppendChild(node);
            }

            if (XmlCommentList != null)
            {
                foreach (string s in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(s);
                    retVal.AppendChild(comment);
                }
            }

            return retVal;
        }

        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute attr in node.Attributes)
            {
                try
                {
                    string x = attr.Name.Trim_NS();
                    // No attribute is recognised here, so each attribute present is logged and
                    // flags the collection.
                    this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            foreach (XmlNode n in node.ChildNodes)
            {
                try
                {
                    switch (n.Name.Trim_NS())
                    {
                        case "#comment": XmlCommentList.Add(StaticClass.FormatComment(n.InnerText)); break;
                        case "AppMigration": {AppMigration extPur = new AppMigration(n);
                                // A bad child is logged with its inner XML and discarded. Through
                                // the count check, the 1001st valid entry is refused with a Too
                                // many entries message and flags the collection.
                                if (extPur.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, n.InnerXml); }
                                else { if (AppMigrationList.Count < 1000) { AppMigrationList.Add(extPur); } else { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, n.Name, "Too many entries"); } }
                            break; }
                        default: RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name); break;
                    }
                }
                catch (Exception ex) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }

            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            // Applies the same 1000-entry limit the reader uses while adding.
            if (AppMigrationList.Count > 1000) { return false; }
            return true;
        }
    }
}
