/*
 * Reads the Identity element of a package manifest from an XmlNode, checks each attribute, and
 * writes it back out as a new element. The constructor clears all state and then reads the node.
 * Each property setter quietly drops a value that fails its check. The reader spots a dropped
 * value by comparing the stored value with the input, then sets IsBadEntry and logs an event.
 * Child comments are kept and written back by CreateNode, while unknown attributes, unknown child
 * elements, exceptions and a missing Name, Publisher or Version all mark the entry as bad without
 * stopping the read.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Foundation
{
  using global::RepackageMsix.IPackage.GeneralTypes;
  using Statics;

  public class Identity
  {
    // Attributes
    public bool IsBadEntry;
    public string Name
    {
      get => _Name;
      set
      {
        // Null is always accepted; a non-null value that fails validation is ignored and the
        // previous value stays, so the setter never throws on bad input.
        if (value == null || Statics.Validate_PackageName_String(value))
        {
          _Name = value;
        }
      }
    }
    private string _Name;
    public string ProcessorArchitecture
    {
      get => _ProcessorArchitecture;
      set
      {
        // Only exact, case-sensitive matches of the six listed names are stored, plus null; for
        // example "X64" or "ARM" is dropped and the earlier value is kept.
        if (value == null)
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("x86"))
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("x64"))
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("arm"))
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("arm64"))
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("x86a64"))
        {
          _ProcessorArchitecture = value;
        }
        else if (value.Equals("neutral"))
        {
          _ProcessorArchitecture = value;
        }
      }
    }
    private string _ProcessorArchitecture;
    public string Publisher
    {
      get => _Publisher;
      set
      {
        if (value == null || Statics.Validate_Publisher_2010_v2_String(value))
        {
          _Publisher = value;
        }
      }
    }
    private string _Publisher;
    public string ResourceId
    {
      get => _ResourceId;
      set
      {
        if (value == null || Statics.Validate_ResouceId_String(value))
        {
          _ResourceId = value;
        }
      }
    }
    private string _ResourceId;
    public string Version
    {
      get => _Version;
      set
      {
        if (value == null || Statics.Validate_VersionQuad_String(value))
        {
          _Version = value;
        }
      }
    }
    private string _Version;
    /// <summary>
    /// Holds the text of child comments found by the reader, already passed through
    /// StaticClass.FormatComment, and re-emitted in the same order by CreateNode.
    /// </summary>
    public List<string> XmlCommentList { get; set; } = new List<string>();

    // Constructor
    public Identity(XmlNode node)
    {
      // Clearing first makes IsBadEntry start false for this read. With a null node every
      // attribute stays null and VerifyRequirements never runs, so the entry is not flagged even
      // though Name, Publisher and Version are missing.
      Clear();
      if (node != null)
      {
        ReadInXmlNodeData(node);
      }
    }

    // Members Functions
    public void Clear()
    {
      IsBadEntry = false;
      XmlCommentList.Clear();

      // Backing fields are reset directly, which skips the setters' validation.
      _ProcessorArchitecture = null;
      _Name = null;
      _Publisher = null;
      _ResourceId = null;
      _Version = null;
    }

    /// <summary>
    /// Builds a new element with no namespace URI. Attributes go in a fixed order (Name, Publisher,
    /// Version, ProcessorArchitecture, ResourceId), and any that is null or empty is skipped. The
    /// stored comments are then appended as child comment nodes.
    /// </summary>
    public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
    {
      // Create this node with its attributes
      XmlNode thisNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, "", "Identity", null);

      // Write attribute Name
      if (Name != null && Name.Length > 0)
      {
        XmlAttribute iNameAttribute = WriteManifestDoc.CreateAttribute("Name");
        iNameAttribute.Value = Name;
        thisNode.Attributes.Append(iNameAttribute);
      }

      // Write attribute Publisher
      if (Publisher != null && Publisher.Length > 0)
      {
        XmlAttribute iPublisherAttribute = WriteManifestDoc.CreateAttribute("Publisher");
        string fixedPublisher = Publisher;
        iPublisherAttribute.Value = fixedPublisher;
        thisNode.Attributes.Append(iPublisherAttribute);
      }

      // Write attribute Version
      if (Version != null && Version.Length > 0)
      {
        XmlAttribute iVersionAttribute = WriteManifestDoc.CreateAttribute("Version");
        iVersionAttribute.Value = Version;
        thisNode.Attributes.Append(iVersionAttribute);
      }

      // Write attribute ProcessorArchitecture
      if (ProcessorArchitecture != null && ProcessorArchitecture.Length > 0)
      {
        XmlAttribute iProcArchAttribute = WriteManifestDoc.CreateAttribute("ProcessorArchitecture");
        iProcArchAttribute.Value = ProcessorArchitecture;
        thisNode.Attributes.Append(iProcArchAttribute);
      }

      // Write attribute ResourceId
      if (ResourceId != null && ResourceId.Length > 0)
      {
        XmlAttribute iResourceIdAttribute = WriteManifestDoc.CreateAttribute("ResourceId");
        iResourceIdAttribute.Value = ResourceId;
        thisNode.Attributes.Append(iResourceIdAttribute);
      }

      if (XmlCommentList != null)
      {
        // Comments come after the attributes, so the output element holds no child elements other
        // than comments.
        foreach (string comment in XmlCommentList)
        {
          XmlComment iComment = WriteManifestDoc.CreateComment(comment);
          thisNode.AppendChild(iComment);
        }
      }

      return thisNode;
    }

    private void ReadInXmlNodeData(XmlNode node)
    {
      // Each attribute has its own try block, so an exception on one is logged and the loop goes
      // on with the next.
      foreach (XmlAttribute valueAttribute in node.Attributes)
      {
        try
        {
          switch (valueAttribute.Name)
          {
            case "ProcessorArchitecture":
              try
              {
                string temp = valueAttribute.Value;
                ProcessorArchitecture = temp;
                // A rejected value leaves the property unchanged, which is null after Clear. For
                // example, with temp = "x32" the property stays null, temp.Equals(null) is false,
                // and the entry is flagged and logged as a bad value.
                if (!temp.Equals(ProcessorArchitecture))
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, valueAttribute.Name, valueAttribute.Value);
                }
              }
              catch (Exception ex)
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
              }
              break;
            case "Name":
              try
              {
                string temp = valueAttribute.Value;
                Name = temp;
                // The same rejection check as above; a Name that fails validation leaves Name
                // null, which also makes VerifyRequirements fail later, so two events are logged.
                if (!temp.Equals(Name))
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, valueAttribute.Name, valueAttribute.Value);
                }
              }
              catch (Exception ex)
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
              }
              break;
            case "Publisher":
              try
              {
                string temp = valueAttribute.Value;
                Publisher = temp;
                // The same rejection check, applied to Publisher, which is also a required
                // attribute.
                if (!temp.Equals(Publisher))
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, valueAttribute.Name, valueAttribute.Value);
                }
              }
              catch (Exception ex)
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
              }
              break;
            case "ResourceId":
              try
              {
                string temp = valueAttribute.Value;
                ResourceId = temp;
                // The same rejection check; ResourceId is optional, so a rejected value is logged
                // only once here.
                if (!temp.Equals(ResourceId))
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, valueAttribute.Name, valueAttribute.Value);
                }
              }
              catch (Exception ex)
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
              }
              break;
            case "Version":
              try
              {
                string temp = valueAttribute.Value;
                Version = temp;
                // The same rejection check, applied to Version, which is also required.
                if (!temp.Equals(Version))
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, valueAttribute.Name, valueAttribute.Value);
                }
              }
              catch (Exception ex)
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
              }
              break;

            // The namespace declaration attribute is accepted without being stored or flagged.
            case "xmlns":
              break;
            default:
              // Any other attribute name marks the entry as bad and is logged, and the loop
              // continues.
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(valueAttribute.Name, valueAttribute.Value, node.Name);
              break;
          }
        }
        catch (Exception ex)
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
        }
      }

      foreach (XmlNode child in node.ChildNodes)
      {
        try
        {
          // The child name has any prefix removed by Statics.Trim_NS before the check, so only
          // nodes named "#comment" are kept. Every other child, text nodes included, is flagged as
          // an unknown element.
          var childName = Statics.Trim_NS(child.Name);
          if (childName == "#comment")
          {
            XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
          }
          else
          {
            IsBadEntry = true;
            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
          }
        }
        catch (Exception ex)
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
        }
      }

      // Runs only after every attribute and child has been processed, so it sees the final values.
      if (!VerifyRequirements())
      {
        IsBadEntry = true;
        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
      }
    }

    /// <summary>
    /// Returns true only when Name, Publisher and Version are all non-null; ProcessorArchitecture
    /// and ResourceId are optional. An empty string counts as present here, but CreateNode would
    /// leave it out of the output.
    /// </summary>
    private bool VerifyRequirements()
    {
      if (Name == null ||
        Publisher == null ||
        Version == null
      )
      {
        return false;
      }
      return true;
    }
  }
}
