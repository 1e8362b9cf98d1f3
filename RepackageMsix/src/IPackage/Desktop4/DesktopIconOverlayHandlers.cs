/*
 * Models the DesktopIconOverlayHandlers container: a list of DesktopIconOverlayHandler entries
 * plus XML comments. Parsing builds one handler per matching child. A handler is kept only if it
 * parsed cleanly and fewer than 10000 are already held. Any rejected child, unknown attribute or
 * element, or exception sets IsBadEntry and is logged. CreateNode writes the container under the
 * desktop4 namespace, with each handler's own CreateNode output as a child and the comments after
 * them. HasClsidReference and HasClsidDefinition answer by asking each held handler in turn.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop4
{
   public class DesktopIconOverlayHandlers
   {
      #region Class Members
      /// <summary>
      /// Set by the container's own checks, and also whenever a child handler comes back bad, even
      /// though that child is then discarded.
      /// </summary>
      public bool IsBadEntry = false;
      public List<string> XmlCommentList { get; set; } = new List<string>();
      public List<DesktopIconOverlayHandler> DesktopIconOverlayHandlerList { get; set; } = new List<DesktopIconOverlayHandler>();
      #endregion Class Members

      public DesktopIconOverlayHandlers(XmlNode node) : base()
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
         DesktopIconOverlayHandlerList.Clear();
      }
      public DesktopIconOverlayHandlers DeepClone()
      {
         // The clone starts empty through the null constructor and receives a deep clone of every
         // handler. The container's comments and IsBadEntry stay at their defaults.
         DesktopIconOverlayHandlers DesktopIconOverlayHandlersClone = new DesktopIconOverlayHandlers(null);

         foreach (DesktopIconOverlayHandler DesktopIconOverlayHandlerEntry in DesktopIconOverlayHandlerList) { DesktopIconOverlayHandlersClone.DesktopIconOverlayHandlerList.Add(DesktopIconOverlayHandlerEntry.DeepClone()); }
         return (DesktopIconOverlayHandlersClone);
      }

      /// <summary>
      /// Returns true at the first handler whose Clsid matches; an empty list gives false.
      /// </summary>
      public bool HasClsidReference(string clsid)
      {
         foreach (DesktopIconOverlayHandler Handler in DesktopIconOverlayHandlerList)
         {
            if (Handler.HasClsidReference(clsid) == true) { return (true); }
         }
         return (false);
      }
      /// <summary>
      /// Each handler's HasClsidDefinition returns false, so this also returns false for any input.
      /// </summary>
      public bool HasClsidDefinition(string clsid)
      {
         foreach (DesktopIconOverlayHandler Handler in DesktopIconOverlayHandlerList)
         {
            if (Handler.HasClsidDefinition(clsid) == true) { return (true); }
         }
         return (false);
      }
      #endregion Common Functions

      #region Serialization
      public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
      {
         // Finds the desktop4 namespace by URI and registers it if absent, so the child handlers'
         // own lookups find the same entry.
         NameSpace NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop4 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop4 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }
         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop4.Key, "DesktopIconOverlayHandlers", NS_Desktop4.Value);
         if (DesktopIconOverlayHandlerList != null)
         {
            // Handlers are written in list order, before any comments.
            foreach (DesktopIconOverlayHandler DesktopIconOverlayHandlerEntry in DesktopIconOverlayHandlerList)
            {
               XmlNode xmlEntry = DesktopIconOverlayHandlerEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
               xmlNode.AppendChild(xmlEntry);
            }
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
               // This element defines no attributes, so every attribute reaches the default case
               // and is logged as unknown.
               switch (GeneralTypes.Statics.Trim_NS(xmlAttribute.Name))
               {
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
                  case "DesktopIconOverlayHandler":
                     {
                        // The child constructor parses the node and logs its own problems. If the
                        // child is bad, a second BadValue entry with its inner text is logged here
                        // and the child is not kept.
                        DesktopIconOverlayHandler DesktopIconOverlayHandlerEntry = new DesktopIconOverlayHandler(xmlNode);
                        if (DesktopIconOverlayHandlerEntry.IsBadEntry == true)
                        {
                           IsBadEntry = true;
                           RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                        }
                        else if (DesktopIconOverlayHandlerList.Count() >= 10000)
                        {
                           IsBadEntry = true;
                           RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, @"Too many entries.");
                        }
                        else
                        {
                           DesktopIconOverlayHandlerList.Add(DesktopIconOverlayHandlerEntry);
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
      /// An empty list passes; only a count above 10000 fails.
      /// </summary>
      private bool VerifyRequirements()
      {
         if (DesktopIconOverlayHandlerList.Count > 10000) { return (false); }
         return (true);
      }
      #endregion Serialization
   }
}
