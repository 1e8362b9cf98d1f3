/*
 * Reads one desktop7 Shortcut element: file and icon paths, arguments, two boolean-text flags, a
 * description, two desktop10 attributes, an optional AppMigration child and XML comments. The
 * constructor clears the object and, given a node, reads each attribute through a validating
 * setter and builds an AppMigration child through its own constructor. It finishes by requiring
 * File and Icon; problems set IsBadEntry and are logged rather than thrown. CreateNode writes the
 * data back, always registering the desktop7 namespace and registering the desktop10 namespace
 * only when a desktop10 attribute is set.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Desktop7
{
    public class Shortcut
    {
        /// <summary>
        /// Set during reading on any refused or unknown attribute, bad AppMigration child,
        /// exception or missing requirement; Clear resets it.
        /// </summary>
        public bool IsBadEntry = false; //Don't write bad entries out

        private string? _File;
        private string? _Icon;
        private string? _Arguments;
        private string? _PinToStartMenu;
        private string? _ExcludeFromShowInNewInstall;
        private string? _Description;
        private string? _Desktop10_Description;
        private string? _Desktop10_DisplayName;

        /// <summary>
        /// Each string setter stores the value only when it is null or passes its check. A refused
        /// value is dropped and the previous value stays, and ReadInXmlNodeData uses this to detect
        /// bad attributes.
        /// </summary>
        public string? File {
            get => _File;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _File = value;
                }
            }
        }
        public string? Icon {
            get => _Icon;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_FileName_String(value))
                {
                    _Icon = value;
                }
            }
        }
        public string? Arguments {
            get => _Arguments;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_NonEmpty_String(value))
                {
                    _Arguments = value;
                }
            }
        }
        /// <summary>
        /// PinToStartMenu and ExcludeFromShowInNewInstall keep the original text, not a parsed
        /// bool, and accept it only when Convert_To_Boolean gives a non-null result. Exceptions
        /// from the conversion are swallowed, leaving the previous value in place.
        /// </summary>
        public string? PinToStartMenu {
            get => _PinToStartMenu;
            set {
                if (value == null)
                {
                    _PinToStartMenu = value;
                    return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                    {
                        _PinToStartMenu = value;
                    }
                }
                catch
                {
                }
            }
        }
        public string? ExcludeFromShowInNewInstall {
            get => _ExcludeFromShowInNewInstall;
            set {
                if (value == null)
                {
                    _ExcludeFromShowInNewInstall = value;
                    return;
                }
                try
                {
                    if (GeneralTypes.Statics.Convert_To_Boolean(value) != null)
                    {
                        _ExcludeFromShowInNewInstall = value;
                    }
                }
                catch
                {
                }
            }
        }
        public string? Description {
            get => _Description;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Description = value;
                }
            }
        }
        /// <summary>
        /// Both desktop10 properties use the same Validate_Description_String check as Description.
        /// </summary>
        public string? Desktop10_Description {
            get => _Desktop10_Description;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Desktop10_Description = value;
                }
            }
        }
        public string? Desktop10_DisplayName {
            get => _Desktop10_DisplayName;
            set {
                if ((value == null) || GeneralTypes.Statics.Validate_Description_String(value))
                {
                    _Desktop10_DisplayName = value;
                }
            }
        }
        /// <summary>
        /// Optional child element; when it is null, CreateNode writes no AppMigration element.
        /// </summary>
        public AppMigration? appMigration { get; set; }
        public List<string> XmlCommentList { get; set; } = new List<string>();

        public Shortcut(XmlNode? node)
        { // Clear
            Clear();

            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// All setters accept null, so every attribute and appMigration end up null, and the
        /// comment list is emptied.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            File =
                (string?)null;
            Icon =
                (string?)null;
            Arguments =
                (string?)null;
            PinToStartMenu =
                (string?)null;
            ExcludeFromShowInNewInstall =
                (string?)null;
            Description =
                (string?)null;
            Desktop10_Description =
                (string?)null;
            Desktop10_DisplayName =
                (string?)null;
            appMigration =
                (AppMigration?)null;
        }

        /// <summary>
        /// Most values go back through the setters and are checked again, but the two desktop10
        /// values are written straight into their backing fields. appMigration is copied with its
        /// own DeepClone. Comments are not copied, and the copy's IsBadEntry is false.
        /// </summary>
        public Shortcut DeepClone()
        {
            Shortcut t = new Shortcut(null);
            t.File = _File;
            t.Icon = _Icon;
            t.Arguments = _Arguments;
            t.PinToStartMenu = _PinToStartMenu;
            t.ExcludeFromShowInNewInstall = _ExcludeFromShowInNewInstall;
            t.Description = _Description;
            t._Desktop10_Description = _Desktop10_Description;
            t._Desktop10_DisplayName = _Desktop10_DisplayName;
            if (appMigration != null)
            {
                t.appMigration = appMigration.DeepClone();
            }
            return t;
        }

        /// <summary>
        /// Both CLSID queries return false for any argument.
        /// </summary>
        public bool HasClsidReference(string clsid)
        {
            return false;
        }
        public bool HasClsidDefinition(string clsid)
        {
            return false;
        }

        /// <summary>
        /// NodeName lets a caller write this content under another element name in the desktop7
        /// namespace. The unprefixed attributes are written in a fixed order, each only when set:
        /// File, Icon, Arguments, PinToStartMenu, ExcludeFromShowInNewInstall, Description.
        /// </summary>
        public XmlNode? CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName = "Shortcut")
        {
            // Add namespace
            NameSpace curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            if (curNS == null)
            {
                NameSpaceDefinitions.AddToList("desktop7", Desktop7.DeclareNameSpace.uri);
                curNS = NameSpaceDefinitions.FindByUrl(Desktop7.DeclareNameSpace.uri)!;
            }
            //
            //Each "node" is a XmlElement
            var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, curNS.Key, NodeName, curNS.Value);
            //
            //Each XmlElement may have attributes and/or text "child node"(s).
            if (File != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("File");
                typeAttribute.Value = File;
                node.Attributes!.Append(typeAttribute);
            }
            if (Icon != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Icon");
                typeAttribute.Value = Icon;
                node.Attributes!.Append(typeAttribute);
            }
            if (Arguments != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Arguments");
                typeAttribute.Value = Arguments;
                node.Attributes!.Append(typeAttribute);
            }
            if (PinToStartMenu != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("PinToStartMenu");
                typeAttribute.Value = PinToStartMenu;
                node.Attributes!.Append(typeAttribute);
            }
            if (ExcludeFromShowInNewInstall != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("ExcludeFromShowInNewInstall");
                typeAttribute.Value = ExcludeFromShowInNewInstall;
                node.Attributes!.Append(typeAttribute);
            }
            if (Description != null)
            {
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute("Description");
                typeAttribute.Value = Description;
                node.Attributes!.Append(typeAttribute);
            }
            // The desktop10 namespace is looked up, or added under the prefix "desktop10", only
            // when one of its attributes is being written. A Shortcut without them leaves
            // NameSpaceDefinitions unchanged for desktop10.
            if (Desktop10_Description != null)
            {
                NameSpace curD10 = NameSpaceDefinitions.FindByUrl(Desktop10.DeclareNameSpace.uri)!;
                if (curD10 == null)
                {
                    NameSpaceDefinitions.AddToList("desktop10", Desktop10.DeclareNameSpace.uri);
                    curD10 = NameSpaceDefinitions.FindByUrl(Desktop10.DeclareNameSpace.uri)!;
                }
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute(curD10.Key, "Description", curD10.Value);
                typeAttribute.Value = Desktop10_Description;
                node.Attributes!.Append(typeAttribute);
            }
            if (Desktop10_DisplayName != null)
            {
                NameSpace curD10 = NameSpaceDefinitions.FindByUrl(Desktop10.DeclareNameSpace.uri)!;
                if (curD10 == null)
                {
                    NameSpaceDefinitions.AddToList("desktop10", Desktop10.DeclareNameSpace.uri);
                    curD10 = NameSpaceDefinitions.FindByUrl(Desktop10.DeclareNameSpace.uri)!;
                }
                XmlAttribute typeAttribute = WriteManifestDoc.CreateAttribute(curD10.Key, "DisplayName", curD10.Value);
                typeAttribute.Value = Desktop10_DisplayName;
                node.Attributes!.Append(typeAttribute);
            }
            // The AppMigration child is appended before the comments, so in the output the
            // comments always come last.
            if (appMigration != null)
            {
                XmlNode? newNode = appMigration.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                node.AppendChild(newNode);
            }
            if (XmlCommentList != null)
            {
                foreach (var obj in XmlCommentList)
                {
                    XmlComment newNode = WriteManifestDoc.CreateComment(obj);
                    node.AppendChild(newNode);
                }
            }
            //
            return node;
        }

        /// <summary>
        /// Grab the values from the XmlNode
        /// </summary>
        /// <param name="node"></param>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Each attribute has its own try block, so an exception marks the Shortcut bad and
            // logs it while the remaining attributes are still read.
            foreach (XmlAttribute attribute in node.Attributes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
                    {
                        case "File":
                            // If Validate_FileName_String refuses a File value, File stays null
                            // and the Equals check fails, so the attribute is logged as bad.
                            // VerifyRequirements then reports File as missing as well.
                            File = attribute.Value;
                            if (!(attribute.Value.Equals(File)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "Icon":
                            Icon = attribute.Value;
                            if (!(attribute.Value.Equals(Icon)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "Arguments":
                            Arguments = attribute.Value;
                            if (!(attribute.Value.Equals(Arguments)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "PinToStartMenu":
                            PinToStartMenu = attribute.Value;
                            if (!(attribute.Value.Equals(PinToStartMenu)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        case "ExcludeFromShowInNewInstall":
                            ExcludeFromShowInNewInstall = attribute.Value;
                            if (!(attribute.Value.Equals(ExcludeFromShowInNewInstall)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        // The raw attribute.Name, not the Trim_NS result, decides where the value
                        // goes. A name beginning with "Desktop10:" in any letter case fills
                        // Desktop10_Description; any other name fills Description.
                        case "Description":
                            if (attribute.Name.StartsWith("Desktop10:", StringComparison.OrdinalIgnoreCase))
                            {
                                Desktop10_Description = attribute.Value;
                                if (!(attribute.Value.Equals(Desktop10_Description)))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                    break;
                                }
                            }
                            else
                            {
                                Description = attribute.Value;
                                if (!(attribute.Value.Equals(Description)))
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                    break;
                                }
                            }
                            break;
                        // DisplayName is always stored in the desktop10 property, whatever prefix
                        // it had in the source.
                        case "DisplayName":
                            Desktop10_DisplayName = attribute.Value;
                            if (!(attribute.Value.Equals(Desktop10_DisplayName)))
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
                                break;
                            }
                            break;
                        // Any attribute not listed above marks the Shortcut bad.
                        default:
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            foreach (XmlNode childNode in node.ChildNodes!)
            {
                try
                {
                    switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                        // A valid AppMigration replaces any one kept earlier, so when there are
                        // several such children the last valid one wins. A bad one is dropped and
                        // flags the Shortcut.
                        case "AppMigration":
                            var toDel = new AppMigration(childNode);
                            if (!toDel.IsBadEntry)
                            {
                                appMigration = toDel;
                            }
                            else
                            {
                                IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                break;
                            }
                            break;
                        default:
                            // Unknown child elements are logged but do not mark the Shortcut bad.
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                            break;
                    }
                }
                catch (Exception exErrorMsg)
                {
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(exErrorMsg, node.Name);
                }
            }
            // Runs after attributes and children, so a File or Icon that was refused earlier is
            // reported again here as missing.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText );
            }
        }

        /// <summary>
        /// Make sure required attributes/elements/elements' children are here
        /// </summary>
        /// <returns></returns>
        private bool VerifyRequirements()
        {
            // File and Icon are required; every other attribute and the AppMigration child are
            // optional.
            if (File == null)
            {
                return false;
            }
            if (Icon == null)
            {
                return false;
            }
            return true;
        }
    }
}
