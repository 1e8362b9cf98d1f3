/*
 * Reads and writes a desktop2 SearchFilterHandler element: a class ID, a DLL path and a processor
 * architecture as attributes, plus a list of FilterExtension children. The constructor clears
 * state and, given a node, parses attributes, then children, then checks requirements, setting
 * IsBadEntry and logging for any rejected, unknown or throwing part. CreateNode rebuilds the
 * element in a target document under the desktop2 namespace, writing attributes, then extension
 * children, then preserved comments. HasClsidDefinition lets callers find the handler that defines
 * a given class ID.
 */
using System;

using System.Xml;
using System.Collections.Generic;

using RepackageMsix;

using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop2
{
  /// <summary>
  /// All three attributes are required and the extensions must be unique; IsBadEntry stays set once
  /// any part fails, until Clear is called.
  /// </summary>
  public class SearchFilterHandler
  {
    public bool     IsBadEntry = false;

    private string  _Clsid = null;
    /// <summary>
    /// Each setter keeps null or a value its validator accepts and ignores anything else, leaving
    /// the prior value; ReadInXmlNodeData detects this by comparing back.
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
    public List<FilterExtension>  FilterExtensionList  { get; set; } = new List<FilterExtension>();


    public SearchFilterHandler(XmlNode node)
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
        Path     = null;
        ProcessorArchitecture     = null;

        FilterExtensionList.Clear();
      }


    /// <summary>
    /// Copies go through the setters, so each value is checked again; extensions are deep cloned in
    /// order.
    /// </summary>
    public SearchFilterHandler DeepClone()
      {
        SearchFilterHandler  d = new SearchFilterHandler (null);

        if (_Clsid != null)
          d.Clsid = (string)_Clsid.Clone ();

        if (_Path != null)
          d.Path = (string)_Path.Clone ();

        if (_ProcessorArchitecture != null)
          d.ProcessorArchitecture = (string)_ProcessorArchitecture.Clone ();

        foreach (FilterExtension fe in FilterExtensionList)
          d.FilterExtensionList.Add (fe.DeepClone());

        return d;
      }

        /// <summary>
        /// Returns false for any input: this element reports no class ID references.
        /// </summary>
        public bool HasClsidReference(string clsid)
          {
        return false;

          }

        /// <summary>
        /// Matches the class ID case-insensitively and counts as a definition only when Path is
        /// set; it expects both Clsid and the argument to be non-null.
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
        // Registers the desktop2 namespace under that prefix if the URI is not known yet, then
        // uses its prefix and URI for the element.
        NameSpace  ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

        if (ns == null)
          { NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
            ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
          }



        XmlNode  node = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                    ns.Key,
                                                    "SearchFilterHandler",
                                                    ns.Value);



        // Each attribute is written without a namespace and only when its value is set.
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



        // Extension children come before comments, so comments read from between extensions are
        // written after all of them.
        if (FilterExtensionList != null)
          foreach (FilterExtension fe in FilterExtensionList)
            { XmlNode  node2 = fe.CreateNode (WriteManifestDoc, NameSpaceDefinitions);
              node.AppendChild (node2);
            }


        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment  comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
          }

 

    /// <summary>
    /// Attribute names go through Trim_NS; each value is stored via its setter and compared back,
    /// so a rejected value is logged as BadValue and marks the handler bad.
    /// </summary>
    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS (attr.Name))
                  {
                    case "Clsid":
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



        // Children are matched on LocalName, so a prefixed FilterExtension element is still
        // recognized.
        foreach (XmlNode subNode in node.ChildNodes)
          {
            try
              { switch (subNode.LocalName)
                  {
                    case "#comment":
                      XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment (subNode.InnerText) );
                    break;


                    case "FilterExtension":
                      // A bad extension is dropped and marks the handler bad; good ones are kept
                      // up to 1000, and any beyond that are logged as Too many entries.
                      FilterExtension  fe = new FilterExtension(subNode);

                      if (fe.IsBadEntry)
                        { IsBadEntry = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, subNode.Name, subNode.InnerText);
                        }
                      else if (FilterExtensionList.Count < 1000)
                             FilterExtensionList.Add (fe);
                      else { IsBadEntry  = true;
                             RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, subNode.Name, "Too many entries");
                           }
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


        // Runs after all attributes and children, so it sees the final values.
        if (VerifyRequirements () == false)
          { IsBadEntry  = true;
            RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
          }
      }


    /// <summary>
    /// Fails when any attribute is missing or rejected, or when the list holds more than 1000
    /// extensions.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (Clsid == null || Path == null || ProcessorArchitecture == null || FilterExtensionList.Count > 1000)
          return false;

        // Each extension is counted against the whole list, itself included, so a count above 1
        // means a duplicate. Example: .txt, .log, .txt gives 2 for the first entry and fails. The
        // comparison is case-sensitive, so .TXT and .txt both pass. Values are non-null because
        // only extensions that passed their own requirement check are kept.
        foreach (FilterExtension fe in FilterExtensionList)
          { int  cnt = 0;

            foreach (FilterExtension f in FilterExtensionList)
              if (fe.FilterExtension_Value.Equals (f.FilterExtension_Value) == true)
                cnt++;

            if (cnt > 1)
              return false;
          }

          return true;
      }
  }
}
