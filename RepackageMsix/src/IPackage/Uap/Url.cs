using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap
{
  /// <summary>
  /// Specifies the web address of the app website.
  /// </summary>
  public class Url
  {
    public bool IsBadEntry = false;

    private string _Value;
    public string Value
    {
      get
      {
        return _Value;
      }
      set
      {
        // A web address that fails validation is ignored, and the previous value is kept.
        if (value == null || GeneralTypes.Statics.Validate_WebAccountProviderUrl_String(value))
        {
          _Value = value;
        }
      }
    }


    /// <summary>
    /// List of comments found while parsing xml.
    /// </summary>
    public List<string> XmlCommentList { get; set; } = new List<string>();



    /// <summary>
    /// Resets this to a known state, Do not allow NULLs
    /// </summary>
    public void Clear()
    {
      IsBadEntry = false;

      XmlCommentList.Clear();
      Value = null;
    }


    /// <summary>
    /// Full Deep copy of this class instance
    /// </summary>
    public Url DeepClone()
    {
      Url R = new Url(null);

      if (this._Value != null)
      {
        // Only Value is copied. Comments are not.
        R.Value = (string)this._Value.Clone();

      }

      return R;

    }

    /// <summary>
    /// Constructor
    /// </summary>
    /// <param name="node">The XMLNode item to be parsed, or NULL for default constructor</param>
    public Url(XmlNode node)
    {
      Clear(); // Always ensure a known state

      if (node != null)
      {
        ReadInXmlNodeData(node);
      }

    }

    public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
    {
      NameSpace Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      if (Spec == null)
      {
        NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
        Spec = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      }

      XmlNode ResultNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Spec.Key, "Url", Spec.Value);

      // Value is always written as an attribute, even when it was read from the element's inner
      // text. XmlCommentList is never written, so comments read here are dropped on output.
      if (Value != null)
      {
        XmlAttribute R_Value = WriteManifestDoc.CreateAttribute("Value");
        R_Value.Value = Value;
        ResultNode.Attributes.Append(R_Value);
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
          switch (attribute.Name.Trim_NS())
          {

            // The namespace prefix is trimmed first, so Value is accepted with any prefix.
            case "Value":
              Value = attribute.Value;
              if (!attribute.Value.Equals(Value))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
              }

              break;

            default:
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
              break;
          }
        }
        catch (Exception e)
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }


      // If this entry only consits of an inn String value
      if (this.Value == null)
      {
        // An empty element gives an empty InnerText. Whether that is stored depends on the
        // validator.
        Value = node.InnerText;
        if (!node.InnerText.Equals(Value))
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerText);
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
      // Required
      if (Value == null)
      {
        return false;
      }

      return true;
    }
  }
}
