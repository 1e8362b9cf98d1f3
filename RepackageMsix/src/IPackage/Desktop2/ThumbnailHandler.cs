/*
 * Reads and writes a desktop2 ThumbnailHandler element whose only attribute is a required class
 * ID. The constructor clears state and, given a node, stores Clsid through a GUID-validating
 * setter. It keeps comment children and flags everything else by setting IsBadEntry and logging
 * through RepackageMsix. CreateNode writes the element back under the desktop2 namespace. Unlike
 * the search handlers, this type reports a class ID reference rather than a definition.
 */
using System;

using System.Xml;
using System.Collections.Generic;

using RepackageMsix;

using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop2
{
  public class ThumbnailHandler
  {
    public bool     IsBadEntry = false;

    private string  _Clsid = null;
    /// <summary>
    /// Keeps null or a value Validate_GUID_String accepts; other values are ignored and the old one
    /// stays.
    /// </summary>
    public  string  Clsid
        { get { return _Clsid; }
          set { if (value == null || GeneralTypes.Statics.Validate_GUID_String(value)     == true)
                  _Clsid = value;
              }
        }

    public List<string>         XmlCommentList  { get; set; } = new List<string>();


    public ThumbnailHandler(XmlNode node)
      {
        Clear();
        if (node != null)
          ReadInXmlNodeData(node);
      }


    public void Clear()
      {
        IsBadEntry = false;
        XmlCommentList.Clear();

        Clsid    = null;
      }


    /// <summary>
    /// Copies only the class ID, through the setter, which checks it again.
    /// </summary>
    public ThumbnailHandler DeepClone()
      {
        ThumbnailHandler  d = new ThumbnailHandler (null);

        if (_Clsid != null)
          d.Clsid = (string)_Clsid.Clone ();

        return d;
      }

        /// <summary>
        /// A thumbnail handler refers to a class ID defined elsewhere; the match is
        /// case-insensitive and a null Clsid matches nothing.
        /// </summary>
        public bool HasClsidReference(string clsid)
          {
        if (Clsid != null && Clsid.ToLower().Equals(clsid.ToLower()) == true)
          return true;

        return false;

          }

        /// <summary>
        /// Returns false for any input: a thumbnail handler never defines a class ID.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
          {
        return false;

          }

        public XmlNode  CreateNode(XmlDocument WriteManifestDoc,
                        NameSpaces  NameSpaceDefinitions)
          {
        // Registers the desktop2 namespace under that prefix if its URI is not known yet.
        NameSpace  ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

        if (ns == null)
          { NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
            ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
          }



        XmlNode  node = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                    ns.Key,
                                                    "ThumbnailHandler",
                                                    ns.Value);



        // Clsid is written only when set; comments follow as child nodes.
        if (Clsid != null)
          { XmlAttribute  attr = WriteManifestDoc.CreateAttribute ("Clsid");
            attr.Value         = Clsid;
            node.Attributes.Append (attr);
          }



        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment  comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
          }

 

    /// <summary>
    /// Attribute names are matched as written, without Trim_NS, so only an unprefixed Clsid is
    /// recognized and any other name marks the handler bad.
    /// </summary>
    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (attr.Name)
                  {
                    case "Clsid":
                      // Comparing the raw value with the stored one flags a value the setter
                      // ignored.
                      Clsid = attr.Value;

                      if (attr.Value.Equals (Clsid) == false)
                        { IsBadEntry  = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, attr.Name, attr.Value);
                        }
                    break;

                    default: //Other attributes that are not expected.  
                      IsBadEntry  = true;
                      RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute (attr.Name, attr.Value, node.Name);
                    break;
                  }
              }
            catch (Exception e) {
                                  IsBadEntry  = true;
                                  RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                                }
          }



        // Only comments are allowed as children; anything else is logged as a bad value along with
        // its inner XML.
        foreach (XmlNode subNode in node.ChildNodes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                  {
                    case "#comment":
                      XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment  (subNode.InnerText));
                    break;

                    default:
                      IsBadEntry  = true;
                      RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, subNode.Name, subNode.InnerXml);
                    break;
                  }
              }
            catch (Exception e) {
                                  IsBadEntry  = true;
                                  RepackageMsix.DumpManifestEventToEventLog_Exception (e, node.Name);
                                }
          }


        if (VerifyRequirements () == false)
          { IsBadEntry  = true;
            RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
          }
      }


    /// <summary>
    /// A missing or rejected Clsid fails here, marking the handler bad.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (Clsid == null)
          return false;

          return true;
      }
  }
}
