/*
 * Parses and rebuilds three desktop2 manifest elements: an EventMessageFiles container holding
 * File children with a Path attribute, the File entries themselves, and a FilterExtension element
 * whose text is a file type. Each class's constructor clears its state and, given a non-null
 * XmlNode, walks the node's attributes and child nodes. It stores recognized values, keeps XML
 * comments, and sets IsBadEntry and logs through RepackageMsix for anything unknown, rejected or
 * throwing. EventMessageFiles builds an EventMessageFiles_File for each File child and keeps only
 * the good ones. CreateNode goes the other way, writing each object into a target XmlDocument
 * under the desktop2 namespace and registering that namespace first when it is missing.
 */
using System;

using System.Xml;
using System.Collections.Generic;

using RepackageMsix;

using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop2
{



  /// <summary>
  /// Container for up to 1000 File entries; IsBadEntry reports that some attribute, child or entry
  /// was rejected while reading, while the accepted entries are still kept.
  /// </summary>
  public class EventMessageFiles
  {
    /// <summary>
    /// Set by any failed step of reading and reset only by Clear, so one bad child marks the whole
    /// container bad.
    /// </summary>
    public bool IsBadEntry = false;

    /// <summary>
    /// Comment texts found among the children, already passed through FormatComment; CreateNode
    /// writes them back after the child elements, so their position relative to the File elements
    /// is not kept.
    /// </summary>
    public List<string>       XmlCommentList                  { get; set; } = new List<string>();
    public List<EventMessageFiles_File> EventMessageFiles_FileList      { get; set; } = new List<EventMessageFiles_File>();


    /// <summary>
    /// Passing null yields an empty object with nothing parsed, which DeepClone relies on to build
    /// its copy.
    /// </summary>
    public EventMessageFiles(XmlNode node)
      {
        Clear();
        if (node != null)
          ReadInXmlNodeData(node);
      }


    public void Clear()
      {
        IsBadEntry = false;
        XmlCommentList.Clear();
        EventMessageFiles_FileList.Clear();
      }


    /// <summary>
    /// Builds an empty instance and adds a deep clone of each file entry in list order.
    /// </summary>
    public EventMessageFiles DeepClone()
      {
        EventMessageFiles d = new EventMessageFiles(null);

        foreach (EventMessageFiles_File s in EventMessageFiles_FileList)
          d.EventMessageFiles_FileList.Add(s.DeepClone());

        return d;
      }


    public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                              NameSpaces  NameSpaceDefinitions)
      {
        // Looks up the desktop2 namespace by URI; if it is not registered yet, it is added under
        // the prefix desktop2 and looked up again before the element is created.
        NameSpace  ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

        if (ns == null)
          { NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
            ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
          }

        // ns.Key is passed as the element prefix and ns.Value as its namespace URI.
        XmlNode  node = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                    ns.Key,
                                                    "EventMessageFiles",
                                                    ns.Value);


        // Children are emitted in list order, each building its own node through the same
        // namespace lookup.
        if (EventMessageFiles_FileList != null)
          foreach (EventMessageFiles_File e in EventMessageFiles_FileList)
            {
              XmlNode  node2 = e.CreateNode (WriteManifestDoc, NameSpaceDefinitions);
              node.AppendChild (node2);
            }


        // xml comments ...
      
        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
      }

 

    /// <summary>
    /// This element defines no attributes, so every attribute marks the entry bad and is logged.
    /// Each attribute and each child is wrapped in its own try block, so an exception is logged and
    /// reading continues with the next node.
    /// </summary>
    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS (attr.Name))
                  {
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



        // Child names go through Trim_NS before matching; only comment nodes and File elements are
        // accepted, and anything else is logged as an unknown element.
        foreach (XmlNode subNode in node.ChildNodes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS(subNode.Name))
                  {
                    case "#comment":
                      XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment (subNode.InnerText) );
                    break;

                    case "File":
                      // The child parses itself; a child whose Path is missing or rejected comes
                      // back with IsBadEntry set.
                      EventMessageFiles_File  f = new EventMessageFiles_File(subNode);

                      // A bad child is dropped rather than kept, and the container is marked bad
                      // with the child's inner text logged as the bad value.
                      if (f.IsBadEntry)
                        { IsBadEntry = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, subNode.Name, subNode.InnerText);
                        }
                      else if (EventMessageFiles_FileList.Count < 1000)
                             EventMessageFiles_FileList.Add (f);
                      else { IsBadEntry  = true;
                             // Entries past the first 1000 are dropped: the 1001st good File is
                             // logged as Too many entries instead of being added.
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


        // Checked after all children have been read, so the count covers only accepted entries.
        if (VerifyRequirements () == false)
          { IsBadEntry  = true;
            RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
          }
      }


    /// <summary>
    /// Fails only when more than 1000 entries are held; zero entries pass, so an empty container is
    /// not bad on that account.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (EventMessageFiles_FileList.Count > 1000)
          return false;

          return true;
      }
  }





  /// <summary>
  /// One File entry whose only accepted attribute is Path, which is required.
  /// </summary>
  public class EventMessageFiles_File
  {
    public bool     IsBadEntry    = false;

    private string  _Path         = null;
    /// <summary>
    /// The setter stores only null or a string accepted by Validate_FileName_String; any other
    /// value is ignored and the previous value stays.
    /// </summary>
    public  string  Path
              { get { return _Path; }
                set { if (value == null || GeneralTypes.Statics.Validate_FileName_String(value)  == true)
                        _Path     = value;
                    }
              }

    public List<string>       XmlCommentList { get; set; } = new List<string>();


    public EventMessageFiles_File(XmlNode node)
      {
        // Clear runs first so every field starts from null before reading.
        Clear();
        if (node != null)
          ReadInXmlNodeData(node);
      }


    public void Clear()
      {
        IsBadEntry = false;
        XmlCommentList.Clear();
        Path   = null;
      }


    /// <summary>
    /// Assigning through the Path setter runs the file-name check again on the copied value.
    /// </summary>
    public EventMessageFiles_File DeepClone()
      {
        EventMessageFiles_File  d = new EventMessageFiles_File(null);

        if (_Path != null)
          d.Path = (string)_Path.Clone();

        return d;
      }


    public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                              NameSpaces  NameSpaceDefinitions)
      {
        NameSpace  ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

        if (ns == null)
          { NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
            ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
          }

        XmlNode  node = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                    ns.Key,
                                                    "File",
                                                    ns.Value);


        // Path is written as an attribute with no namespace prefix; a null Path writes no
        // attribute.
        if (Path != null)
          { XmlAttribute  attr = WriteManifestDoc.CreateAttribute ("Path");
            attr.Value         = (string)Path.Clone ();
            node.Attributes.Append (attr);
          }


        // xml comments ...
      
        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
      }

 

    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS (attr.Name))
                  {
                    // The setter may ignore the value, so the raw attribute is compared with what
                    // was stored. Example: if the validator rejects "x", Path stays null,
                    // "x".Equals(null) is false, and the entry is marked bad.
                    case "Path":
                      Path = attr.Value;

                      if (attr.Value.Equals (Path) == false)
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



        // Unlike the container, child names are matched here without Trim_NS; only comments are
        // allowed, and any element or text child marks the entry bad.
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
    /// Path is the only required value, so a File with a missing or rejected Path fails here.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (Path == null)
          return false;

        return true;
      }
  }





  /// <summary>
  /// Holds one file type as the element's text, checked by Validate_FileType_String; the text is
  /// required.
  /// </summary>
  public class FilterExtension
  {
    public bool     IsBadEntry    = false;

    private string  _FilterExtension_Value         = null;
    public  string  FilterExtension_Value
        { get { return _FilterExtension_Value; }
          // Same rule as the other setters: null or a validated value is stored, anything else is
          // ignored and the old value stays.
          set { if (value == null || GeneralTypes.Statics.Validate_FileType_String(value)  == true)
                  _FilterExtension_Value = value;
              }
        }

    public List<string>  XmlCommentList { get; set; } = new List<string>();


    public FilterExtension(XmlNode node)
      {
        Clear();
        if (node != null)
          ReadInXmlNodeData(node);
      }


    public void Clear()
      {
        IsBadEntry = false;
        XmlCommentList.Clear();

        FilterExtension_Value    = null;
      }


    public FilterExtension DeepClone()
      {
        // Writes the backing field directly, skipping the setter.
        FilterExtension  d = new FilterExtension (null);

        if (_FilterExtension_Value != null)
          d._FilterExtension_Value = (string)_FilterExtension_Value.Clone ();

        return d;
      }


    public XmlNode CreateNode(XmlDocument WriteManifestDoc,
                              NameSpaces  NameSpaceDefinitions)
      {
        NameSpace  ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

        if (ns == null)
          { NameSpaceDefinitions.AddToList("desktop2", DeclareNameSpace.uri);
            ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
          }

        XmlNode  node = WriteManifestDoc.CreateNode(XmlNodeType.Element,
                                                    ns.Key,
                                                    "FilterExtension",
                                                    ns.Value);




        // The value becomes the element's inner text, ahead of any comment children.
        if (FilterExtension_Value != null)
          node.InnerText = FilterExtension_Value;


        // xml comments ...
      
        if (XmlCommentList != null)
          foreach (string s in XmlCommentList)
            { XmlComment comment = WriteManifestDoc.CreateComment (s);
              node.AppendChild (comment);
            }


        return node;
      }

 

    /// <summary>
    /// No attributes are defined for this element, so any attribute marks it bad.
    /// </summary>
    private void ReadInXmlNodeData(XmlNode node)
      {
        foreach (XmlAttribute  attr in node.Attributes)
          {
            try
              { switch (GeneralTypes.Statics.Trim_NS (attr.Name))
                  {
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



        foreach (XmlNode subNode in node.ChildNodes)
          {
            try
              { switch (subNode.Name)
                  {
                    case "#comment":
                      XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment (subNode.InnerText) );
                    break;

                    // The text node supplies the value; a rejected value leaves the property
                    // unchanged, and the equality check then flags it. When several text nodes
                    // occur, such as text split by a comment, each accepted one overwrites the
                    // previous value.
                    case "#text":
                      FilterExtension_Value  = subNode.InnerText;

                      if (subNode.InnerText.Equals (FilterExtension_Value) == false)
                        { IsBadEntry  = true;
                          RepackageMsix.DumpManifestEventToEventLog_BadValue  (node.Name, subNode.Name, subNode.InnerText);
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


        if (VerifyRequirements () == false)
          { IsBadEntry  = true;
            RepackageMsix.DumpManifestEventToEventLog_Requirements (node.Name, "Missing Requirements.", node.InnerText);
          }
      }


    /// <summary>
    /// An element without accepted text fails, so parents that keep only good entries always hold
    /// non-null values.
    /// </summary>
    private bool VerifyRequirements()
      {
        if (FilterExtension_Value == null)
          return false;

        return true;
      }
  }





}
