/*
 * Models one DesktopIconOverlayHandler element, which holds a GUID-checked Clsid and any XML
 * comments. DesktopIconOverlayHandlers builds these by passing each matching child node to the
 * constructor, which clears state and then parses. Parsing logs every problem and sets IsBadEntry
 * instead of throwing; the container checks that flag to decide whether to keep the handler.
 * CreateNode emits the element under the desktop4 namespace and adds the namespace to the
 * definitions if it is missing. HasClsidReference compares Clsid without regard to case;
 * HasClsidDefinition returns false for any input.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Desktop4
{
   public class DesktopIconOverlayHandler
   {
      #region Class Members
      /// <summary>
      /// The container reads this right after construction. A true value causes the handler to be
      /// dropped.
      /// </summary>
      public bool IsBadEntry = false;
      private string _Clsid;
      public string Clsid
      {
         get
         {
            return _Clsid;
         }
         // A rejected non-null value leaves _Clsid unchanged. During parsing that value is null,
         // because Clear runs first.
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

      public DesktopIconOverlayHandler(XmlNode node) : base()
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
      public DesktopIconOverlayHandler DeepClone()
      {
         // The null argument skips parsing. The clone gets only the Clsid copy, while its comments
         // and IsBadEntry keep Clear's defaults.
         DesktopIconOverlayHandler DesktopIconOverlayHandlerClone = new DesktopIconOverlayHandler(null);

         if (_Clsid != null) { DesktopIconOverlayHandlerClone.Clsid = (string)_Clsid.Clone(); }
         return (DesktopIconOverlayHandlerClone);
      }

      public bool HasClsidReference(string clsid)
      {
         // Lower-casing both strings makes the match ignore letter case.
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
         // Looks the namespace up by URI and registers the desktop4 prefix and URI on first use,
         // so repeated writes reuse one entry.
         NameSpace NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop4 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }
         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop4.Key, "DesktopIconOverlayHandler", NS_Desktop4.Value);
         // The attribute is omitted when Clsid is null, so an unset handler still produces an
         // element.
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
         // Each attribute runs in its own try block, so one failure is logged and does not stop
         // the others from being read.
         foreach (XmlAttribute xmlAttribute in node.Attributes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlAttribute.Name))
               {
                  case "Clsid":
                     // Example: a non-GUID value is refused, Clsid stays null, the comparison
                     // below is false and a bad value is logged. VerifyRequirements then logs
                     // missing requirements too.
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
               // Only comment children are accepted, matched by their raw name. Any element child
               // flags the handler as bad.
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
      /// A handler is complete only when Clsid is set.
      /// </summary>
      private bool VerifyRequirements()
      {
         if (Clsid == null) { return (false); }
         return (true);
      }
      #endregion Serialization
   }
}
