/*
 * Models a uap5 Extension element in an application manifest, adding a validated Category and six
 * lists of child elements to the fields shared through ExtensionBase. Reading runs the base reader
 * first, then takes Category from the attributes and builds one child object per recognised child
 * element, keeping only children whose own IsBadEntry stays false. CreateNode writes the element
 * back with Category, then the base part through AddToCreatedNode, then the children grouped by
 * type in a fixed order. The CLSID queries search every child list and stop at the first match,
 * and DeepClone rebuilds the object field by field.
 */
using System;
using System.Collections.Generic;
using System.Linq;


namespace RepackageMsix.IPackage.Uap5
{
    public class ApplicationExtension
        : ExtensionBase
    {
        /// <summary>
        /// Backing field; the property setter stores only null or a string that passes the uap5
        /// category validator, and otherwise keeps the old value without throwing.
        /// </summary>
        private string _Category;
        public String Category
        {
            get { return _Category; }
            set
            {
                // A rejected value leaves _Category unchanged, so readers detect the rejection by
                // comparing the stored value with the input afterwards.
                if (value == null || GeneralTypes.Statics.Validate_ApplicationExtensionCategory_Uap5_String(value))
                {
                    _Category = value;
                }
            }
        }

        /// <summary>
        /// Each list holds only children that parsed without IsBadEntry, and CreateNode emits the
        /// lists in the order they are declared here.
        /// </summary>
        public List<UserActivity> UserActivityList { get; set; } = new List<UserActivity>();

        public List<MediaSource>MediaSourceList { get; set; } = new List<MediaSource>();

        public List<VideoRendererEffect> VideoRendererEffectList { get; set; } = new List<VideoRendererEffect>();

        public List<OutOfProcessServer> OutOfProcessServerList { get; set; } = new List<OutOfProcessServer>();
        
        public List<StartupTask> StartupTaskList { get; set; } = new List<StartupTask>();
        
        public List<AppExecutionAlias> AppExecutionAliasList { get; set; } = new List<AppExecutionAlias>();


        /// <summary>
        /// A null node gives an empty extension, which DeepClone uses; otherwise Clear runs before
        /// reading so the lists start empty.
        /// </summary>
        public ApplicationExtension(System.Xml.XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Resets the base fields first, then Category and every child list; assigning null goes
        /// through the setter, which always accepts null.
        /// </summary>
        public override void Clear()
        {
            base.Clear();
            Category = null;
            UserActivityList.Clear();
            MediaSourceList.Clear();
            VideoRendererEffectList.Clear();
            OutOfProcessServerList.Clear();
            StartupTaskList.Clear();
            AppExecutionAliasList.Clear();
        }

        /// <summary>
        /// Base-level properties are taken from the ExtensionBase returned by Clone and assigned
        /// one at a time, so a property added to ExtensionBase is not carried over unless it is
        /// also assigned here.
        /// </summary>
        public ApplicationExtension DeepClone()
        {
            ApplicationExtension clone = new ApplicationExtension(null);
            ExtensionBase baseClone = this.Clone();

            clone.IsBadEntry = baseClone.IsBadEntry;
            // A new List is built so that adding comments to the clone does not change the list
            // held by the base clone.
            clone.XmlCommentList = new List<String>(baseClone.XmlCommentList);
            clone.Executable = baseClone.Executable;
            clone.EntryPoint = baseClone.EntryPoint;
            clone.RuntimeType = baseClone.RuntimeType;
            clone.StartPage = baseClone.StartPage;
            clone.ResourceGroup = baseClone.ResourceGroup;
            clone.Uap10_TrustLevel = baseClone.Uap10_TrustLevel;
            clone.Uap10_RuntimeBehavior = baseClone.Uap10_RuntimeBehavior;
            clone.Uap10_HostId = baseClone.Uap10_HostId;
            clone.Uap10_Parameters = baseClone.Uap10_Parameters;
            clone.Uap11_Id = baseClone.Uap11_Id;
            clone.Uap11_Subsystem = baseClone.Uap11_Subsystem;
            clone.Uap11_SupportsMultipleInstances = baseClone.Uap11_SupportsMultipleInstances;
            clone.Uap11_ResourceGroup = baseClone.Uap11_ResourceGroup;
            clone.Uap11_CurrentDirectoryPath = baseClone.Uap11_CurrentDirectoryPath;
            clone.Uap11_Parameters = baseClone.Uap11_Parameters;
            clone.Desktop7_CompatMode = baseClone.Desktop7_CompatMode;
            clone.Desktop7_Scope = baseClone.Desktop7_Scope;

            // Category is assigned through its setter and so is validated again; a value already
            // stored here was accepted once, so it is kept.
            if (_Category != null) clone.Category = (string)_Category.Clone();
            

            // Each child list is rebuilt from the children's own DeepClone results, keeping their
            // order.
            foreach(var item in UserActivityList) clone.UserActivityList.Add(item.DeepClone());

            foreach (var item in MediaSourceList) clone.MediaSourceList.Add(item.DeepClone());

            foreach (var item in VideoRendererEffectList) clone.VideoRendererEffectList.Add(item.DeepClone());

            foreach (var item in OutOfProcessServerList) clone.OutOfProcessServerList.Add(item.DeepClone());

            foreach (var item in StartupTaskList) clone.StartupTaskList.Add(item.DeepClone());

            foreach (var item in AppExecutionAliasList) clone.AppExecutionAliasList.Add(item.DeepClone());

            return clone;
        }

        /// <summary>
        /// Checks the child lists in declaration order and returns true at the first child
        /// reporting the CLSID; AppExecutionAlias entries always answer false, so they never decide
        /// the result.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (var item in UserActivityList)
                if (item.HasClsidReference(clsid)) return true;

            foreach (var item in MediaSourceList)
                if (item.HasClsidReference(clsid)) return true;

            foreach (var item in VideoRendererEffectList)
                if (item.HasClsidReference(clsid)) return true;
            
            foreach (var item in OutOfProcessServerList)
                if (item.HasClsidReference(clsid)) return true;

            foreach (var item in StartupTaskList)
                if (item.HasClsidReference(clsid)) return true;

            foreach (var item in AppExecutionAliasList)
                if (item.HasClsidReference(clsid)) return true;

            return false;
        }

        /// <summary>
        /// Same search as HasClsidReference, but asks each child whether it defines the CLSID;
        /// returns false when every list is empty.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (var item in UserActivityList)
                if (item.HasClsidDefinition(clsid)) return true;

            foreach (var item in MediaSourceList)
                if (item.HasClsidDefinition(clsid)) return true;

            foreach (var item in VideoRendererEffectList)
                if (item.HasClsidDefinition(clsid)) return true;

            foreach (var item in OutOfProcessServerList)
                if (item.HasClsidDefinition(clsid)) return true;

            foreach (var item in StartupTaskList)
                if (item.HasClsidDefinition(clsid)) return true;

            foreach (var item in AppExecutionAliasList)
                if (item.HasClsidDefinition(clsid)) return true;

            return false;
        }

