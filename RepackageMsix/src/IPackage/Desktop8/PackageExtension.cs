/*
 * Extends PackageExtensionBase with the desktop8 parts of a package extension: a required Category
 * attribute and optional MutablePackageDirectories, UserMutablePackageDirectories and EventTracing
 * children. Reading runs the base reader first, then makes a second pass over the same attributes
 * and children that picks out only the names handled here. Each child object is built and kept
 * only if it reports no problems. Failures set IsBadEntry and are logged instead of being thrown.
 * CreateNode writes Category, calls AddToCreatedNode with the new node, then appends the desktop8
 * children.
 */
using System;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Desktop8
{
    public class PackageExtension : PackageExtensionBase
    {
        private string _Category;
        /// <summary>
        /// A non-null value is stored only if Validate_ExtensionCategory_Desktop8_String accepts it
        /// with the arguments false and true. Otherwise the old value stays.
        /// </summary>
        public string Category
        {
            get { return _Category; }
            set
            {
                if (value == null || GeneralTypes.Statics.Validate_ExtensionCategory_Desktop8_String(value, false, true))
                {
                    _Category = value;
                }
            }
        }
        /// <summary>
        /// Each of the three children is null when absent and is written only when set.
        /// </summary>
        public MutablePackageDirectories mutablePackageDirectories { get; set; }
        public UserMutablePackageDirectories userMutablePackageDirectories { get; set; }
        public EventTracing eventTracing { get; set; }

        /// <summary>
        /// The override calls base.ReadInXmlNodeData first, so the base part of the node is read
        /// once.
        /// </summary>
        public PackageExtension(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// base.Clear runs first so the base state is reset before the desktop8 fields. Category is
        /// set to null through its setter, which always accepts null.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            mutablePackageDirectories = null;
            userMutablePackageDirectories = null;
            eventTracing = null;
        }

        /// <summary>
        /// Starts from the Clone result, then replaces Category and each non-null child with a
        /// fresh copy from its DeepClone, so the copy holds its own child objects. A child that is
        /// null here is left as Clone returned it.
        /// </summary>
        public PackageExtension DeepClone()
        {
            PackageExtension returnValue = (PackageExtension)this.Clone();
            if (_Category != null)
            {
                returnValue.Category = (String)_Category.Clone();
            }
            if (mutablePackageDirectories != null)
            {
                returnValue.mutablePackageDirectories = mutablePackageDirectories.DeepClone();
            }
            if (userMutablePackageDirectories != null)
            {
                returnValue.userMutablePackageDirectories = userMutablePackageDirectories.DeepClone();
            }
            if (eventTracing != null)
            {
                returnValue.eventTracing = eventTracing.DeepClone();
            }

            return returnValue;
        }

        /// <summary>
        /// Node_Name is supplied by the caller, so the same object can be written under whatever
        /// element name the parent needs.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, String Node_Name)
        {
            NameSpace item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (item == null)
            {
                NameSpaceDefinitions.AddToList("desktop8", DeclareNameSpace.uri);
                item = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }
            XmlNode returnValue = WriteManifestDoc.CreateNode(XmlNodeType.Element, item.Key, Node_Name, item.Value);
            if (_Category != null)
            {
                XmlAttribute newAttributeNode = WriteManifestDoc.CreateAttribute("Category"); newAttributeNode.Value = Category; returnValue.Attributes.Append(newAttributeNode);
            }
            // The output order is Category, then whatever AddToCreatedNode adds, then
            // MutablePackageDirectories, UserMutablePackageDirectories and EventTracing in that
            // fixed order.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, item, returnValue);
            if (mutablePackageDirectories != null)
            {
                XmlNode newNode = mutablePackageDirectories.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnValue.AppendChild(newNode);
            }
            if (userMutablePackageDirectories != null)
            {
                XmlNode newNode = userMutablePackageDirectories.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnValue.AppendChild(newNode);
            }
            if (eventTracing != null)
            {
                XmlNode newNode = eventTracing.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                returnValue.AppendChild(newNode);
            }
            return returnValue;
        }

        public override void ReadInXmlNodeData(XmlNode node)
        {
            // The base reader runs first. This method then walks the same node again, and names it
            // does not match are skipped by this pass.
            base.ReadInXmlNodeData(node);
            foreach (XmlAttribute eachAttribute in node.Attributes)
            {
                try
                {
                    String sName = GeneralTypes.Statics.Trim_NS(eachAttribute.Name);
                    switch (sName)
                    {
                        // A rejected Category sets IsBadEntry without logging a BadValue event
                        // here. Because Category stays null after Clear, VerifyRequirements then
                        // logs it as missing, so a value the validator refuses yields one
                        // Requirements event.
                        case "Category":
                            {
                                Category = eachAttribute.Value;
                                if (!eachAttribute.Value.Equals(Category))
                                {
                                    IsBadEntry = true;
                                }
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            foreach (XmlNode eachChild in node.ChildNodes)
            {
                try
                {
                    // There is no #comment or default case, so comments and other children are
                    // ignored by this pass.
                    switch (GeneralTypes.Statics.Trim_NS(eachChild.Name))
                    {
                        // A child that reports itself bad is logged with its inner XML and not
                        // stored. Each valid child of the same name overwrites the last, so a
                        // later valid sibling still fills the field.
                        case "MutablePackageDirectories":
                            {
                                MutablePackageDirectories newValue = new MutablePackageDirectories(eachChild);
                                if (newValue.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachChild.Name, eachChild.InnerXml);
                                    break;
                                }

                                mutablePackageDirectories = newValue;
                                break;
                            }
                        case "UserMutablePackageDirectories":
                            {
                                UserMutablePackageDirectories newValue = new UserMutablePackageDirectories(eachChild);
                                if (newValue.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachChild.Name, eachChild.InnerXml);
                                    break;
                                }

                                userMutablePackageDirectories = newValue;
                                break;
                            }
                        case "EventTracing":
                            {
                                EventTracing newValue = new EventTracing(eachChild);
                                if (newValue.IsBadEntry)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, eachChild.Name, eachChild.InnerXml);
                                    break;
                                }

                                eventTracing = newValue;
                                break;
                            }
                    }
                }
                catch (Exception e)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Only Category is required; every child is optional.
        /// </summary>
        private Boolean VerifyRequirements()
        {
            if (Category == null)
            {
                return false;
            }
            return true;
        }

    }
}
