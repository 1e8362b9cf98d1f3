/*
 * Holds one uap DefaultTile manifest element: the constructor reads attributes and known child
 * elements from an XmlNode into validated properties, and CreateNode writes them back as a new
 * element in another XmlDocument. Each string setter keeps a value only if it is null or passes
 * its Statics validator, and the reader compares what was stored with the attribute text to detect
 * a rejection. Any unknown, rejected or failing attribute or child sets IsBadEntry and is logged
 * through the RepackageMsix event-log helpers, but parsing carries on, so a flagged object can
 * still be partly filled. TileUpdate and ShowNameOnTiles children are parsed by their own classes
 * and kept only when they report no error.
 */
using System;
using System.Windows;
using System.Xml;
using System.Collections.Generic;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Holographic;

namespace RepackageMsix.IPackage.Uap
{
    public class DefaultTile
    {
        /// <summary>
        /// Set by any read problem in this element or in a child it parses, and reset only by
        /// Clear; the parsing loops never set it back to false, so one failure marks the whole
        /// entry.
        /// </summary>
        public bool IsBadEntry = false;
        private string _Wide310x150Logo;
        public string Wide310x150Logo
        {
            get { return _Wide310x150Logo; }
            // A value that fails Validate_ImageFile_String is silently dropped and the previous
            // value stays; ReadInXmlNodeData relies on this by comparing the stored value with the
            // attribute text afterwards. The other logo setters and ShortName follow the same
            // pattern.
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ImageFile_String(value))
                {
                    _Wide310x150Logo = value;
                }
            }
        }
        private string _Square310x310Logo;
        public string Square310x310Logo
        {
            get { return _Square310x310Logo; }
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ImageFile_String(value))
                {
                    _Square310x310Logo = value;
                }
            }
        }
        private string _Square71x71Logo;
        public string Square71x71Logo
        {
            get { return _Square71x71Logo; }
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ImageFile_String(value))
                {
                    _Square71x71Logo = value;
                }
            }
        }
        private string _ShortName;
        public string ShortName
        {
            get { return _ShortName; }
            set
            {
                if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ShortDisplayName_String(value))
                {
                    _ShortName = value;
                }
            }
        }
        public TileUpdate TileUpdate { get; set; }
        public ShowNameOnTiles ShowNameOnTiles { get; set; }
        public global::RepackageMsix.IPackage.Holographic.HoloContentChoice HoloContentChoice { get; set; }
        /// <summary>
        /// Comment texts found among the child nodes; CreateNode appends them after all child
        /// elements, so their position among the original siblings is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Clear runs first so every field starts null and the comment list empty; passing null
        /// yields an empty tile, which is how DeepClone builds its copy.
        /// </summary>
        public DefaultTile(XmlNode node)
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
            Wide310x150Logo = null;
            Square310x310Logo = null;
            Square71x71Logo = null;
            ShortName = null;
            TileUpdate = null;
            ShowNameOnTiles = null;
            HoloContentChoice = null;
        }
        /// <summary>
        /// Copies the logo and short-name strings and deep-clones the two child objects into a tile
        /// built by the null-node constructor, so any member not copied here stays null or empty in
        /// the result.
        /// </summary>
        public DefaultTile DeepClone()
        {
            DefaultTile cl = new DefaultTile(null);
            if (this._Wide310x150Logo != null) cl.Wide310x150Logo = (string)this._Wide310x150Logo.Clone();
            if (this._Square310x310Logo != null) cl._Square310x310Logo = (string)this._Square310x310Logo.Clone();
            if (this._Square71x71Logo != null) cl._Square71x71Logo = (string)this._Square71x71Logo.Clone();
            if (this._ShortName != null) cl._ShortName = (string)this._ShortName.Clone();
            if (this.TileUpdate != null) cl.TileUpdate = this.TileUpdate.DeepClone();
            if (this.ShowNameOnTiles != null) cl.ShowNameOnTiles = this.ShowNameOnTiles.DeepClone();
            return cl;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Finds the prefix registered for the uap namespace URI, registering it under "uap" on
            // first use, so the element is written with whatever prefix the shared NameSpaces list
            // already holds.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            // The element is created in that namespace; the attributes below are created without a
            // namespace, and each one is emitted only when its property is non-null.
            XmlNode chxmlnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "DefaultTile", ns.Value);
            if (this.Wide310x150Logo != null)
            {
                XmlAttribute chxmlattr_Wide310x150Logo = WriteManifestDoc.CreateAttribute("Wide310x150Logo");
                chxmlattr_Wide310x150Logo.Value = this.Wide310x150Logo;
                chxmlnode.Attributes.Append(chxmlattr_Wide310x150Logo);
            }
            if (this.Square310x310Logo != null)
            {
                XmlAttribute chxmlattr_Square310x310Logo = WriteManifestDoc.CreateAttribute("Square310x310Logo");
                chxmlattr_Square310x310Logo.Value = this.Square310x310Logo;
                chxmlnode.Attributes.Append(chxmlattr_Square310x310Logo);
            }
            if (this.Square71x71Logo != null)
            {
                XmlAttribute chxmlattr_Square71x71Logo = WriteManifestDoc.CreateAttribute("Square71x71Logo");
                chxmlattr_Square71x71Logo.Value = this.Square71x71Logo;
                chxmlnode.Attributes.Append(chxmlattr_Square71x71Logo);
            }
            if (this.ShortName != null)
            {
                XmlAttribute chxmlattr_ShortName = WriteManifestDoc.CreateAttribute("ShortName");
                chxmlattr_ShortName.Value = this.ShortName;
                chxmlnode.Attributes.Append(chxmlattr_ShortName);
            }
            // Child elements are written in a fixed order (TileUpdate, ShowNameOnTiles, then
            // HoloContent) regardless of their order in the source.
            if (TileUpdate != null)
            {
                XmlNode chnode = TileUpdate.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                chxmlnode.AppendChild(chnode);
            }
            if (ShowNameOnTiles != null)
            {
                XmlNode chnode = ShowNameOnTiles.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                chxmlnode.AppendChild(chnode);
            }
            if (HoloContentChoice != null)
            {
                XmlNode chnode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "HoloContent", ns.Value);
                // Setting InnerXml parses the HoloContent string as markup, so it has to be
                // well-formed fragment text or plain text, otherwise the assignment throws.
                chnode.InnerXml = HoloContentChoice.HoloContent;
                chxmlnode.AppendChild(chnode);
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment cmcomment = WriteManifestDoc.CreateComment(item);
                    chxmlnode.AppendChild(cmcomment);
                }
            }
            return chxmlnode;
        }
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Attribute names are matched as written, prefix included; each attribute has its own
            // try so one failure does not stop the others.
            foreach (XmlAttribute chattr in node.Attributes)
            {
                try
                {
                    switch (chattr.Name)
                    {
                        case "Wide310x150Logo":
                            // If the setter rejects the value, the field stays null from Clear;
                            // Equals then compares the text with null and returns false, so the
                            // entry is flagged. Example: a logo path the validator refuses leaves
                            // Wide310x150Logo null and logs a bad value.
                            this.Wide310x150Logo = chattr.Value;
                            if (!(chattr.Value.Equals(this.Wide310x150Logo)))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                            }
                            break;
                        case "Square310x310Logo":
                            this.Square310x310Logo = chattr.Value;
                            if (!(chattr.Value.Equals(this.Square310x310Logo)))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                            }
                            break;
                        case "Square71x71Logo":
                            this.Square71x71Logo = chattr.Value;
                            if (!(chattr.Value.Equals(this.Square71x71Logo)))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                            }
                            break;
                        case "ShortName":
                            this.ShortName = chattr.Value;
                            if (!(chattr.Value.Equals(this.ShortName)))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chattr.Name, chattr.Value);
                            }
                            break;
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(chattr.Name, chattr.Value, node.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            // Child names go through Trim_NS before matching; "#comment" is the name XmlNode
            // reports for comment nodes.
            foreach (XmlNode chnode in node.ChildNodes)
            {
                try
                {
                    switch (global::RepackageMsix.IPackage.GeneralTypes.Statics.Trim_NS(chnode.Name))
                    {
                        case "#comment":
                            this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(chnode.InnerText));
                            break;
                        case "TileUpdate":
                            // The child parses itself; a flagged child is logged and dropped
                            // rather than stored, and if several valid TileUpdate children appear,
                            // the last one wins.
                            TileUpdate new_TileUpdate = new TileUpdate(chnode);
                            if (new_TileUpdate.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chnode.Name, chnode.Value);
                                break;
                            }
                            this.TileUpdate = new_TileUpdate;
                            break;
                        case "ShowNameOnTiles":
                            ShowNameOnTiles new_ShowNameOnTiles = new ShowNameOnTiles(chnode);
                            if (new_ShowNameOnTiles.IsBadEntry)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, chnode.Name, chnode.Value);
                                break;
                            }
                            this.ShowNameOnTiles = new_ShowNameOnTiles;
                            break;
                        // HoloContent shares the default branch, so such a child is logged as an
                        // unknown element and this reader never sets HoloContentChoice; any other
                        // node not listed, text included, lands here too.
                        case "HoloContent":
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, chnode.Name);
                            break;
                    }
                }
                catch (Exception err)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
                }
            }
            // The requirement check runs after all attributes and children; here it always passes,
            // so only the steps above can flag the entry.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
    }
}
