/*
 * Models a Verb child of ItemType with two required attributes: Id, checked by the verb-id
 * validator, and Clsid, checked as a GUID. Both setters drop values that fail their check. The
 * parser spots this by comparing each attribute's text with the property afterwards, then sets
 * IsBadEntry and logs instead of throwing. CreateNode writes the element under the desktop5
 * namespace with Id before Clsid, followed by any comments. ItemType finds verbs by Clsid through
 * HasClsidReference; HasClsidDefinition returns false for any input.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop5
{
   public class ItemType_Verb
   {
      #region Class Members
      /// <summary>
      /// ItemType reads this after construction to decide whether to keep the verb.
      /// </summary>
      public bool IsBadEntry = false;
      private string _Id;
      public string Id
      {
         get
         {
            return _Id;
         }
         // Null always clears Id. A failing non-null value leaves the old value, which during
         // parsing is null because Clear ran first.
         set
         {
            if (value == null)
            {
               _Id = value;
            }
            else if (GeneralTypes.Statics.Validate_FileTypeAssociationSupportedVerbId_String(value) == true)
            {
               _Id = value;
            }
         }
      }
      private string _Clsid;
      public string Clsid
      {
         get
         {
            return _Clsid;
         }
         // The same rule applies as for Id, but the check is the GUID format.
         set
         {
            if (value == null)
            {
               _Clsid = value;
            }
            else if (GeneralTypes.Statics.Validate_GUID_String(value) == true)
            {
               _Clsid = value;
            }
         }
      }
      public System.Collections.Generic.List<string> XmlCommentList { get; set; } = new System.Collections.Generic.List<string>();
      #endregion Class Members

      public ItemType_Verb(XmlNode node) : base()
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
         Id = null;
         Clsid = null;
      }
      public ItemType_Verb DeepClone()
      {
         // The null argument skips parsing, so the clone gets only Id and Clsid. Its comments and
         // IsBadEntry stay as Clear leaves them.
         ItemType_Verb ItemType_VerbClone = new ItemType_Verb(null);

         if (_Id != null) { ItemType_VerbClone.Id = (string)_Id.Clone(); }
         if (_Clsid != null) { ItemType_VerbClone.Clsid = (string)_Clsid.Clone(); }
         return (ItemType_VerbClone);
      }

      public bool HasClsidReference(string clsid)
      {
         // Lower-casing both sides makes the Clsid match ignore letter case.
         if (this.Clsid.ToLower().Equals(clsid.ToLower()) == true) { return (true); }
         return (false);
      }
      public bool HasClsidDefinition(string clsid)
      {
         return (false);
      }
      #endregion Common Functions

      #region Serialization
      public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
      {
         // Finds the desktop5 namespace by URI and adds the prefix and URI to the definitions on
         // first use.
         NameSpace NS_Desktop5 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop5 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop5 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }

         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop5.Key, "Verb", NS_Desktop5.Value);
         // Each attribute is written only when set, so a verb missing one of them still produces
         // an element.
         if (Id != null)
         {
            XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Id");
            xmlAttribute.Value = Id;
            xmlNode.Attributes.Append(xmlAttribute);
         }
         if (Clsid != null)
         {
            XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Clsid");
            xmlAttribute.Value = Clsid;
            xmlNode.Attributes.Append(xmlAttribute);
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
               // Attribute names are matched as written, without Trim_NS. Only names spelled
               // exactly Id or Clsid are read; anything else is logged as unknown.
               switch (xmlAttribute.Name)
               {
                  case "Id":
                     // Example: an Id that fails its validator leaves Id null, so the comparison
                     // below fails and a bad value is logged. VerifyRequirements then fails as
                     // well.
                     Id = xmlAttribute.Value;
                     if (xmlAttribute.Value.Equals(Id) == false)
                     {
                        IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlAttribute.Name, xmlAttribute.Value);
                     }
                     break;
                  case "Clsid":
                     Clsid = xmlAttribute.Value;
                     if (xmlAttribute.Value.Equals(Clsid) == false)
                     {
                        IsBadEntry = true;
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
               // Only comment children are accepted. Any element child flags the verb as bad.
               switch (xmlNode.Name)
               {
                  case "#comment":
                     XmlCommentList.Add(StaticClass.FormatComment(xmlNode.InnerText));
                     break;
                  default:
                     IsBadEntry = true;
                     RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, xmlNode.Name);
                     break;
               }
            }
            catch (Exception e)
            {
               IsBadEntry = true;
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
      /// A verb is complete only when both Id and Clsid are set.
      /// </summary>
      private bool VerifyRequirements()
      {
         if ((Id == null) || (Clsid == null)) { return (false); }
         return (true);
      }
      #endregion Serialization
   }
}
