/*
 * Models one ShowOn manifest element, whose single Tile attribute is required and must pass the
 * show-name-size check, plus any XML comments. The Tile setter ignores rejected values. The parser
 * spots a rejection by comparing the attribute text with the stored Tile, then logs it and sets
 * IsBadEntry. Child elements other than comments are logged as unknown. CreateNode writes the
 * element in the uap namespace with Tile as a plain attribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap
{
    public class ShowOn
    {
        // Public Vars
        public bool IsBadEntry;
        public List<String> XmlCommentList { get; set; } = new List<String>();                     // '#Comment'                   - Optional.


        //	ShowOn Tile            - Is Required
        private string _Tile = null;


        #region        == Get/Set Validation Methods ==
        //	Tile                  - Invalid Values Are Ignored.
        public String Tile
        {
            get { return _Tile; }
            // Null always clears Tile; any other value is stored only when the show-name-size
            // validator accepts it, otherwise the previous value stays.
            set
            {
                if ( (value == null) || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_ShowNameSize_String(value) ) {
                    _Tile = value;
                }
            }
        }
        #endregion



        #region == Constructors ==
        /// <summary>
        /// A null node gives an empty ShowOn with Tile null, which DeepClone then fills.
        /// </summary>
        public ShowOn(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        #endregion


        #region == Methods ==
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            Tile = null;
        }

        /// <summary>
        /// Tile is copied through its setter, so it is validated again; comments and IsBadEntry are
        /// not copied.
        /// </summary>
        public ShowOn DeepClone()
        {
            ShowOn clone = new ShowOn(null);

            if (_Tile != null) {
                clone.Tile = (String)_Tile.Clone();
            }


            return clone;
        }


        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // Registers the uap namespace under the prefix uap if the caller's set lacks it, then
            // looks it up again.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ShowOn", ns.Value);



            // Tile is written without a namespace; when Tile is null, the element is written with
            // no attribute at all.
            if (Tile != null)
            {
                XmlAttribute newAttribute = WriteManifestDoc.CreateAttribute("Tile");
                newAttribute.Value = Tile;
                node.Attributes.Append(newAttribute);
            }


            if (XmlCommentList != null)
            {
                foreach (String i in XmlCommentList)
                {
                    XmlComment commentNode = WriteManifestDoc.CreateComment(i);
                    node.AppendChild(commentNode);
                }
            }
            return node;
        }


        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute item in node.Attributes)
            {
                try
                {
                    // Names are matched exactly, without Trim_NS, so a prefixed Tile reaches the
                    // default branch and is reported as unknown.
                    switch (item.Name)
                    {
                        case "Tile":
                            Tile = item.Value;
                            // Example: Tile="bogus" is rejected, Tile stays null, and
                            // "bogus".Equals(null) is false, so it is logged here;
                            // VerifyRequirements then logs the missing Tile a second time.
                            if (!item.Value.Equals(Tile))			// Invalid 'Tile'
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.Value);
                            }
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }



            // Only comments are allowed as children; each other child is logged as unknown inside
            // its own try, so reading continues.
            foreach (XmlNode subNode in node.ChildNodes)
            {
                try
                {
                    string NodeName = subNode.Name.Trim_NS();
                    switch (NodeName)
                    {
                        case "#comment":
                            XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
                            break;

                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (VerifyRequirements() == false)
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }







        // Verify All Child Elements and Required Attributes Exist
        private bool VerifyRequirements()
        {
            // Tile is the one required value; a missing or rejected Tile leaves it null and fails
            // here.
            if (Tile == null) {
                    return false;
            }
            return true;
        }
        #endregion
    }
}
