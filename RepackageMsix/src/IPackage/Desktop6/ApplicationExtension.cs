/*
 * Models a desktop6 Extension element, adding a required Category attribute and a list of Service
 * children on top of ExtensionBase. Construction calls the overriding Clear, which clears base
 * state first, then this ReadInXmlNodeData, which lets the base parse the node before reading
 * Category and Service children itself. CreateNode writes the element under the desktop6
 * namespace, adds Category, hands the element to the base's AddToCreatedNode, and then appends
 * each service's node. Clsid queries are answered by asking the services.
 */
using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop6
{
   public class ApplicationExtension : ExtensionBase
   {
      #region Class Members
      private string _Category;
      public string Category
      {
         get
         {
            return _Category;
         }
         // A non-null Category that fails the desktop6 category validator is dropped and the
         // previous value is kept. Parsing detects this by comparing afterwards.
         set
         {
            if (value == null)
            {
               _Category = value;
            }
            else if (GeneralTypes.Statics.Validate_ExtensionCategory_Desktop6_String(value, true, false))
            {
               _Category = value;
            }
         }
      }
      public List<Service> ServiceList { get; set; } = new List<Service>();
      #endregion Class Members

      public ApplicationExtension(XmlNode node) : base()
      {
         Clear();
         if (node != null)
         {
            ReadInXmlNodeData(node);
         }
      }

      #region Common Functions
      public override void Clear()
      {
         base.Clear();
         Category = null;
         ServiceList.Clear();
      }
      public ApplicationExtension DeepClone()
      {
         ApplicationExtension ApplicationExtensionClone = new ApplicationExtension(null);
         // The base Clone supplies the shared ExtensionBase values, which are copied across one by
         // one. The comment list is copied into a new list, so adding to one list does not change
         // the other.
         ExtensionBase cloneBase = this.Clone();

         ApplicationExtensionClone.IsBadEntry = cloneBase.IsBadEntry;
         ApplicationExtensionClone.XmlCommentList = new List<string>(cloneBase.XmlCommentList);
         ApplicationExtensionClone.Executable = cloneBase.Executable;
         ApplicationExtensionClone.EntryPoint = cloneBase.EntryPoint;
         ApplicationExtensionClone.RuntimeType = cloneBase.RuntimeType;
         ApplicationExtensionClone.StartPage = cloneBase.StartPage;
         ApplicationExtensionClone.ResourceGroup = cloneBase.ResourceGroup;
         ApplicationExtensionClone.Uap10_TrustLevel = cloneBase.Uap10_TrustLevel;
         ApplicationExtensionClone.Uap10_RuntimeBehavior = cloneBase.Uap10_RuntimeBehavior;
         ApplicationExtensionClone.Uap10_HostId = cloneBase.Uap10_HostId;
         ApplicationExtensionClone.Uap10_Parameters = cloneBase.Uap10_Parameters;
         ApplicationExtensionClone.Uap11_Id = cloneBase.Uap11_Id;
         ApplicationExtensionClone.Uap11_Subsystem = cloneBase.Uap11_Subsystem;
         ApplicationExtensionClone.Uap11_SupportsMultipleInstances = cloneBase.Uap11_SupportsMultipleInstances;
         ApplicationExtensionClone.Uap11_ResourceGroup = cloneBase.Uap11_ResourceGroup;
         ApplicationExtensionClone.Uap11_CurrentDirectoryPath = cloneBase.Uap11_CurrentDirectoryPath;
         ApplicationExtensionClone.Uap11_Parameters = cloneBase.Uap11_Parameters;
         ApplicationExtensionClone.Desktop7_CompatMode = cloneBase.Desktop7_CompatMode;
         ApplicationExtensionClone.Desktop7_Scope = cloneBase.Desktop7_Scope;

         // Category and the services belong to this class and are copied after the base values;
         // each service is deep-cloned.
         if (_Category != null)
         {
            ApplicationExtensionClone.Category = (string)_Category.Clone();
         }
         foreach (Service serviceEntry in ServiceList)
         {
            ApplicationExtensionClone.ServiceList.Add(serviceEntry.DeepClone());
         }
         return (ApplicationExtensionClone);
      }

      /// <summary>
      /// Returns true at the first service whose Clsid matches; with no services the result is
      /// false.
      /// </summary>
      public bool HasClsidReference(string clsid)
      {
         foreach (Service serviceEntry in ServiceList)
         {
            if (serviceEntry.HasClsidReference(clsid) == true) { return (true); }
         }
         return (false);
      }
      /// <summary>
      /// Returns true at the first service that reports the definition; an empty ServiceList gives
      /// false.
      /// </summary>
      public bool HasClsidDefinition(string clsid)
      {
         foreach (Service serviceEntry in ServiceList)
         {
            if (serviceEntry.HasClsidDefinition(clsid) == true) { return (true); }
         }
         return (false);
      }
      #endregion Common Functions

      #region Serialization
      public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
      {
         NameSpace NS_Desktop6 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         if (NS_Desktop6 == null)
         {
            NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
            NS_Desktop6 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
         }

         // Category is added before AddToCreatedNode runs, so it precedes whatever the base adds.
         // Services are appended last.
         XmlNode xmlNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NS_Desktop6.Key, "Extension", NS_Desktop6.Value);
         if (Category != null)
         {
            XmlAttribute xmlAttribute = WriteManifestDoc.CreateAttribute("Category");
            xmlAttribute.Value = Category;
            xmlNode.Attributes.Append(xmlAttribute);
         }
         AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, NS_Desktop6, xmlNode);
         if (ServiceList != null)
         {
            foreach (Service ServiceEntry in ServiceList)
            {
               XmlNode xmlEntry = ServiceEntry.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
               xmlNode.AppendChild(xmlEntry);
            }
         }
         return (xmlNode);
      }

      public override void ReadInXmlNodeData(XmlNode node)
      {
         // The base parses first. This pass then walks the same attributes and children but acts
         // only on Category and Service; any other name reaches a default case that neither flags
         // nor logs.
         base.ReadInXmlNodeData(node);

         foreach (XmlAttribute xmlAttribute in node.Attributes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlAttribute.Name))
               {
                  case "Category":
                     // A refused Category only sets IsBadEntry here, with no BadValue log. On a
                     // freshly constructed object, Category stays null and VerifyRequirements then
                     // logs missing requirements.
                     Category = xmlAttribute.Value;
                     if (xmlAttribute.Value.Equals(Category) == false)
                     {
                        this.IsBadEntry = true;
                     }
                     break;
                  default:
                     break;
               }
            }
            catch (Exception e)
            {
               this.IsBadEntry = true;
               RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
            }
         }

         foreach (XmlNode xmlNode in node.ChildNodes)
         {
            try
            {
               switch (GeneralTypes.Statics.Trim_NS(xmlNode.Name))
               {
                  case "Service":
                     {
                        // A bad service is logged with its inner XML and skipped. There is no
                        // count limit on services here.
                        Service ServiceEntry = new Service(xmlNode);
                        if (ServiceEntry.IsBadEntry == true)
                        {
                           this.IsBadEntry = true;
                           RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerXml);
                           break;
                        }
                        ServiceList.Add(ServiceEntry);
                        break;
                     }
                  default:
                     break;
               }
            }
            catch (Exception e)
            {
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
      /// Category is the only requirement checked here; no Service child is needed.
      /// </summary>
      private bool VerifyRequirements()
      {
         if (Category == null) { return (false); }
         return (true);
      }

      #endregion Serialization
   }
}
