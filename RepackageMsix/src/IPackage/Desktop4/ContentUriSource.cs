/*
 * Models one ContentUriSource manifest element: a single Clsid attribute that must pass the GUID
 * check, plus any XML comments found inside it. The constructor clears state and, when given a
 * node, parses it. Parsing records each problem in IsBadEntry and logs it rather than throwing,
 * then checks that Clsid ended up set. CreateNode writes the element back under the desktop4
 * namespace and registers that namespace the first time it is needed. Containing objects use
 * HasClsidReference to search for a Clsid; HasClsidDefinition returns false for any input.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop4
{
   public class ContentUriSource
   {
      #region Class Members
      /// <summary>
      /// Set when any attribute, child or requirement check fails during parsing. Clear resets it,
      /// and nothing else in this class sets it back to false.
      /// </summary>
      public bool IsBadEntry = false;
      private string _Clsid;
      public string Clsid
      {
         get
         {
            return _Clsid;
         }
         // Null is always accepted. A non-null value that fails the GUID check is dropped and the
         // previous value stays, so callers learn of the rejection only by reading Clsid back.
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
      public List<string> XmlCommentList { get; set; } = new List<string>();
      #endregion Class Members

      public ContentUriSource(XmlNode node) : base()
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
         Clsid = null;
      }
      public ContentUriSource DeepClone()
      {
         // Passing null makes the constructor skip parsing, so the clone starts from Clear's
         // defaults and then receives only the Clsid copy below.
         ContentUriSource ContentUriSourceClone = new ContentUriSource(null);

         if (_Clsid != null) { ContentUriSourceClone.Clsid = (string)_Clsid.Clone(); }
         return (ContentUriSourceClone);
      }

      public bool HasClsidReference(string clsid)
      {
         // Both sides are lower-cased, so "ABC" and "abc" count as the same Clsid.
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
         // The namespace is looked up by URI. If it is not there yet, the desktop4 prefix and URI
         // are registered and looked up again, so every element writer shares one entry.
         NameSpace NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop4 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }
         // Key supplies the element's prefix and Value its namespace URI, matching the
         // XmlDocument.CreateNode parameter order.
         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop4.Key, "ContentUriSource", NS_Desktop4.Value);
         if (Clsid != null)
         {
            XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Clsid");
            xmlAttribute.Value = Clsid;
            xmlNode.Attributes.Append(xmlAttribute);
         }
         if (XmlCommentList != null)
         {
            // Comments are appended as children after the attribute, so on output they always sit
            // inside the element.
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
         // Each attribute has its own try block, so an exception on one is logged and the loop
         // continues with the next.
         foreach (XmlAttribute xmlAttribute in node.Attributes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlAttribute.Name))
               {
                  case "Clsid":
                     // Example: a value that is not a GUID leaves Clsid null, so the Equals test
                     // below fails and a bad value is logged. VerifyRequirements then fails as
                     // well and logs missing requirements.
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
               // Child names are matched as written. Only comments are kept; any element child
               // marks the entry bad.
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
      /// Clsid is the only required attribute.
      /// </summary>
      private bool VerifyRequirements()
      {
         if (Clsid == null) { return (false); }
         return (true);
      }
      #endregion Serialization
   }
}
