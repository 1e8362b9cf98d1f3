/*
 * Models one uap FileType manifest entry: reads it from an XmlNode, holds its values, and writes
 * it back as a new element. The constructor clears all state and then parses the node's attributes
 * and inner text. Each value goes through a property setter that stores it only if a Statics
 * validator accepts it. The parser reads the value back to see whether it was refused, then sets
 * IsBadEntry and logs an event. The file type value can come from a Value attribute or from inner
 * text, and _FileTypeIsParameter records which, so CreateNode writes it back the same way.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
    using GeneralTypes;
	public class FileType
  {
    /// <summary>
    /// Set to true during parsing when an attribute is unknown, has the wrong prefix, or is refused
    /// by validation, or when the requirement check fails; this class only resets it and never
    /// reads it.
    /// </summary>
    public bool IsBadEntry = false;

    /// <summary>
    /// Each string becomes an XML comment child of the element built by CreateNode; this class only
    /// clears the list.
    /// </summary>
    public List<string> XmlCommentList { get; set; } = new List<string>();

    private string _ContentType = null;
    /// <summary>
    /// True means the value came from a Value attribute and false means it came from inner text.
    /// Null means the source is not known, and CreateNode then writes no value at all.
    /// </summary>
    private bool? _FileTypeIsParameter = null;
    private string _FileTypeValue = null;

    private string _Uap4_ShellNewFileName = null;
    private string _Uap4_ShellNewDisplayName = null;

    private string _Uap10_PerceivedType = null;
    private string _Uap10_ShellNewCommandParameters = null;

    /// <summary>
    /// A null value clears the field without validation; a non-null value is stored only if
    /// Statics.Validate_FileType_String accepts it, otherwise the previous value stays and no error
    /// is raised.
    /// </summary>
    public string FileTypeValue
    {
      get
      {
        return _FileTypeValue;
      }
      set
      {
        if (value == null)
        {
          _FileTypeValue = null;
          return;
        }
        if(Statics.Validate_FileType_String(value))
        {
          _FileTypeValue = value;
        }
      }
    }

    /// <summary>
    /// Same pattern as FileTypeValue: a refused value leaves the field unchanged, so callers detect
    /// rejection by reading the property back.
    /// </summary>
    public string ContentType
    {
      get
      {
        return _ContentType;
      }
      set
      {
        if (value == null)
        {
          _ContentType = null;
          return;
        }
        if (Statics.Validate_ContentType_String(value))
        {
          _ContentType = value;
        }
      }
    }

    public string Uap4_ShellNewFileName
    {
      get
      {
        return _Uap4_ShellNewFileName;
      }
      set
      {
        if (value == null)
        {
          _Uap4_ShellNewFileName = null;
          return;
        }
        if (Statics.Validate_FileName_String(value))
        {
          _Uap4_ShellNewFileName = value;
        }
      }
    }

    public string Uap4_ShellNewDisplayName
    {
      get
      {
        return _Uap4_ShellNewDisplayName;
      }
      set
      {
        if (value == null)
        {
          _Uap4_ShellNewDisplayName = null;
          return;
        }
        if (Statics.Validate_Description_String(value))
        {
          _Uap4_ShellNewDisplayName = value;
        }
      }
    }

    /// <summary>
    /// Validated with Statics.Validate_EntryPoint_String; a refused value keeps the previous value.
    /// </summary>
    public string Uap10_PerceivedType
    {
      get
      {
        return _Uap10_PerceivedType;
      }
      set
      {
        if (value == null)
        {
          _Uap10_PerceivedType = null;
          return;
        }
        if (Statics.Validate_EntryPoint_String(value))
        {
          _Uap10_PerceivedType = value;
        }
      }
    }

    public string Uap10_ShellNewCommandParameters
    {
      get
      {
        return _Uap10_ShellNewCommandParameters;
      }
      set
      {
        if (value == null)
        {
          _Uap10_ShellNewCommandParameters = null;
          return;
        }
        if (Statics.Validate_Parameters_String(value))
        {
          _Uap10_ShellNewCommandParameters = value;
        }
      }
    }

    /// <summary>
    /// Clear runs first so every field starts at its default; a null node yields an empty instance,
    /// which DeepClone relies on to skip parsing.
    /// </summary>
    public FileType(XmlNode node)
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

      _ContentType = null;
      _FileTypeIsParameter = null;
      // Assigning null through the setters takes their null branch, so no validator runs here.
      FileTypeValue = null;
      Uap4_ShellNewFileName = null;
      Uap4_ShellNewDisplayName = null;
      Uap10_PerceivedType = null;
      Uap10_ShellNewCommandParameters = null;
    }

    public FileType DeepClone()
    {
      FileType Clone = new FileType(null);

      // Values are passed through the clone's setters, so they are validated again. The clone
      // starts with an empty XmlCommentList and IsBadEntry set to false, because neither is
      // copied.
      Clone.ContentType = this._ContentType;
      Clone._FileTypeIsParameter = this._FileTypeIsParameter;
      if (this._FileTypeValue != null)
      {
        Clone.FileTypeValue = (string)(this._FileTypeValue).Clone();
      }
      
      if (this._Uap4_ShellNewFileName != null)
      {
        Clone.Uap4_ShellNewFileName = (string)(this._Uap4_ShellNewFileName).Clone();
      }
      if (this._Uap4_ShellNewDisplayName != null)
      {
        Clone.Uap4_ShellNewDisplayName = (string)(this._Uap4_ShellNewDisplayName).Clone();
      }

      if (this._Uap10_PerceivedType != null)
      {
        Clone.Uap10_PerceivedType = (string)(this._Uap10_PerceivedType).Clone();
      }
      if (this._Uap10_ShellNewCommandParameters != null)
      {
        Clone.Uap10_ShellNewCommandParameters = (string)(this._Uap10_ShellNewCommandParameters).Clone();
      }

      return Clone;
    }

    public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
    {
      // Namespaces are matched by URI, so an entry already in the list keeps its existing prefix.
      // Only when it is missing is it added under "uap" and looked up again, which yields the
      // prefix used for the element.
      NameSpace FoundNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      if (FoundNameSpace == null)
      {
        NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
        FoundNameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
      }

      // Key is used as the prefix and Value as the namespace URI of the new element.
      XmlNode FileTypeNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, FoundNameSpace.Key, "FileType", FoundNameSpace.Value);

      // Find NameSpaces block.
      NameSpace uap4NS = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
      // uap4 and uap10 are added to the shared list even when this entry has none of their
      // attributes, so every call can change NameSpaceDefinitions.
      if (uap4NS == null)
      {
        NameSpaceDefinitions.AddToList("uap4", Uap4.DeclareNameSpace.uri);
        uap4NS = NameSpaceDefinitions.FindByUrl(Uap4.DeclareNameSpace.uri);
      }

      NameSpace uap10NS = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
      if (uap10NS == null)
      {
        NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
        uap10NS = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
      }

      if (this._ContentType != null)
      {
        // ContentType is created without a namespace, so it is written as an unqualified
        // attribute.
        XmlAttribute attr = WriteManifestDoc.CreateAttribute("ContentType");
        attr.Value = this._ContentType;
        FileTypeNode.Attributes.Append(attr);
      }

      // FileType has 2 parts.
      // One is attribute, one is inner text, but only one can be used. So this sets part 1.
      if (_FileTypeIsParameter == true && FileTypeValue != null)
      {
        // Use XML attribute method.
        XmlAttribute attr = WriteManifestDoc.CreateAttribute("Value");
        attr.Value = this.FileTypeValue;
        FileTypeNode.Attributes.Append(attr);
      }

      // When _FileTypeIsParameter is null, for example on an instance built with a null node and
      // given a value by the caller, neither branch runs and the value is not written.
      if (_FileTypeIsParameter == false && FileTypeValue != null)
      {
        // Use XML innetext method.
        FileTypeNode.InnerText = FileTypeValue;
      }

      if (Uap4_ShellNewFileName != null)
      {
        XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap4NS.Key, "ShellNewFileName", uap4NS.Value);
        attr.Value = this.Uap4_ShellNewFileName;
        FileTypeNode.Attributes.Append(attr);
      }
      if (Uap4_ShellNewDisplayName != null)
      {
        XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap4NS.Key, "ShellNewDisplayName", uap4NS.Value);
        attr.Value = this.Uap4_ShellNewDisplayName;
        FileTypeNode.Attributes.Append(attr);
      }

      if (Uap10_PerceivedType != null)
      {
        XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap10NS.Key, "PerceivedType", uap10NS.Value);
        attr.Value = this.Uap10_PerceivedType;
        FileTypeNode.Attributes.Append(attr);
      }

      if (Uap10_ShellNewCommandParameters != null)
      {
        XmlAttribute attr = WriteManifestDoc.CreateAttribute(uap10NS.Key, "ShellNewCommandParameters", uap10NS.Value);
        attr.Value = this.Uap10_ShellNewCommandParameters;
        FileTypeNode.Attributes.Append(attr);
      }

      // The comments are appended after any inner text set above, so they follow the text inside
      // the element.
      if (XmlCommentList != null)
      {
        foreach (string theComment in XmlCommentList)
        {
          XmlComment comment = WriteManifestDoc.CreateComment(theComment);
          FileTypeNode.AppendChild(comment);
        }
      }

      return FileTypeNode;
    }

    private void ReadInXmlNodeData(XmlNode node)
    {
      // namespace prefix is first part of name and is always ugly.
      string uap4NS = Uap4.DeclareNameSpace.prefix;
      string uap10NS = Uap10.DeclareNameSpace.prefix;

      //
      // Attributes
      //
      foreach (XmlAttribute theAtt in node.Attributes)
      {
        // Trim_NS removes the prefix so the switch matches local names; the prefix is then checked
        // separately for the uap4 and uap10 attributes.
        string AttrName = Statics.Trim_NS(theAtt.Name);
        switch (AttrName)
        {
          case "ContentType":
            this.ContentType = theAtt.Value;
            // Because the setter keeps the old value on rejection, a mismatch between the raw text
            // and the stored value means the validator refused it.
            if (!theAtt.Value.Equals(ContentType))
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, theAtt.Name, theAtt.Value);
            }
            break;
          case "Value":
            this.FileTypeValue = theAtt.Value;
            if (!theAtt.Value.Equals(FileTypeValue))
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, theAtt.Name, theAtt.Value);
            }
            else
            {
              // The attribute source is recorded only after the value has been accepted.
              _FileTypeIsParameter = true;
            }
            
          break;
          case "ShellNewFileName":
            // The lowercased qualified name must start with the declared uap4 prefix and a colon;
            // the same local name with any other prefix, or none, goes to the else branch as an
            // unknown attribute.
            if (theAtt.Name.ToLower().StartsWith(uap4NS + ":"))
            {
              this.Uap4_ShellNewFileName = theAtt.Value;
              if (!theAtt.Value.Equals(Uap4_ShellNewFileName))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
              }
            }
            else
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
            }
            break;
          case "ShellNewDisplayName":
            if (theAtt.Name.ToLower().StartsWith(uap4NS + ":"))
            {
              this.Uap4_ShellNewDisplayName = theAtt.Value;
              if (!theAtt.Value.Equals(Uap4_ShellNewDisplayName))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
              }
            }
            else
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
            }
            break;
          case "PerceivedType":
            // Same prefix check as above, but against the uap10 prefix.
            if (theAtt.Name.ToLower().StartsWith(uap10NS + ":"))
            {
              this.Uap10_PerceivedType = theAtt.Value;
              if (!theAtt.Value.Equals(Uap10_PerceivedType))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
              }
            }
            else
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
            }
            break;
          case "ShellNewCommandParameters":
            if (theAtt.Name.ToLower().StartsWith(uap10NS + ":"))
            {
              this.Uap10_ShellNewCommandParameters = theAtt.Value;
              if (!theAtt.Value.Equals(Uap10_ShellNewCommandParameters))
              {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
              }
            }
            else
            {
              IsBadEntry = true;
              RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
            }

            break;
          // Any attribute name not listed above marks the entry bad but does not stop parsing of
          // the remaining attributes.
          default:
            IsBadEntry = true;
            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(theAtt.Name, theAtt.Value, node.Name);
            break;
        }
      }

      // We prefer the attribute method, however, some people might put it in the XML field
      // and this isn't always an error.
      if (FileTypeValue == null)
      {
        // This fallback runs only when no Value attribute was accepted, so a refused Value
        // attribute also leads here and inner text can then supply the value.
        try
        {
          string NewValue = node.InnerText;
          this.FileTypeValue = NewValue;
          if (!NewValue.Equals(FileTypeValue))
          {
            IsBadEntry = true;
            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, node.Name, node.InnerText);
          }
          // The source is set to inner text even when the setter refused the text, leaving
          // FileTypeValue null with the flag set to false.
          _FileTypeIsParameter = false;
        }
        catch(Exception e)
        {
          IsBadEntry = true;
          RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
        }
      }
      
      // Check requirements and do it last so all possibilities have been checked.
      if (!VerifyRequirements())
      {
        // Runs after both value sources have been tried, so the entry is reported as missing a
        // requirement only if neither gave an accepted value.
        IsBadEntry = true;
        RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
      }
    }

    /// <summary>
    /// The only requirement is a non-null FileTypeValue; ContentType and the uap4 and uap10
    /// attributes are optional.
    /// </summary>
    private bool VerifyRequirements()
    {
      if(FileTypeValue == null)
      {
        return false;
      }

      return true;
    }
  }
}
