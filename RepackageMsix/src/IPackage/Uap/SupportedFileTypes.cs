/*
 * Holds the FileType children of a uap SupportedFileTypes manifest element, split into two lists
 * by namespace, and converts between them and XML. Parsing clears state, logs every attribute as
 * unknown, and keeps comments. It sends each FileType child to the plain list or the Uap10 list by
 * the prefix of its name. A child whose own parse sets IsBadEntry is logged and left out rather
 * than stored. CreateNode writes the uap element back with the plain items first, then the Uap10
 * items, then the comments, registering the uap, uap4 and uap10 namespaces in the shared
 * NameSpaces list when each is first needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
  public class SupportedFileTypes
  {
    /// <summary>
    /// Allows the package sign-up for the specified file types.
    /// </summary>

    public bool IsBadEntry = false;


    /// <summary>
    /// List of comments found while parsing xml.
    /// </summary>
    public List<string> XmlCommentList { get; set; } = new List<string>();

    /// <summary>
    /// All FileType Entries
    /// </summary>
    public List<FileType> FileTypes { get; set; } = new List<FileType>();

    /// <summary>
    /// All alternate Uap10 File Type entries.
    /// </summary>
    public List<Uap10.FileType> Uap10_FileTypes { get; set; } = new List<Uap10.FileType>();


    /// <summary>
    /// Resets this to a known state, Do not allow NULLs
    /// </summary>
    public void Clear()
    {
      // Elsewhere IsBadEntry is only ever set to true; this is the one place that resets it.
      IsBadEntry = false;

      XmlCommentList.Clear();
      // The lists are emptied in place, so they are not null after construction unless a caller
      // assigns null to a property.
      FileTypes.Clear();
      Uap10_FileTypes.Clear();
    }


    /// <summary>
    /// Full Deep copy of this class instance
    /// </summary>
    public SupportedFileTypes DeepClone()
    {
      // Made through the null-node constructor, so the copy starts with empty lists. Each item is
      // then copied through its own DeepClone, so the copy shares no FileType objects with this
      // instance.
      SupportedFileTypes R = new SupportedFileTypes(null);


      foreach (FileType FT in this.FileTypes)
      {
        R.FileTypes.Add(FT.DeepClone());
      }

      foreach (Uap10.FileType FT in this.Uap10_FileTypes)
      {
        R.Uap10_FileTypes.Add(FT.DeepClone());
      }


      return R;

    }


    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="node">The XMLNode item to be parsed, or NULL for default constructor</param>
    public SupportedFileTypes(XmlNode node)
    {
      // Clear runs first so the lists start empty before parsing adds to them.
      Clear(); // Always ensure a known state

      if (node != null)
      {
        ReadInXmlNodeData(node);
      }

    }



    public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
    {
      // Note this namespace is not optional

      NameSpace Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      // When the uap namespace is absent, it is registered under prefix uap and read back, so the
      // second lookup finds the entry just added.
      if (Spec == null)
      {
        NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
        Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      }

      XmlNode ResultNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Spec.Key, "SupportedFileTypes", Spec.Value);


      // Plain FileType items are written as FileType children in the same uap namespace as the
      // parent element.
      if (this.FileTypes != null)
      {
        foreach (FileType Item in this.FileTypes)
        {
          // Create Uap:FileType 
          XmlNode R_Subnode1 = WriteManifestDoc.CreateNode(XmlNodeType.Element, Spec.Key, "FileType", Spec.Value);

          // A null FileTypeValue leaves the child element without inner text.
          if (Item.FileTypeValue != null)
          {
            // Create Inner Value
            R_Subnode1.InnerText = Item.FileTypeValue;
          }
          if (Item.ContentType != null)
          {
            // ContentType is created without a namespace, as an unprefixed attribute.
            XmlAttribute R_ContentType = WriteManifestDoc.CreateAttribute("ContentType");
            R_ContentType.Value = Item.ContentType; R_Subnode1.Attributes.Append(R_ContentType);
          }

          // The uap4 namespace is looked up per attribute and registered only when an item carries
          // a uap4 attribute. After the first registration, FindByUrl finds it and nothing is
          // added again.
          if (Item.Uap4_ShellNewFileName != null)
          {


            NameSpace SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);

            if (SpecUap4 == null)
            {
              NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
              SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            }


            XmlAttribute R_Uap4_ShellNewFileName = WriteManifestDoc.CreateAttribute(SpecUap4.Key, "ShellNewFileName", SpecUap4.Value);
            R_Uap4_ShellNewFileName.Value = Item.Uap4_ShellNewFileName;
            R_Subnode1.Attributes.Append(R_Uap4_ShellNewFileName);
          }

          if (Item.Uap4_ShellNewDisplayName != null)
          {
            NameSpace SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            if (SpecUap4 == null)
            {
              NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
              SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            }

            XmlAttribute R_Uap4_ShellNewDisplayName = WriteManifestDoc.CreateAttribute(SpecUap4.Key, "ShellNewDisplayName", SpecUap4.Value);
            R_Uap4_ShellNewDisplayName.Value = Item.Uap4_ShellNewDisplayName;
            R_Subnode1.Attributes.Append(R_Uap4_ShellNewDisplayName);
          }

          // Uap10 attributes on a plain FileType are written under the uap10 prefix, while the
          // element itself stays in uap.
          if (Item.Uap10_PerceivedType != null)
          {
            NameSpace SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            if (SpecUap10 == null)
            {
              NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
              SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            }

            XmlAttribute R_PerceivedType = WriteManifestDoc.CreateAttribute(SpecUap10.Key, "PerceivedType", SpecUap10.Value);
            R_PerceivedType.Value = Item.Uap10_PerceivedType;
            R_Subnode1.Attributes.Append(R_PerceivedType);

          }

          if (Item.Uap10_ShellNewCommandParameters != null)
          {
            NameSpace SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            if (SpecUap10 == null)
            {
              NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
              SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
            }

            XmlAttribute R_ShellNewCommandParameters = WriteManifestDoc.CreateAttribute(SpecUap10.Key, "ShellNewCommandParameters", SpecUap10.Value);
            R_ShellNewCommandParameters.Value = Item.Uap10_ShellNewCommandParameters;
            R_Subnode1.Attributes.Append(R_ShellNewCommandParameters);

          }


          // Each finished FileType is appended in list order, which is the order in which the
          // items were parsed.
          ResultNode.AppendChild(R_Subnode1);
        }
      }

      // The uap10 namespace is resolved once before the loop. Only a null list skips this block,
      // so the namespace is registered even when the list holds no items.
      if (this.Uap10_FileTypes != null)
      {
        NameSpace SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
        if (SpecUap10 == null)
        {
          NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
          SpecUap10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
        }

        // These elements carry the uap10 namespace on the element itself, so the uap10 attributes
        // below reuse SpecUap10 without another lookup.
        foreach (Uap10.FileType Item in this.Uap10_FileTypes)
        {
          // Create Uap10:FileType 
          XmlNode R_Subnode1 = WriteManifestDoc.CreateNode(XmlNodeType.Element, SpecUap10.Key, "FileType", SpecUap10.Value);

          if (Item.FileTypeValue != null)
          {
            // Create Inner Value
            R_Subnode1.InnerText = Item.FileTypeValue;
          }

          if (Item.ContentType != null)
          {
            // Create ContentType Attribute
            XmlAttribute R_Subnode1_ContentType = WriteManifestDoc.CreateAttribute("ContentType");
            R_Subnode1_ContentType.Value = Item.ContentType;
            R_Subnode1.Attributes.Append(R_Subnode1_ContentType);
          }

          // uap4 attributes still resolve their namespace lazily per item, as in the plain list.
          if (Item.Uap4_ShellNewFileName != null)
          {
            NameSpace SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            if (SpecUap4 == null)
            {
              NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
              SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            }

            XmlAttribute R_Uap4_ShellNewFileName = WriteManifestDoc.CreateAttribute(SpecUap4.Key, "ShellNewFileName", SpecUap4.Value);
            R_Uap4_ShellNewFileName.Value = Item.Uap4_ShellNewFileName;
            R_Subnode1.Attributes.Append(R_Uap4_ShellNewFileName);
          }

          if (Item.Uap4_ShellNewDisplayName != null)
          {
            NameSpace SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            if (SpecUap4 == null)
            {
              NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
              SpecUap4 = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
            }

            XmlAttribute R_Uap4_ShellNewDisplayName = WriteManifestDoc.CreateAttribute(SpecUap4.Key, "ShellNewDisplayName", SpecUap4.Value);
            R_Uap4_ShellNewDisplayName.Value = Item.Uap4_ShellNewDisplayName;
            R_Subnode1.Attributes.Append(R_Uap4_ShellNewDisplayName);
          }


          if (Item.Uap10_PerceivedType != null)
          {
            XmlAttribute R_Uap10_PerceivedType = WriteManifestDoc.CreateAttribute(SpecUap10.Key, "PerceivedType", SpecUap10.Value);
            R_Uap10_PerceivedType.Value = Item.Uap10_PerceivedType;
            R_Subnode1.Attributes.Append(R_Uap10_PerceivedType);
          }

          if (Item.Uap10_ShellNewCommandParameters != null)
          { 
            XmlAttribute R_Uap10_ShellNewCommandParameters = WriteManifestDoc.CreateAttribute(SpecUap10.Key, "ShellNewCommandParameters", SpecUap10.Value);
            R_Uap10_ShellNewCommandParameters.Value = Item.Uap10_ShellNewCommandParameters;
            R_Subnode1.Attributes.Append(R_Uap10_ShellNewCommandParameters);
          }

          ResultNode.AppendChild(R_Subnode1);
        }
      }


      // Comments are appended after all FileType children, so their original position among the
      // children is not kept.
      if (XmlCommentList != null)
      {
        foreach (string Comment in XmlCommentList)
        {
          XmlComment R_Comment = WriteManifestDoc.CreateComment(Comment);
          ResultNode.AppendChild(R_Comment);
        }
      }

      return ResultNode;
    }


    /// <summary>
    /// Sets this class instance to reflect the XmlNode.
    /// </summary>
    /// <param name="node">Xml Node to be parsed to set this class instance</param>
    private void ReadInXmlNodeData(XmlNode node)
    {
      string UNS = null;


      // Element Attributes
      foreach (XmlAttribute attribute in node.Attributes)
      {
        try
        {
          // No attribute is accepted here: each one is reported as unknown and flags the entry,
          // and none is stored.
          UNS = attribute.Name.Trim_NS();

          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
        }
        catch (Exception e)
        {
          // An exception on one attribute is logged, and the loop continues with the next
          // attribute.
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }


      // Sub Elements
      foreach (XmlNode Element in node.ChildNodes)
      {
        try
        {
          string[] NameSegments;
          // The prefixes come from each namespace's declaration and are compared with the
          // lower-cased prefix of the child's full name.
          string UAP_Prefix = DeclareNameSpace.prefix;
          string UAP10_Prefix = Uap10.DeclareNameSpace.prefix;


          // The case is chosen on the trimmed name; the FileType case then splits the full
          // Element.Name to find its prefix.
          switch (Element.Name.Trim_NS())
          {

            case "#comment":
              XmlCommentList.Add(Statics.StaticClass.FormatComment(Element.InnerText));
              break;


            case "FileType":
              // We need to figure out what NAMESPACE it exists in.
              NameSegments = Element.Name.Split(':');
              // Exactly two segments means a prefixed name; for example, uap10:FileType splits
              // into uap10 and FileType, and only the first segment is compared.
              if (NameSegments.Count() == 2)
              {
                // Check for either UAP or UAP10 namespace
                if (NameSegments[0].ToLower().Equals(UAP_Prefix))
                {
                  // The child parses itself. If it reports a bad entry, it is logged and dropped,
                  // so a bad FileType is never added to the list.
                  FileType R = new FileType(Element);
                  if (R.IsBadEntry)
                  {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Element.Name, Element.Value);
                  }
                  else
                  {
                    FileTypes.Add(R);
                  }
                }
                else if (NameSegments[0].ToLower().Equals(UAP10_Prefix))
                {
                  // The prefix matched the Uap10 declaration, so the child is parsed as a
                  // Uap10.FileType and kept in the separate list that CreateNode writes under
                  // uap10.
                  Uap10.FileType R = new Uap10.FileType(Element);
                  if (R.IsBadEntry)
                  {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Element.Name, Element.Value);
                  }
                  else
                  {
                    Uap10_FileTypes.Add(R);
                  }
                }
                else
                {
                  // A prefixed FileType in any other namespace is rejected as unknown and is not
                  // parsed.
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Element.Name);
                }

              }
              else
              {
                // Any name that does not split into exactly two parts, such as a bare FileType, is
                // treated as a plain uap FileType.
                FileType R = new FileType(Element);
                if (R.IsBadEntry)
                {
                  IsBadEntry = true;
                  RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, Element.Name, Element.Value);
                }
                else
                {
                  FileTypes.Add(R);
                }
              }

              break;

            default:
              // Children other than comments and FileType are logged as unknown and skipped.
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Element.Name);
              break;
          }

        }
        catch (Exception e)
        {
          // An exception while handling one child is logged, and the remaining children are still
          // read.
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }

      // Check for valid required
      if (!VerifyRequirements())
      {
        IsBadEntry = true;
        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
      }
    }

    /// <summary>
    /// Returns TRUE if all required fields are not null
    /// </summary>
    /// <returns></returns>
    private bool VerifyRequirements()
    {
      // Nothing is requried
      return true;
    }
  }
}
