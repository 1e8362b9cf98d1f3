/*
 * Reads and writes a desktop2 SearchPropertyHandler element carrying a class ID, a DLL path and a
 * processor architecture, all three required. Construction clears state and, given a node, parses
 * attributes through validating setters, accepts only comment children, then checks that every
 * attribute was accepted. Each failure sets IsBadEntry and is logged through RepackageMsix.
 * CreateNode writes the element back under the desktop2 namespace, registering that namespace if
 * needed, followed by any preserved comments. HasClsidDefinition reports whether this handler
 * defines a given class ID.
 */
using System;

using System.Xml;
using System.Collections.Generic;

using RepackageMsix;

using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop2
{
  /// <summary>
  /// Becomes true on any rejected, unknown or throwing attribute or child, and is reset only by
  /// Clear.
  /// </summary>
  public class SearchPropertyHandler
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


    private string  _Path  = null;
    public  string  Path
        { get { return _Path; }
          // Path must pass Validate_DllFile_String; other values are ignored the same way.
          set { if (value == null || GeneralTypes.Statics.Validate_DllFile_String(value)  == true)
                  _Path = value;
              }
        }


    private string  _ProcessorArchitecture = null;
    public  string  ProcessorArchitecture
        { get { return _ProcessorArchitecture; }
          set { if (value == null || GeneralTypes.Statics.Validate_Architecture_String(value)  == true)
                  _ProcessorArchitecture = value;
              }
        }

    public List<string>         XmlCommentList  { get; set; } = new List<string>();


    public SearchPropertyHandler(XmlNode node)
      {
        // Clear runs first, then parsing; a null node leaves all values null, which DeepClone
        // relies on.
        Clear();
        if (node != null)
          ReadInXmlNodeData(node);
      }


    public void Clear()
      {
        IsBadEntry = false;
        XmlCommentList.Clear();

        Clsid    = null;
        Path     = null;
        ProcessorArchitecture     = null;
      }


    /// <summary>
    /// Copies go through the setters, which check each value again.
    /// </summary>
    public SearchPropertyHandler DeepClone()
      {
        SearchPropertyHandler  d = new SearchPropertyHandler (null);

        if (_Clsid != null)
          d.Clsid = (string)_Clsid.Clone ();

        if (_Path != null)
          d.Path = (string)_Path.Clone ();

        if (_ProcessorArchitecture != null)
          d.ProcessorArchitecture = (string)_ProcessorArchitecture.Clone ();

        return d;
      }

        /// <summary>
        /// Returns false for any input: this element defines a class ID and references none.
        /// </summary>
        public bool HasClsidReference(string clsid)
          {
        return false;

          }

        /// <summary>
        /// Case-insensitive match that also requires Path to be set; it expects Clsid and the
        /// argument to be non-null.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
          {
        if (Clsid.ToLower().Equals(clsid.ToLower()) == true && Path != null)
          return true;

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
                                                    "SearchPropertyHandler",
                                                    ns.Value);



        // Attributes are written without a namespace and only when set.
        if (Clsid != null)
          { XmlAttribute  attr = WriteManifestDoc.CreateAttribute ("Clsid");
            attr.Value         = Clsid;
            node.Attributes.Append (attr);
          }

        if (Path != null)
          { XmlAttribute  attr = WriteManifestDoc.CreateAttribute ("Path");
            attr.Value         = Path;
            node.Attributes.Append (attr);
          }

        if (ProcessorArchitecture != null)
          { XmlAttribute  attr = WriteManifestDoc.CreateAttribute ("ProcessorArchitecture");
            attr.Value         = ProcessorArchitecture;
            node.Attributes.Append (attr);
          }



        // Comments follow the attributes as child nodes of the element.
        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment  comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
          }

 

    /// <summary>
    /// Each attribute is handled in its own try block, so one failure is logged and the rest are
    /// still read.
    /// </summary>
    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS (attr.Name))
                  {
                    case "Clsid":
                      // A value the setter rejects leaves Clsid unchanged, and the equality test
                      // then sees the mismatch. Example: a value failing the GUID check leaves
                      // Clsid null, Equals(null) is false, and the entry is marked bad.
                      Clsid = attr.Value;

                      if (attr.Value.Equals (Clsid) == false)
                        { IsBadEntry  = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, attr.Name, attr.Value);
                        }
                    break;

                    case "Path":
                      Path = attr.Value;

                      if (attr.Value.Equals (Path) == false)
                        { IsBadEntry  = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, attr.Name, attr.Value);
                        }
                    break;

                    case "ProcessorArchitecture":
                      ProcessorArchitecture = attr.Value;
                      if (attr.Value.Equals (ProcessorArchitecture) == false)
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



        // Children are matched on the raw Name; only comments are kept, and any element or text
        // child marks the handler bad.
        foreach (XmlNode subNode in node.ChildNodes)
          {
            try
              { switch (subNode.Name)
                  {
                    case "#comment":
                      XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment (subNode.InnerText) );
                    break;

                    default:
                      IsBadEntry  = true;
                      RepackageMsix.DumpManifestEventToEventLog_UnknownElement (node.Name, subNode.Name);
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
    /// A missing attribute and a rejected one both leave the property null, so either case fails
    /// here.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (Clsid == null || Path == null || ProcessorArchitecture == null)
          return false;

          return true;
      }
  }
}