        public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The uap5 namespace is registered under the prefix "uap5" only when its URI is
            // missing, then looked up again to get the prefix and URI for the Extension element.
            var topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (topNS == null)
            {
                NameSpaceDefinitions.AddToList("uap5", DeclareNameSpace.uri);
                topNS = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }

            var node = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, topNS.Key, "Extension", topNS.Value);

            // Category is written as an unprefixed attribute only when it is set, so an extension
            // whose Category was rejected is written without one.
            if (Category != null) 
            { 
                var newAtt = WriteManifestDoc.CreateAttribute("Category");
                newAtt.Value = Category;
                node.Attributes.Append(newAtt);
            }

            // ExtensionBase adds its own part after Category, using the same namespace entry and
            // node.
            AddToCreatedNode(WriteManifestDoc, NameSpaceDefinitions, topNS, node);

            // Children are grouped by type in a fixed order, so their original interleaving in the
            // source manifest is not kept on output.
            if (UserActivityList != null) 
            {
                foreach (var item in UserActivityList) 
                { 
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (MediaSourceList != null)
            {
                foreach (var item in MediaSourceList) 
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (VideoRendererEffectList != null)
            {
                foreach (var item in VideoRendererEffectList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (OutOfProcessServerList != null)
            {
                foreach (var item in OutOfProcessServerList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (StartupTaskList != null)
            {
                foreach (var item in StartupTaskList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            if (AppExecutionAliasList != null)
            {
                foreach (var item in AppExecutionAliasList)
                {
                    var newNode = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    node.AppendChild(newNode);
                }
            }

            return node;
        }

        public override void ReadInXmlNodeData(System.Xml.XmlNode node)
        {   // start through all attribute nodes
            // The base reader runs first against the same node; this override then handles only
            // Category and the child elements it owns.
            base.ReadInXmlNodeData(node);

            foreach (System.Xml.XmlAttribute att in node.Attributes)
            {   // check each attribute to give a value to the desired properties
                // Each attribute has its own try block, so one failure is logged and the remaining
                // attributes are still read.
                try
                {
                    // Attributes other than Category fall to the default case and are passed over
                    // here without flagging the entry.
                    switch (GeneralTypes.Statics.Trim_NS(att.Name))
                    {
                        case "Category":
                            // The setter may reject the value, and comparing the input with the
                            // stored Category detects that. Example: with Category still null
                            // after Clear, a rejected value leaves it null, the comparison fails
                            // and the entry is flagged, and VerifyRequirements then also reports
                            // it as missing.
                            Category = att.Value;
                            if (!att.Value.Equals(Category))
                            {
                                IsBadEntry= true; 
                            }
                            break;
                        default:
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            // start through all element nodes
            foreach (System.Xml.XmlNode xmlNode in node.ChildNodes)
            {   // check each node for its value and compare to the desired properties
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(xmlNode.Name))
                    {
                        case "UserActivity":
                            // Each child class parses itself in its constructor; a flagged child
                            // is logged with its inner text and dropped, and the extension is
                            // flagged too.
                            var x1 = new UserActivity(xmlNode);
                            if (x1.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                UserActivityList.Add(x1);
                            }
                            break;
                        case "MediaSource":
                            var x2 = new MediaSource (xmlNode);
                            if (x2.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                MediaSourceList.Add(x2);
                            }
                            break;
                        case "VideoRendererEffect":
                            var x3 = new VideoRendererEffect(xmlNode);
                            if (x3.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                VideoRendererEffectList.Add(x3);
                            }
                            break;
                        case "OutOfProcessServer":
                            var x4 = new OutOfProcessServer(xmlNode);
                            if (x4.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                OutOfProcessServerList.Add(x4);
                            }
                            break;
                        case "StartupTask":
                            var x5 = new StartupTask(xmlNode);
                            if (x5.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                StartupTaskList.Add(x5);
                            }
                            break;
                        case "AppExecutionAlias":
                            var x6 = new AppExecutionAlias(xmlNode);
                            if (x6.IsBadEntry)
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, xmlNode.Name, xmlNode.InnerText);
                            }
                            else
                            {
                                AppExecutionAliasList.Add(x6);
                            }
                            break;
                        // Unrecognised child names, comment nodes included, are ignored in this
                        // loop without flagging the entry.
                        default:
                            break;
                    }
                }
                catch (System.Exception ex)
                {
                    // An exception from a child constructor is logged and flags the extension, and
                    // the loop continues with the next child.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }

            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Category is the only required value; an Extension read without a valid Category fails
        /// here and is flagged with a "Missing Requirements." event.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (Category == null) return false;

            return true;

        }
    }

}
