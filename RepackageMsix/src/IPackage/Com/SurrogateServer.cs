/*
 * Models a surrogate server entry and converts it between XML and objects. The entry has optional
 * attributes (custom executable, display name, launch permission, AppId, system surrogate) and a
 * list of SurrogateClass children, and it is written back as a SurrogateServer element. The
 * constructor clears state and then parses. Every attribute goes through a validating setter, and
 * every Class child is parsed into its own SurrogateClass whose IsBadEntry decides whether it is
 * kept. Unknown attributes or child elements flag the whole server as bad but do not stop parsing.
 * The Has methods let other code search the accepted classes by CLSID or file path, and DeepClone
 * copies the server together with each class.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

/////
///// THIS CLASS IS NOT SIMILAR TO OTHER <TYPE>CLASS IN OTHER ISSUES:
/////
///// It stores it contents such that when RePackageAgent.cs is reading in original manifest, all info is directly copied
///// into dataclasses versus its tradition of serializing into said dataclasses.
/////
///// For this instance, SurrogateServer class defines a call to a surrogate DLL--and these classes run in-proc.
/////
///// When the class is triggered within codebase (process runs another call to a class), the client does all the loading in from the 
///// EXE. In this context that means all other classes cycle back to an Extension.Server element via Path assignment resulting in a
///// path to a binary file with which to launch.
/////
///// The block of data read in is not considered an external, but instead handled as elements within a block of code for a new DLL... Sucking it in
///// is how we tie it to that new MSIX DLL.
/////
///// Tradition of 'TYPE'Class.cs is to provide custom handling for the data block found: still has attributes/elements of an array to describe its internal nature.
/////

namespace RepackageMsix.IPackage.Com
{
    public class SurrogateServer
    {//No <AppId> -> null

        /// <summary>
        /// Raised by any refused, unknown or throwing attribute or child, by a rejected Class, or
        /// by reaching the class limit. Data that parsed successfully stays in place either way.
        /// </summary>
        public bool IsBadEntry = false;

        //[Attribute] = CDATA
        private string _CustomSurrogateExecutable = null;
        /// <summary>
        /// Accepts null or text that passes Validate_ExecutableAnyCase_String. Any other text is
        /// dropped and the old value is kept.
        /// </summary>
        public string CustomSurrogateExecutable
        {
            get
            {
                return _CustomSurrogateExecutable;
            }
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value)))
                {
                    this._CustomSurrogateExecutable = value;
                }
            }
        }

        //[Attribute] = CDATA
        private string _DisplayName = null;
        public string DisplayName
        {
            get
            {
                return _DisplayName;
            }
            // Trims first and turns empty or whitespace-only text into null, so "   " clears the
            // field. The trimmed text is then validated and stored only if accepted. Example: "
            // My Server " is stored as "My Server" when valid.
            set
            {
                string lcValue = value;
                if (lcValue != null)
                {
                    lcValue = lcValue.Trim();
                    if (lcValue.Length == 0)
                    {
                        lcValue = null;
                    }
                }

                if ((lcValue == null) || (GeneralTypes.Statics.Validate_DisplayName_String(lcValue)))
                {
                    this._DisplayName = lcValue;
                }
            }
        }

        //[Attribute] = CDATA
        private string _LaunchAndActivationPermission = null;
        public string LaunchAndActivationPermission
        {
            get
            {
                return this._LaunchAndActivationPermission;
            }
            // Only null or text that passes Validate_PermissionsCom_String is stored. Anything
            // else leaves the field unchanged.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_PermissionsCom_String(value)))
                {
                    this._LaunchAndActivationPermission = value;
                }
            }
        }

        //[Attribute] = CDATA
        private string _AppId = null;
        public string AppId
        {
            get
            {
                return this._AppId;
            }
            // Only null or a string that passes Validate_GUID_String is stored. Anything else
            // leaves the field unchanged.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_GUID_String(value)))
                {
                    this._AppId = value;
                }
            }
        }

        //[Attribute] = CDATA
        private string _SystemSurrogate = null;
        public string SystemSurrogate
        {
            get
            {
                return this._SystemSurrogate;
            }
            // Only null or text that passes Validate_SystemSurrogateCom_String is stored. Anything
            // else leaves the field unchanged.
            set
            {
                if ((value == null) || (GeneralTypes.Statics.Validate_SystemSurrogateCom_String(value)))
                {
                    this._SystemSurrogate = value;
                }
            }
        }

        public List<string> XmlCommentList { get; set; } = new List<string>(); //#comment
        /// <summary>
        /// Holds only classes that parsed without IsBadEntry. ReadInXmlNodeData caps the list at
        /// 10000 entries.
        /// </summary>
        public List<SurrogateClass> Classes { get; set; } = new List<SurrogateClass>(); //elements

        //Constructor
        public SurrogateServer(XmlNode node)
        {
            this.Clear();

            if (node != null)
            {
                this.ReadInXmlNodeData(node);
            }
        }

        /// <summary>
        /// Every setter accepts null, so these assignments reset the fields. DisplayName skips its
        /// trim step for null.
        /// </summary>
        public void Clear()
        {
            this.IsBadEntry = false;

            this.XmlCommentList.Clear();
            this.CustomSurrogateExecutable = null;
            this.DisplayName = null;
            this.LaunchAndActivationPermission = null;
            this.AppId = null;
            this.SystemSurrogate = null;
            this.Classes.Clear();
        }

        /// <summary>
        /// Values go through the setters, so each one is validated again. Each SurrogateClass is
        /// deep-cloned in list order. IsBadEntry and XmlCommentList are not carried over.
        /// </summary>
        public SurrogateServer DeepClone()
        {
            SurrogateServer newClass = new SurrogateServer(null);

            if (this._CustomSurrogateExecutable != null)
            {
                newClass.CustomSurrogateExecutable = (string)this._CustomSurrogateExecutable.Clone();
            }

            if (this._DisplayName != null)
            {
                newClass.DisplayName = (string)this._DisplayName.Clone();
            }

            if (this._LaunchAndActivationPermission != null)
            {
                newClass.LaunchAndActivationPermission = (string)this._LaunchAndActivationPermission.Clone();
            }

            if (this._AppId != null)
            {
                newClass.AppId = (string)this._AppId.Clone();
            }

            if (this._SystemSurrogate != null)
            {
                newClass.SystemSurrogate = (string)this._SystemSurrogate.Clone();
            }

            foreach (SurrogateClass surrogateClass in this.Classes)
            {
                newClass.Classes.Add(surrogateClass.DeepClone());
            }

            return newClass;
        }

        /// <summary>
        /// Asks each class's BaseClass in turn and returns true at the first match. With no classes
        /// the result is false.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            foreach (SurrogateClass surrogateClass in this.Classes)
            {
                if (surrogateClass.BaseClass.HasClsidReference(clsid) == true)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// A class counts as a definition only when its Id matches clsid ignoring case and it has a
        /// Path. Classes with no BaseClass are skipped. Example: an upper-case clsid matches an Id
        /// stored in lower case.
        /// </summary>
        public bool HasClsidDefinition(string clsid)
        {
            foreach (SurrogateClass surrogateClass in this.Classes)
            {
                if (surrogateClass.BaseClass != null)
                {
                    if ((surrogateClass.BaseClass.Id.ToLower().Equals(clsid.ToLower()) == true) && (surrogateClass.Path != null))
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Compares each class Path with filePath using an ordinal, case-insensitive comparison.
        /// Classes without a Path never match. No path normalization is done, so different
        /// separators or relative forms do not match.
        /// </summary>
        public bool HasFilePathDefinition(string filePath)
        {
            foreach (SurrogateClass surrogateClass in this.Classes)
            {
                if (surrogateClass.Path != null)
                {
                    if (surrogateClass.Path.Equals(filePath, StringComparison.OrdinalIgnoreCase) == true)
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Creates the SurrogateServer element in the caller's namespace. Its attributes come
        /// first, then one Class child per entry, and the server's comments last.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
        {
            XmlNode root = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "SurrogateServer", Node_Ns.Value);

            // Looks up the com namespace and registers it with the prefix com if absent. It is
            // passed to each SurrogateClass.CreateNode, so Class elements are written in that
            // namespace rather than in Node_Ns.
            NameSpace genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            if (genericNs == null)
            {
                NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri);
                genericNs = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
            }


            if (this.CustomSurrogateExecutable != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("CustomSurrogateExecutable");
                att.Value = this.CustomSurrogateExecutable;
                root.Attributes.Append(att);
            }

            if (this.DisplayName != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("DisplayName");
                att.Value = this.DisplayName;
                root.Attributes.Append(att);
            }

            if (this.LaunchAndActivationPermission != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("LaunchAndActivationPermission");
                att.Value = this.LaunchAndActivationPermission;
                root.Attributes.Append(att);
            }

            if (this.AppId != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("AppId");
                att.Value = this.AppId;
                root.Attributes.Append(att);
            }

            if (this.SystemSurrogate != null)
            {
                XmlAttribute att = WriteManifestDoc.CreateAttribute("SystemSurrogate");
                att.Value = this.SystemSurrogate;
                root.Attributes.Append(att);
            }

            if (this.Classes != null)
            {
                foreach (SurrogateClass surrogate in this.Classes)
                {
                    XmlNode surrogateNode = surrogate.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Class", genericNs);
                    root.AppendChild(surrogateNode);
                }
            }

            // Comments are written after all Class children, so their original position among the
            // children is not kept.
            if (this.XmlCommentList != null)
            {
                foreach (string cm in this.XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(cm);
                    root.AppendChild(comment);
                }
            }

            return root;
        }

        /// <summary>
        /// Reads attributes first, then children, then checks requirements. Each attribute and
        /// child is handled inside its own try, so one failure is logged and parsing continues with
        /// the next.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            foreach (XmlAttribute x in node.Attributes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(x.Name))
                    {
                        case "CustomSurrogateExecutable":
                        {
                            // Each attribute follows the same pattern: assign through the setter,
                            // then compare the stored value with the raw text. A refused value no
                            // longer equals the attribute and flags the entry. So does DisplayName
                            // text that trimming changed.
                            this.CustomSurrogateExecutable = x.Value;
                            if (x.Value.Equals(this.CustomSurrogateExecutable) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                        case "DisplayName":
                        {
                            this.DisplayName = x.Value;
                            if (x.Value.Equals(this.DisplayName) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                        case "LaunchAndActivationPermission":
                        {
                            this.LaunchAndActivationPermission = x.Value;
                            if (x.Value.Equals(this.LaunchAndActivationPermission) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                        case "AppId":
                        {
                            this.AppId = x.Value;
                            if (x.Value.Equals(this.AppId) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                        case "SystemSurrogate":
                        {
                            this.SystemSurrogate = x.Value;
                            if (x.Value.Equals(this.SystemSurrogate) != true)
                            {
                                this.IsBadEntry = true;
                            }
                        }
                        break;
                        // Any attribute not listed above flags the server and is logged. It is not
                        // stored, so CreateNode does not write it back.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(x.Name, x.Value, node.Name);
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            foreach (XmlNode x in node.ChildNodes)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(x.Name))
                    {
                        case "#comment":
                        {
                            this.XmlCommentList.Add(StaticClass.FormatComment(x.InnerText));
                        }
                        break;
                        // Each Class child is parsed on its own. A bad class is logged and left
                        // out of Classes, and the server goes on with the remaining children.
                        case "Class":
                        {
                            SurrogateClass surrogate = new SurrogateClass(x);
                            if (surrogate.IsBadEntry == true)
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, x.Name, x.InnerXml);
                            }
                            else
                            {
                                // Caps Classes at 10000. The 10001st accepted class and any after
                                // it are dropped with a log entry, and the only other effect is
                                // the raised flag.
                                if (this.Classes.Count < 10000)
                                {
                                    this.Classes.Add(surrogate);
                                }
                                else
                                {
                                    this.IsBadEntry = true;//No reason to error out entire DLL
                                    RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", x.Name);
                                }
                            }
                        }
                        break;
                        // Any other child element flags the server and is logged. It is not
                        // stored.
                        default:
                            this.IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, x.Name);
                        break;
                    }
                }
                catch (Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }

            if (this.VerifyRequirements() != true)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
                return;
            }
        }

        /// <summary>
        /// No attribute is required, so a server with no attributes and no classes passes. It fails
        /// only when Classes holds more than 10000 entries.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Classes.Count > 10000)
            {
                return (false);
            }

            return (true);
        }
    }
}
