/*
 * Holds three update-action values, ModifiedItems, DeletedItems and AddedItems, read from an
 * XmlNode's attributes, each checked by Validate_UpdateActions_String. Reading checks every
 * attribute, allows only comment nodes as children and then requires all three values to be
 * present; any deviation sets IsBadEntry and logs an event. CreateNode writes an element named
 * UpdateActions that carries the attributes and the saved comments, and DeepClone copies the three
 * values into a new instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

// <uap10:Extension Category="windows.updateTask">
//      <uap10:UpdateTask Id="PackageDependenciesUpdate">
//          <uap10:TaskAction UpdateActions="modifiedItems deletedItems addedItems" />
//      </uap10:UpdateTask>
// </uap10:Extension>

namespace RepackageMsix.IPackage.Uap10
{
    using GeneralTypes;
    /// <summary>
    /// This class contains data for the TaskAction element.
    /// </summary>
    public class UpdateActions
    {
        /// <summary>
        /// Defined true if the IsBadEntry flag is set during the ReadInXmlNodeData process.
        /// </summary>
        public bool IsBadEntry = false;

        /// <summary>
        /// The three backing fields share one validator, and VerifyRequirements requires all of
        /// them.
        /// </summary>
        private string _ModifiedItems = null;

        private string _DeletedItems = null;

        private string _AddedItems = null;

        public string ModifiedItems
        {
            get { return (_ModifiedItems); }
            set
            {
                // A value failing the validator is ignored without an exception, and the field
                // keeps its previous value.
                if ((value == null) || (Statics.Validate_UpdateActions_String(value) == true))
                {
                    _ModifiedItems = value;
                }
            }
        }

        public string DeletedItems
        {
            get { return (_DeletedItems); }
            set
            {
                if ((value == null) || (Statics.Validate_UpdateActions_String(value) == true))
                {
                    _DeletedItems = value;
                }
            }
        }

        public string AddedItems
        {
            get { return (_AddedItems); }
            set
            {
                if ((value == null) || (Statics.Validate_UpdateActions_String(value) == true))
                {
                    _AddedItems = value;
                }
            }
        }

        /// <summary>
        /// Initialised at declaration so Clear can empty the list during construction.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();


        public UpdateActions(XmlNode node)
        {
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ModifiedItems = null;
            DeletedItems = null;
            AddedItems = null;
        }

        public UpdateActions DeepClone()
        {
            // The clone's comment list starts empty and its IsBadEntry false; only the three
            // values are copied, each through its setter.
            var retVal = new UpdateActions(null);

            if (this._ModifiedItems != null)
            {
                retVal.ModifiedItems = (string)this._ModifiedItems.Clone();
            }

            if (this._DeletedItems != null)
            {
                retVal.DeletedItems = (string)this._DeletedItems.Clone();
            }

            if (this._AddedItems != null)
            {
                retVal.AddedItems = (string)this._AddedItems.Clone();
            }

            return (retVal);
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // A missing uap10 namespace is registered under the 'uap10' prefix and looked up
            // again, so ns refers to the registered entry.
            NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

            if (ns == null)
            {
                NameSpaceDefinitions.AddToList("uap10", DeclareNameSpace.uri);
                ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "UpdateActions", ns.Value);

            // Attributes are appended in the order ModifiedItems, AddedItems, DeletedItems, and a
            // null value leaves its attribute out.
            if (this.ModifiedItems != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("ModifiedItems");
                attribute.Value = this.ModifiedItems;
                node.Attributes.Append(attribute);
            }

            if (this.AddedItems != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("AddedItems");
                attribute.Value = this.AddedItems;
                node.Attributes.Append(attribute);
            }

            if (this.DeletedItems != null)
            {
                var attribute = WriteManifestDoc.CreateAttribute("DeletedItems");
                attribute.Value = this.DeletedItems;
                node.Attributes.Append(attribute);
            }

            // The saved comments become the element's only children.
            if (this.XmlCommentList != null)
            {
                foreach (string comment in this.XmlCommentList)
                {
                    var commentNode =
                        WriteManifestDoc.CreateComment(comment);
                    node.AppendChild(commentNode);
                }
            }

            return (node);
        }


        /// <summary>
        /// Each attribute and child node is handled in its own try, so one failure is logged and
        /// the rest are still read before the requirements check.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute option in node.Attributes)
            {
                try
                {
                    string NameMinusNS = Statics.Trim_NS(option.Name);

                    switch (NameMinusNS)
                    {
                        case "ModifiedItems":
                            this.ModifiedItems = option.Value;

                            // A value the setter rejects leaves the property null, so the
                            // comparison fails and the raw value is logged.
                            if (!option.Value.Equals(this.ModifiedItems))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, option.Name, option.Value);
                            }
                            break;

                        case "DeletedItems":
                            this.DeletedItems = option.Value;

                            if (!option.Value.Equals(this.DeletedItems))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, option.Name, option.Value);
                            }
                            break;

                        case "AddedItems":
                            this.AddedItems = option.Value;

                            if (!option.Value.Equals(this.AddedItems))
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, option.Name, option.Value);
                            }
                            break;

                        // Any attribute other than the three known names is reported as unknown
                        // and flags the entry.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(option.Name, option.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            foreach (XmlNode option in node.ChildNodes)
            {
                try
                {
                    // Only comments are accepted as children; any element or text node flags the
                    // entry.
                    if (option.Name == "#comment")
                    {
                        this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(option.InnerText));
                    }
                    else
                    {
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, option.Name);
                    }
                }
                catch (Exception exc)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exc, node.Name);
                }
            }

            // Worked case: a node with only ModifiedItems set leaves DeletedItems and AddedItems
            // null, so VerifyRequirements returns false and the entry is flagged and logged as
            // missing requirements.
            if (this.VerifyRequirements() == false)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// All three values must be non-null; because the setters drop invalid values, this also
        /// catches attributes whose values were rejected.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (
                (this.ModifiedItems == null) ||
                (this.DeletedItems == null) ||
                (this.AddedItems == null)
            )
            {
                return (false);
            }
            return (true);
        }
    }
}
