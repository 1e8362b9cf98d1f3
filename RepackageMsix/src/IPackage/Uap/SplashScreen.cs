/*
 * Holds the attributes of a uap SplashScreen manifest element and converts between them and XML.
 * The constructor clears state and, given a node, parses its attributes and comment children into
 * validated properties. Anything rejected or unknown is logged and sets IsBadEntry. CreateNode
 * writes the properties back as a new element, registering the uap and uap5 namespaces in the
 * shared NameSpaces list the first time each is needed. Property setters silently drop values
 * their validator rejects, and the parser detects this by reading the property back after
 * assigning it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
    using GeneralTypes;
  public class SplashScreen
  {
    /// <summary>
    /// Specifies a splash screen image.
    /// </summary>

    public bool IsBadEntry = false;

    /// <summary>
    /// Stays null when the attribute is absent or its value fails color validation.
    /// </summary>
    private string _BackgroundColor;
    /// <summary>
    /// Optional String[7]
    /// </summary>
    public string BackgroundColor
    {
      get
      {
        return _BackgroundColor;
      }
      set
      {
        // Null is always accepted, so Clear can reset the field. A non-null value that fails
        // Statics.Validate_Color_String is dropped with no exception and the previous value is
        // kept.
        if (value == null || Statics.Validate_Color_String(value))
        {
          _BackgroundColor = value;
        }
      }
    }

    private string _Image;
    /// <summary>
    /// Required String cannot be Empty
    /// </summary>
    public string Image
    {
      get
      {
        return _Image;
      }
      set
      {
        // Same rule as BackgroundColor: a rejected file name leaves _Image unchanged, which
        // ReadInXmlNodeData detects by comparing after the assignment.
        if (value == null || Statics.Validate_ImageFile_String(value))
        {
          _Image = value;
        }
      }
    }

    /// <summary>
    /// Optional
    /// </summary>
    public bool? Uap5_Optional { get; set; } = null;


    /// <summary>
    /// Optional Element
    /// List of comments found while parsing xml.
    /// </summary>
    public List<string> XmlCommentList { get; set; } = new List<string>();



    /// <summary>
    /// Resets this to a known state, Do not allow NULLs
    /// </summary>
    public void Clear()
    {
      IsBadEntry = false;

      // The list is emptied in place rather than replaced, so any holder of the list reference
      // sees it cleared.
      XmlCommentList.Clear();

      // These assignments go through the setters, which always accept null.
      BackgroundColor = null;
      Image = null;
      Uap5_Optional = null;

    }


    /// <summary>
    /// Full Deep copy of this class instance
    /// </summary>
    public SplashScreen DeepClone()
    {
      // Built through the null-node constructor, so the copy starts cleared and only the values
      // set below differ from the defaults.
      SplashScreen R = new SplashScreen(null);

      if (this._BackgroundColor != null)
      {
        R.BackgroundColor = (string)this._BackgroundColor.Clone();

      }
      if (this._Image != null)
      {
        R.Image = (string)this._Image.Clone();

      }

      // bool? is a value type, so plain assignment copies it.
      R.Uap5_Optional = this.Uap5_Optional;


      return R;

    }



    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="node">The XMLNode item to be parsed, or NULL for default constructor</param>
    public SplashScreen(XmlNode node)
    {
      // Clear runs first so parsing starts from null properties; the Image requirement check
      // depends on Image being null unless a valid Image attribute was read.
      Clear(); // Always ensure a known state

      if (node != null)
      {
        ReadInXmlNodeData(node);
      }

    }

    public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
    {
      // Looks up the uap namespace in the shared definitions; when it is absent, registers it
      // under prefix uap and looks it up again, so Spec holds the entry just added.
      NameSpace Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      if (Spec == null)
      {
        NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
        Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      }

      XmlNode ResultNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Spec.Key, "SplashScreen", Spec.Value);

      if (BackgroundColor != null)
      {
        XmlAttribute R_BackgroundColor = WriteManifestDoc.CreateAttribute("BackgroundColor");
        R_BackgroundColor.Value = BackgroundColor;
        ResultNode.Attributes.Append(R_BackgroundColor);
      }

      if (Image != null)
      {
        XmlAttribute R_Image = WriteManifestDoc.CreateAttribute("Image");
        R_Image.Value = Image;
        ResultNode.Attributes.Append(R_Image);
      }

      // Optional is written only when set, and only then is the uap5 namespace looked up or added
      // to the definitions.
      if (Uap5_Optional != null)
      {
        NameSpace SpecUap5 = NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri);
        if (SpecUap5 == null)
        {
          NameSpaceDefinitions.AddToList("uap5", Uap5.DeclareNameSpace.uri);
          SpecUap5 = NameSpaceDefinitions.FindByUrl(Uap5.DeclareNameSpace.uri);
        }

        XmlAttribute R_Uap5_Optional = WriteManifestDoc.CreateAttribute(SpecUap5.Key, "Optional", SpecUap5.Value);
        // bool.ToString gives True or False, and lowering it yields true or false; for example,
        // Uap5_Optional = true writes Optional="true".
        R_Uap5_Optional.Value = Uap5_Optional.ToString().ToLower();
        ResultNode.Attributes.Append(R_Uap5_Optional);
      }



      // Stored comments become child comment nodes of the element, after its attributes.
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
      // Element Attributes
      foreach (XmlAttribute attribute in node.Attributes)
      {
        try
        {
          // Matching uses the full attribute name including any prefix, so Optional is listed once
          // for each accepted prefix spelling; any other prefixed form falls to default.
          switch (attribute.Name)
          {
            case "BackgroundColor":
              // If the setter rejects the value, the property keeps its old value and the
              // comparison below fails; for example, an invalid color string is logged as a bad
              // value.
              BackgroundColor = attribute.Value;
              if (!attribute.Value.Equals(BackgroundColor))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
              }
              break;
            case "Image":
              Image = attribute.Value;
              if (!attribute.Value.Equals(Image))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
              }
              break;
            case "Optional":
            case "uap5:Optional":
            case "Uap5:Optional":
            case "UAP5:Optional":
              Uap5_Optional = attribute.Value.Convert_To_Boolean();
              break;

            default:
              // An unknown attribute marks the entry bad, but parsing continues with the remaining
              // attributes.
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
              break;
          }
        }
        catch (Exception e)
        {
          // An exception on one attribute is logged, and the loop moves on to the next attribute.
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }


      // Sub Elements
      foreach (XmlNode Element in node.ChildNodes)
      {
        try
        {
          // Only children whose trimmed name is #comment are kept; every other child is logged as
          // unknown.
          switch (Element.Name.Trim_NS())
          {
            case "#comment":
              XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(Element.InnerText));
              break;

            default:
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, Element.Name);
              break;
          }
        }
        catch (Exception e)
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }

      // Check for valid required
      if (!VerifyRequirements())
      {
        // Image is required. A missing or rejected Image attribute is logged here, in addition to
        // any bad-value entry logged earlier.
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
      if (Image == null)
      {
        return false;
      }

      return true;
    }
  }
}
