/*
 * Parses a Conversion manifest element into two optional ConversionFormats slots, Readable and
 * ReadWritable, and writes them back under the com4 namespace. The constructor clears state and
 * then parses the node. Parsing rejects all attributes, logs unknown children without failing, and
 * records bad children through IsBadEntry. DeepClone and CreateNode handle each slot only when it
 * is non-null.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com4
{
    #region ComServerClass
    #region Conversion
    public class Conversion
    {
        /// <summary>
        /// Set by any attribute, a child that failed its own parse, or a caught exception; only
        /// Clear resets it.
        /// </summary>
        public bool IsBadEntry = false;

        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Null means the element had no valid Readable child; a later valid Readable child
        /// replaces an earlier one.
        /// </summary>
        public ConversionFormats Readable { get; set; } = null;
        public ConversionFormats ReadWritable { get; set; } = null;

        // Constructor
        public Conversion(XmlNode node)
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
            Readable = null;
            ReadWritable = null;
        }

        public Conversion DeepClone()
        {
            // Passing null gives an empty instance; only the two format slots are cloned, so
            // comments and IsBadEntry are not carried over.
            Conversion newone = new Conversion(null);
            if (Readable != null)
            {
                newone.Readable = this.Readable.DeepClone();
            }
            if (ReadWritable != null)
            {
                newone.ReadWritable = this.ReadWritable.DeepClone();
            }
            return newone;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Looks up the com4 namespace by URI, adding it under the "com4" prefix if absent. The
            // lookup is repeated because the add call returns nothing.
            NameSpace tempns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            // may need to fix namespace issues
            if (tempns == null)
            {
                NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
                tempns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode newnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, tempns.Key, "Conversion", tempns.Value);

            if (Readable != null)
            {
                // The element name is passed in because the same ConversionFormats type serves
                // both slots.
                XmlNode subnode = Readable.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Readable");
                newnode.AppendChild(subnode);
            }
            if (ReadWritable != null)
            {
                XmlNode subnode = ReadWritable.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ReadWritable");
                newnode.AppendChild(subnode);
            }
            // Comments go after the format elements, whatever their original position.
            if (XmlCommentList != null)
            {
                foreach (string item in XmlCommentList)
                {
                    XmlComment subnodec = WriteManifestDoc.CreateComment(item);
                    newnode.AppendChild(subnodec);
                }
            }

            return newnode;
        }

        void ReadInXmlNodeData(XmlNode node)
        {
            // Conversion accepts no attributes; each one is logged as unknown and marks the entry
            // bad.
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    string subname = GeneralTypes.Statics.Trim_NS(item.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            foreach (XmlNode item in node.ChildNodes)
            {
                try
                {
                    string subname = GeneralTypes.Statics.Trim_NS(item.Name);
                    switch (subname)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(item.InnerText));
                            break;

                        case "Readable":
                            {
                                ConversionFormats newitem = new ConversionFormats(item);
                                if (!newitem.IsBadEntry)
                                {
                                    // Assigning rather than appending means a second valid
                                    // Readable child overwrites the first without any error.
                                    Readable = newitem;
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        case "ReadWritable":
                            {
                                ConversionFormats newitem = new ConversionFormats(item);
                                if (!newitem.IsBadEntry)
                                {
                                    ReadWritable = newitem;
                                }
                                else
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml);
                                }
                            }
                            break;

                        default:
                            // Unknown children are logged but do not set IsBadEntry.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, $"Missing Requirements.", node.InnerText);
            }

            return;
        }

        /// <summary>
        /// Imposes no constraint: either slot may be absent or present, so this check never marks
        /// the entry bad.
        /// </summary>
        private bool VerifyRequirements()
        {
            return true;
        }
    }
    #endregion
    #endregion
}
