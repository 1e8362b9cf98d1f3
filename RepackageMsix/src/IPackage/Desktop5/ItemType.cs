/*
 * Models an ItemType element: a Type attribute checked by the Desktop5 file-type validator, a list
 * of Verb children, and XML comments. Parsing fills Type from the attribute and builds an
 * ItemType_Verb for each Verb child. A verb is kept only when it parsed cleanly and the list holds
 * fewer than 10000. Problems set IsBadEntry and are logged rather than thrown. CreateNode emits
 * the element under the desktop5 namespace with Type first, then each verb's node, then the
 * comments. Clsid queries are forwarded to the verbs, which hold the Clsid values.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop5
{
   public class ItemType
   {
      #region Class Members
      /// <summary>
      /// Set by failed checks on this element and by any verb that parses as bad, even though such
      /// a verb is not kept.
      /// </summary>
      public bool IsBadEntry = false;
      private string _Type;
      public string Type
      {
         get
         {
            return _Type;
         }
         // Statics here resolves to the Desktop5 class in this namespace. A refused non-null value
         // leaves Type unchanged, and the parser detects that by comparing afterwards.
         set
         {
            if (value == null)
            {
               _Type = value;
            }
            else if (Statics.Validate_FileTypeOrStarWithDirectory_String(value) == true)
            {
               _Type = value;
            }
         }
      }
      public List<string> XmlCommentList { get; set; } = new List<string>();
      public List<ItemType_Verb> ItemType_VerbList { get; set; } = new List<ItemType_Verb>();
      #endregion Class Members

      public ItemType(XmlNode node) : base()
      {
         Clear();
         if (node != null)
         {
            ReadInXmlNodeData(node);
         }
      }

      #region Common Functions
      public void Clear()
      {
         IsBadEntry = false;
         XmlCommentList.Clear();
         Type = null;
         ItemType_VerbList.Clear();
      }
      public ItemType DeepClone()
      {
         // The null argument skips parsing. Type is copied and each verb is deep-cloned, while
         // comments and IsBadEntry keep Clear's defaults.
         ItemType ItemTypeClone = new ItemType(null);

         if (_Type != null) { ItemTypeClone.Type = (string)_Type.Clone(); }
         foreach (ItemType_Verb Verb in ItemType_VerbList) { ItemTypeClone.ItemType_VerbList.Add(Verb.DeepClone()); }
         return (ItemTypeClone);
      }

      /// <summary>
      /// Returns true at the first verb whose Clsid matches; an ItemType with no verbs returns
      /// false.
      /// </summary>
      public bool HasClsidReference(string clsid)
      {
         foreach (ItemType_Verb verb in ItemType_VerbList)
         {
            if (verb.HasClsidReference(clsid) == true)
            {
               return (true);
            }
         }
         return (false);
      }
      /// <summary>
      /// ItemType_Verb.HasClsidDefinition returns false for any input, so this does too.
      /// </summary>
      public bool HasClsidDefinition(string clsid)
      {
         foreach (ItemType_Verb verb in ItemType_VerbList)
         {
            if (verb.HasClsidDefinition(clsid) == true)
            {
               return (true);
            }
         }
         return (false);
      }
      #endregion Common Functions

      #region Serialization
      public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
      {
         // Finds the desktop5 namespace by URI and registers its prefix and URI if missing. The
         // verbs written below reuse that entry.
         NameSpace NS_Desktop5 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop5 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop5 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }

         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop5.Key, "ItemType", NS_Desktop5.Value);
         if (Type != null)
         {
            XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Type");
            xmlAttribute.Value = Type;
            xmlNode.Attributes.Append(xmlAttribute);
         }
         // Verbs are emitted before the comments, so on output the comments always follow the verb
         // elements.
         foreach (ItemType_Verb Verb in ItemType_VerbList)
         {
            XmlNode xmlEntry = Verb.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
            xmlNode.AppendChild(xmlEntry);
         }
         if (XmlCommentList != null)
         {
            foreach (string CommentEntry in XmlCommentList)
            {
               XmlComment xmlComment = WriteManifestDoc.CreateComment(CommentEntry);
               xmlNode.AppendChild(xmlComment);
            }
         }
         return (xmlNode);
      }

      private void ReadInXmlNodeData(XmlNode node)
      {
         foreach (XmlAttribute xmlAttribute in node.Attributes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlAttribute.Name))
               {
                  case "Type":
                     // Example: "Directory" passes the validator and is stored. A value longer
                     // than 64 characters is refused, so Type stays null, the comparison fails and
                     // a bad value is logged. VerifyRequirements then also logs missing
                     // requirements.
                     Type = xmlAttribute.Value;
                     if (xmlAttribute.Value.Equals(Type) == false)
                     {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlAttribute.Name, xmlAttribute.Value);
                     }
                     break;
                  default:
                     IsBadEntry = true;
                     RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(xmlAttribute.Name, xmlAttribute.Value, node.Name);
                     break;
               }
            }
            catch (Exception e)
            {
               IsBadEntry = true;
               RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
            }
         }

         foreach (XmlNode xmlNode in node.ChildNodes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlNode.Name))
               {
                  case "#comment":
                     XmlCommentList.Add(StaticClass.FormatComment(xmlNode.InnerText));
                     break;
                  case "Verb":
                     {
                        // The verb parses itself and logs its own problems. If it reports bad, it
                        // is logged again here with its inner XML and dropped.
                        ItemType_Verb VerbEntry = new ItemType_Verb(xmlNode);
                        if (VerbEntry.IsBadEntry == true)
                        {
                           IsBadEntry = true;
                           RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                        }
                        else if (ItemType_VerbList.Count() >= 10000)
                        {
                           IsBadEntry = true;
                           RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                        }
                        else
                        {
                           ItemType_VerbList.Add(VerbEntry);
                        }
                        break;
                     }
                  default:
                     IsBadEntry = true;
                     RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmlNode.Name);
                     break;
               }
            }
            catch (Exception e)
            {
               // An exception on one child is logged and parsing continues with the next child.
               this.IsBadEntry = true;
               RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
            }
         }

         if (VerifyRequirements() == false)
         {
            this.IsBadEntry = true;
            RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
         }
      }

      /// <summary>
      /// Only Type is required; an ItemType with no verbs still passes.
      /// </summary>
      private bool VerifyRequirements()
      {
         if (Type == null) { return (false); }
         return (true);
      }
      #endregion Serialization
   }
}
