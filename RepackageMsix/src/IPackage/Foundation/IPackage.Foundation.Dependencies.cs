/*
 * Parses the Dependencies element of a package manifest into typed objects and writes it back out
 * as XML. Dependencies walks its child nodes, picks a target class by local name and, where one
 * name exists in several schemas, by prefix, and keeps each entry that parses cleanly. Anything
 * unknown, invalid, over a count cap or throwing sets IsBadEntry and is usually logged through
 * RepackageMsix, but parsing continues. TargetDeviceFamily and PackageDependency read their own
 * attributes through validating setters and then check which attributes are required. Each
 * CreateNode rebuilds its element in a fixed order, and two methods raise the Windows.Desktop
 * version floors in place.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace RepackageMsix.IPackage.Foundation
{
    using IPackage = global::RepackageMsix.IPackage;
    /// <summary>
    /// Holds one parsed Dependencies element. Repeatable children are kept in lists, while uap3
    /// MainPackageDependency and uap10 HostRuntimeDependency each get a single slot. Build it from
    /// an XmlNode, check IsBadEntry, adjust it if needed, and then call CreateNode to write it
    /// back.
    /// </summary>
    public class Dependencies
    {
        /// <summary>
        /// Starts false and is set to true by any problem in this element or in a rejected child.
        /// Once set, only Clear resets it. Callers read it after construction to decide whether the
        /// parsed element can be trusted as complete.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// Holds the text of comment nodes found directly under the element, already passed through
        /// FormatComment. CreateNode writes them after every child element, so their original
        /// position among the children is not kept.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// Holds only entries that parsed cleanly and have all three required attributes. This list
        /// has no count cap.
        /// </summary>
        public List<IPackage.Foundation.TargetDeviceFamily> TargetDeviceFamilyList { get; set;} = new List<IPackage.Foundation.TargetDeviceFamily>();
        /// <summary>
        /// Foundation entries share a combined cap with Uap13_HostRuntimeDependencyList, counted by
        /// DependencyCount. A new one is added only while that sum is below 129.
        /// </summary>
        public List<IPackage.Foundation.PackageDependency> PackageDependencyList { get; set; } = new List<IPackage.Foundation.PackageDependency>();
        /// <summary>
        /// Single slot, so a later uap3 MainPackageDependency element replaces an earlier one. It
        /// stays null when none is read.
        /// </summary>
        public Uap3.MainPackageDependency Uap3_MainPackageDependency { get; set; } = null;
        /// <summary>
        /// Capped at 1000 during parsing. Unlike its neighbours it is a public field, not a
        /// property.
        /// </summary>
        public List<Uap4.MainPackageDependency> Uap4_MainPackageDependencyList = new List<Uap4.MainPackageDependency>();
        /// <summary>
        /// Capped at 1000 during parsing; only elements with the uap5 prefix are added here.
        /// </summary>
        public List<Uap5.DriverDependency> Uap5_DriverDependencyList { get; set; } = new List<Uap5.DriverDependency>();
        /// <summary>
        /// Capped at 1000 during parsing; only elements with the uap7 prefix are added here.
        /// </summary>
        public List<Uap7.OSPackageDependency> Uap7_OsPackageDependencyList { get; set; } = new List<Uap7.OSPackageDependency>();
        /// <summary>
        /// Single slot that takes only a cleanly parsed uap10 entry. A later clean entry replaces
        /// it, and a flagged one leaves it as it was.
        /// </summary>
        public Uap10.HostRuntimeDependency Uap10_HostRuntimeDependency { get; set; } = null;
        /// <summary>
        /// Counts toward DependencyCount together with PackageDependencyList, so uap13 entries and
        /// foundation package dependencies draw on the same 129-entry allowance.
        /// </summary>
        public List<Uap13.HostRuntimeDependency> Uap13_HostRuntimeDependencyList { get; set; } = new List<Uap13.HostRuntimeDependency>();
        /// <summary>
        /// Adds a uap17 entry only while DependencyCount is below 129. That count does not include
        /// this list itself.
        /// </summary>
        public List<Uap17.PackageDependency> Uap17_PackageDependencyList { get; set; } = new List<Uap17.PackageDependency>();
        /// <summary>
        /// Matched by local name with any prefix, and capped at 1000 entries on its own.
        /// </summary>
        public List<Win32Dependencies.ExternalDependency> Win32Dependencies_ExternalDependencyList { get; set;} = new List<Win32Dependencies.ExternalDependency>();
        /// <summary>
        /// A null node gives an empty object with IsBadEntry false, so a caller can also build a
        /// Dependencies element from scratch and fill the lists directly.
        /// </summary>
        public Dependencies(XmlNode node)
        {
            // Running Clear before reading means parsing always starts from empty lists, null
            // single slots and IsBadEntry false.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Empties each list in place and nulls both single slots. The list instances are kept, so
        /// any reference obtained earlier from a list property sees the emptied list.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            TargetDeviceFamilyList.Clear();
            PackageDependencyList.Clear();
            Uap3_MainPackageDependency = null;
            Uap4_MainPackageDependencyList.Clear();
            Uap5_DriverDependencyList.Clear();
            Uap7_OsPackageDependencyList.Clear();
            Uap10_HostRuntimeDependency = null;
            Uap13_HostRuntimeDependencyList.Clear();
            Uap17_PackageDependencyList.Clear();
            Win32Dependencies_ExternalDependencyList.Clear();
        }
        /// <summary>
        /// Builds a new, unattached Dependencies element with no namespace URI; the caller appends
        /// it. Children are written in a fixed order: TargetDeviceFamily, foundation
        /// PackageDependency, uap13 host runtimes, uap3 then uap4 main packages, uap5 drivers, uap7
        /// OS packages, the uap10 host runtime, uap17 packages, external dependencies, and finally
        /// comments. This order does not depend on the order the children were read in.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode Node_Dependencies = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Dependencies", null);
            // The list properties have public setters and could be set to null, so each one is
            // checked before it is enumerated.
            if (TargetDeviceFamilyList != null)
            {
                foreach (var item in TargetDeviceFamilyList)
                {
                    // Foundation children name their own element, so no element name is passed.
                    // The prefixed kinds below are passed their local name instead.
                    XmlNode Node_TargetDeviceFamily = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Node_Dependencies.AppendChild(Node_TargetDeviceFamily);
                }
            }
            if (PackageDependencyList != null)
            {
                foreach (var item in PackageDependencyList)
                {
                    XmlNode Node_PackageDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Node_Dependencies.AppendChild(Node_PackageDependency);
                }
            }
            if (Uap13_HostRuntimeDependencyList != null)
            {
                foreach (var item in Uap13_HostRuntimeDependencyList)
                {
                    XmlNode Node_Dependencies_Uap13_HostRuntimeDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    Node_Dependencies.AppendChild(Node_Dependencies_Uap13_HostRuntimeDependency);
                }
            }
            // Written only when a uap3 entry was read or assigned. Parsing can leave a flagged
            // entry in this slot, and that entry is written as well.
            if (Uap3_MainPackageDependency != null)
            {
                XmlNode Node_Dependencies_Uap3_MainPackageDependency = Uap3_MainPackageDependency.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "MainPackageDependency");
                Node_Dependencies.AppendChild(Node_Dependencies_Uap3_MainPackageDependency);
            }
            if (Uap4_MainPackageDependencyList != null)
            {
                foreach (var item in Uap4_MainPackageDependencyList)
                {
                    XmlNode Node_Dependencies_Uap4_MainPackageDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "MainPackageDependency");
                    Node_Dependencies.AppendChild(Node_Dependencies_Uap4_MainPackageDependency);
                }
            }
            if (Uap5_DriverDependencyList != null)
            {
                foreach (var item in Uap5_DriverDependencyList)
                {
                    XmlNode Node_Dependencies_Uap5_DriverDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "DriverDependency");
                    Node_Dependencies.AppendChild(Node_Dependencies_Uap5_DriverDependency);
                }
            }
            if (Uap7_OsPackageDependencyList != null)
            {
                foreach (var item in Uap7_OsPackageDependencyList)
                {
                    XmlNode Node_Dependencies_OSPackageDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "OsPackageDependency");
                    Node_Dependencies.AppendChild(Node_Dependencies_OSPackageDependency);
                }
            }
            // Written only when a clean uap10 entry was stored or the slot was set directly.
            if (Uap10_HostRuntimeDependency != null)
            {
                XmlNode Node_Dependencies_Uap10_HostRuntimeDependency = Uap10_HostRuntimeDependency.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "HostRuntimeDependency");
                Node_Dependencies.AppendChild(Node_Dependencies_Uap10_HostRuntimeDependency);
            }
            if (Uap17_PackageDependencyList != null)
            {
                foreach (var item in Uap17_PackageDependencyList)
                {
                    XmlNode Node_Dependencies_Uap17_PackageDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "PackageDependency");
                    Node_Dependencies.AppendChild(Node_Dependencies_Uap17_PackageDependency);
                }
            }
            if (Win32Dependencies_ExternalDependencyList != null)
            {
                foreach (var item in Win32Dependencies_ExternalDependencyList)
                {
                    XmlNode Node_Dependencies_Win32Dependencies_ExternalDependency = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "ExternalDependency");
                    Node_Dependencies.AppendChild(Node_Dependencies_Win32Dependencies_ExternalDependency);
                }
            }
            // Comments go after all child elements, so a comment that sat between two children in
            // the source ends up at the end.
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    Node_Dependencies.AppendChild(comment);
                }
            }
            return Node_Dependencies;
        }
        /// <summary>
        /// For every TargetDeviceFamily whose Name is exactly Windows.Desktop, raises
        /// MaxVersionTested to value when CompareVersionStrings ranks the current value below it.
        /// Equal or higher values are left alone, and other device families are never touched. It
        /// returns true when at least one entry was raised. Example: if CompareVersionStrings
        /// returns a negative number for 10.0.17763.0 against 10.0.19041.0, the entry takes
        /// 10.0.19041.0 and the method returns true.
        /// </summary>
        public bool SetMaxVersionTestedAtLeast(string value)
        {
            bool changed = false;
            foreach(var item in TargetDeviceFamilyList)
            {
                // String.Equals is ordinal and case-sensitive here, so windows.desktop would not
                // match. Entries added by parsing always have a non-null Name, because a null Name
                // marks them bad and keeps them out of the list.
                if(item.Name.Equals("Windows.Desktop"))
                {
                    if (global::RepackageMsix.Statics.StaticClass.CompareVersionStrings(item.MaxVersionTested, value) < 0)
                    {
                        // The assignment goes through the MaxVersionTested setter, which keeps the
                        // old value when value fails Validate_VersionQuad_String. changed is set
                        // from the comparison alone.
                        item.MaxVersionTested = value;
                        changed = true;
                    }
                }
            }
            return changed;
        }
        /// <summary>
        /// Works like SetMaxVersionTestedAtLeast but on MinVersion. It raises the minimum of every
        /// Windows.Desktop entry to at least value and returns true if any entry was raised.
        /// </summary>
        public bool SetMinVersionOSAtLeast(string value)
        {
            bool changed = false;
            foreach (var item in TargetDeviceFamilyList)
            {
                if (item.Name.Equals("Windows.Desktop"))
                {
                    if (global::RepackageMsix.Statics.StaticClass.CompareVersionStrings(item.MinVersion, value) < 0)
                    {
                        // This assignment passes through the MinVersion setter's version-quad
                        // check, so a value the validator rejects leaves the old MinVersion while
                        // changed still becomes true.
                        item.MinVersion = value;
                        changed = true;
                    }
                }
            }
            return changed;
        }
        /// <summary>
        /// Fills the lists from node. Each child is dispatched on its name with any prefix removed
        /// by Trim_NS. Where that local name exists in more than one schema, the raw name is split
        /// on ':' and its lowercased prefix is compared with the prefix constants read below. Every
        /// problem sets IsBadEntry, most are logged, and the loop moves on, so one bad child never
        /// discards the good ones.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            // Prefixes are read once per call. Only the manifest's prefix is lowercased before
            // comparing, so a match also needs these constants to be lowercase.
            string uap3_prefix = IPackage.Uap3.DeclareNameSpace.prefix;
            string uap4_prefix = IPackage.Uap4.DeclareNameSpace.prefix;
            string uap5_prefix = IPackage.Uap5.DeclareNameSpace.prefix;
            string uap7_prefix = IPackage.Uap7.DeclareNameSpace.prefix;
            string uap10_prefix = IPackage.Uap10.DeclareNameSpace.prefix;
            string uap13_prefix = IPackage.Uap13.DeclareNameSpace.prefix;
            string uap17_prefix = IPackage.Uap17.DeclareNameSpace.prefix;
            // Dependencies defines no attributes of its own. Every attribute present is therefore
            // flagged and logged as unknown, and the loop keeps going so that each one is
            // reported.
            foreach (System.Xml.XmlAttribute attrib in node.Attributes)
            {
                try
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                    continue;
                }
                catch (System.Exception e)
                {
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                    continue;
                }
            }
            // Each child node is handled inside its own try, so an exception on one child is
            // logged and the next child is still read.
            foreach (System.Xml.XmlNode childNode in node.ChildNodes)
            {
                try
                {
                    // Case labels are local names because Trim_NS has dropped any prefix. Where
                    // the prefix decides the target class, it is recovered afterwards from
                    // childNode.Name.
                    switch (IPackage.GeneralTypes.Statics.Trim_NS(childNode.Name))
                    {
                        case "#comment":
                            // Comment children are not flagged; their formatted text is kept so
                            // CreateNode can write it back.
                            XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(childNode.InnerText));
                            break;
                        case "TargetDeviceFamily":
                            {
                                try
                                {
                                    // A flagged TargetDeviceFamily is logged and dropped rather
                                    // than stored. A clean one is added without any count limit.
                                    IPackage.Foundation.TargetDeviceFamily item = new IPackage.Foundation.TargetDeviceFamily(childNode);
                                    if (item.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                    }
                                    else
                                    {
                                        TargetDeviceFamilyList.Add(item);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, childNode.Name);
                                }
                                break;
                            }
                        case "PackageDependency":
                            {
                                try
                                {
                                    // The raw name is split here. For example,
                                    // uap17:PackageDependency gives two parts and is checked
                                    // against the uap17 prefix, while a plain PackageDependency
                                    // gives one part and falls to the foundation branch.
                                    string[] prefixList = childNode.Name.Split(':');
                                    if (prefixList.Count() == 2)
                                    {
                                        if (prefixList[0].ToLower().Equals(uap17_prefix))
                                        {
                                            var Uap17_PackageDependency = new Uap17.PackageDependency(childNode);
                                            if (Uap17_PackageDependency.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                            }
                                            else
                                            {
                                                // The new uap17 entry is accepted while the
                                                // foundation-plus-uap13 total is 0 to 128. Once the
                                                // total reaches 129, the entry is logged as Too many
                                                // entries and dropped.
                                                if (DependencyCount() < 129)
                                                {
                                                    this.Uap17_PackageDependencyList.Add(Uap17_PackageDependency);
                                                }
                                                else
                                                {
                                                    this.IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Any name that doesn't split into exactly two parts,
                                        // whether it has no prefix or more than one colon, is
                                        // parsed as a foundation PackageDependency.
                                        IPackage.Foundation.PackageDependency item = new IPackage.Foundation.PackageDependency(childNode);
                                        if (item.IsBadEntry == true)
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                        }
                                        else
                                        {
                                            // Accepted while DependencyCount is below 129; each
                                            // accepted entry raises that count by one.
                                            if (DependencyCount() < 129)
                                            {
                                                this.PackageDependencyList.Add(item);
                                            }
                                            else
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                    // A throwing constructor here only sets IsBadEntry; unlike
                                    // most other cases, nothing is logged.
                                    this.IsBadEntry = true;
                                }
                                break;
                            }
                        case "ExternalDependency":
                            {
                                try
                                {
                                    // No prefix check is made, so an ExternalDependency element
                                    // under any prefix reaches the Win32Dependencies class.
                                    IPackage.Win32Dependencies.ExternalDependency item_Win32Dependencies_ExternalDependency = new IPackage.Win32Dependencies.ExternalDependency(childNode);
                                    if (item_Win32Dependencies_ExternalDependency.IsBadEntry == true)
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                    }
                                    else
                                    {
                                        // The cap counts this list alone. Adding is allowed while
                                        // it holds 0 to 999 entries, so at most 1000 are kept, and
                                        // the 1001st is logged and dropped.
                                        if (Win32Dependencies_ExternalDependencyList.Count < 1000)
                                        {
                                            this.Win32Dependencies_ExternalDependencyList.Add(item_Win32Dependencies_ExternalDependency);
                                        }
                                        else
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                        }
                                    }
                                }
                                catch
                                {
                                    this.IsBadEntry = true;
                                }
                                break;
                            }
                        case "MainPackageDependency":
                            {
                                try
                                {
                                    string[] prefixList = childNode.Name.Split(':');
                                    if (prefixList.Count() == 2)
                                    {
                                        // Two schemas share this name: uap3 fills a single slot
                                        // and uap4 a list capped at 1000.
                                        if (prefixList[0].ToLower().Equals(uap3_prefix))
                                        {
                                            // The entry is assigned first and checked afterwards.
                                            // A flagged entry is logged with its InnerXml but
                                            // stays in the slot, and a later uap3 element replaces
                                            // it.
                                            this.Uap3_MainPackageDependency = new Uap3.MainPackageDependency(childNode);
                                            if (this.Uap3_MainPackageDependency.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                            }
                                        }
                                        else if (prefixList[0].ToLower().Equals(uap4_prefix))
                                        {
                                            var Uap4_MainPackageDependency = new Uap4.MainPackageDependency(childNode);
                                            if (Uap4_MainPackageDependency.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                            }
                                            else
                                            {
                                                // Adds while the uap4 list holds fewer than 1000
                                                // entries.
                                                if (this.Uap4_MainPackageDependencyList.Count < 1000)
                                                {
                                                    this.Uap4_MainPackageDependencyList.Add(Uap4_MainPackageDependency);
                                                }
                                                else
                                                {
                                                    this.IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                                }
                                            }
                                        }
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, childNode.Name);
                                }
                                break;
                            }
                        case "DriverDependency":
                            {
                                try
                                {
                                    string[] prefixList = childNode.Name.Split(':');
                                    if (prefixList.Count() == 2)
                                    {
                                        // Only the uap5 prefix is accepted. Any other prefix is
                                        // logged as an unknown element, and a name with no prefix
                                        // is logged as a bad value with its InnerXml.
                                        if (prefixList[0].ToLower().Equals(uap5_prefix))
                                        {
                                            var Uap5_DriverDependency = new Uap5.DriverDependency(childNode);
                                            if (Uap5_DriverDependency.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                            }
                                            else
                                            {
                                                // Adds while the uap5 list holds fewer than 1000
                                                // entries, so at most 1000 are kept.
                                                if (this.Uap5_DriverDependencyList.Count < 1000)
                                                {
                                                    this.Uap5_DriverDependencyList.Add(Uap5_DriverDependency);
                                                }
                                                else
                                                {
                                                    this.IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                        }
                                    }
                                    else
                                    {
                                        // Reached when the name has no prefix or more than one
                                        // colon; this element is only valid in its prefixed form.
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, childNode.Name);
                                }
                                break;
                            }
                        case "OSPackageDependency":
                            {
                                try
                                {
                                    string[] prefixList = childNode.Name.Split(':');
                                    if (prefixList.Count() == 2)
                                    {
                                        // Only the uap7 prefix is accepted. Any other prefix is
                                        // logged as an unknown element, and a name with no prefix
                                        // is logged as a bad value with its InnerXml.
                                        if (prefixList[0].ToLower().Equals(uap7_prefix))
                                        {
                                            var Uap7_OsPackageDependency = new Uap7.OSPackageDependency(childNode);
                                            if (Uap7_OsPackageDependency.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                            }
                                            else
                                            {
                                                // Adds while the uap7 list holds fewer than 1000
                                                // entries.
                                                if (this.Uap7_OsPackageDependencyList.Count < 1000)
                                                {
                                                    this.Uap7_OsPackageDependencyList.Add(Uap7_OsPackageDependency);
                                                }
                                                else
                                                {
                                                    this.IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                        }
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, childNode.Name);
                                }
                                break;
                            }
                        case "HostRuntimeDependency":
                            {
                                try
                                {
                                    string[] prefixList = childNode.Name.Split(':');
                                    // Two schemas share this name: uap10 fills a single slot,
                                    // while uap13 goes to a list that shares the DependencyCount
                                    // cap with foundation package dependencies.
                                    if (prefixList.Count() == 2)
                                    {
                                        if (prefixList[0].ToLower().Equals(uap10_prefix))
                                        {
                                            var Uap10_HostRuntimeDependency1 = new Uap10.HostRuntimeDependency(childNode);
                                            if (Uap10_HostRuntimeDependency1.IsBadEntry)
                                            {
                                                this.IsBadEntry = true;
                                                RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                            }
                                            else
                                            {
                                                // A clean uap10 entry replaces any earlier one, so
                                                // the last clean uap10 element in the source wins.
                                                this.Uap10_HostRuntimeDependency = Uap10_HostRuntimeDependency1;
                                            }
                                        }
                                        else if (prefixList[0].ToLower().Equals(uap13_prefix))
                                        {
                                            // This inner try catches an exception from the uap13
                                            // constructor before it reaches the outer handler. The
                                            // entry is flagged without being logged.
                                            try
                                            {
                                                var Uap13_HostRuntimeDependency = new Uap13.HostRuntimeDependency(childNode);
                                                if (Uap13_HostRuntimeDependency.IsBadEntry)
                                                {
                                                    this.IsBadEntry = true;
                                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.Value);
                                                }
                                                else
                                                {
                                                    // Accepted while foundation and uap13 entries
                                                    // together number fewer than 129.
                                                    if (DependencyCount() < 129)
                                                    {
                                                        this.Uap13_HostRuntimeDependencyList.Add(Uap13_HostRuntimeDependency);
                                                    }
                                                    else
                                                    {
                                                        this.IsBadEntry = true;
                                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
                                                    }
                                                }
                                            }
                                            catch
                                            {
                                                this.IsBadEntry = true;
                                            }
                                        }
                                        else
                                        {
                                            this.IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                        }
                                    }
                                    else
                                    {
                                        this.IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
                                    }
                                }
                                catch (System.Exception e)
                                {
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, childNode.Name);
                                }
                                break;
                            }
                        default:
                            {
                                // Any local name not listed above, including a non-comment node
                                // kind, is flagged and logged as unknown.
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
                                break;
                            }
                    }
                }
                catch (System.Exception e)
                {
                    // Catches anything thrown outside the per-case handlers, for example by
                    // Trim_NS. It logs against the Dependencies node name and continues with the
                    // next child.
                    this.IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                }
            }
            // Runs once, after every child has been read.
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        private bool VerifyRequirements()
        {
            return true;
        }
        /// <summary>
        /// Sums foundation package dependencies and uap13 host runtime dependencies, the two lists
        /// capped together at 129. Example: with 100 foundation and 28 uap13 entries the sum is
        /// 128, so one more is accepted, giving 129, and the next one is rejected as Too many
        /// entries. uap17 entries are checked against this sum but never add to it.
        /// </summary>
        int DependencyCount()
        {
            return PackageDependencyList.Count + Uap13_HostRuntimeDependencyList.Count;
        }
    }

    /// <summary>
    /// Holds one TargetDeviceFamily element. Name, MinVersion and MaxVersionTested must all end up
    /// non-null for a clean parse.
    /// </summary>
    public class TargetDeviceFamily
    {
        public bool IsBadEntry = false;

        /// <summary>
        /// The backing fields are written only through the property setters, apart from their null
        /// initial values.
        /// </summary>
        private string _Name = null;
        private string _MinVersion = null;
        private string _MaxVersionTested = null;
        /// <summary>
        /// Comment text kept for CreateNode. This class's ReadInXmlNodeData reads only attributes
        /// and never adds to this list.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// The setter stores null, or a value that passes Validate_AsciiIdentifier_String. Any
        /// other value is ignored and the previous value stays. During parsing the previous value
        /// is the null set by Clear, so a rejected Name stays null and VerifyRequirements then
        /// flags the entry.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_AsciiIdentifier_String(value))
                    {
                        _Name = value;
                    }
                }
                else
                {
                    _Name = value;
                }
            }
        }

        /// <summary>
        /// Same rule as Name, but with Validate_VersionQuad_String. A rejected value leaves
        /// MinVersion unchanged.
        /// </summary>
        public string MinVersion
        {
            get { return _MinVersion; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))
                    {
                        _MinVersion = value;
                    }
                }
                else
                {
                    _MinVersion = value;
                }
            }
        }
        /// <summary>
        /// Same rule as MinVersion. The version floor methods in Dependencies write through this
        /// setter too, so a value they pass is validated here.
        /// </summary>
        public string MaxVersionTested
        {
            get { return _MaxVersionTested; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))
                    {
                        _MaxVersionTested = value;
                    }
                }
                else
                {
                    _MaxVersionTested = value;
                }
            }
        }
        /// <summary>
        /// A null node yields an empty object with IsBadEntry false. Such an object fails
        /// VerifyRequirements only if it is later parsed; construction alone does not flag it.
        /// </summary>
        public TargetDeviceFamily(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            this.IsBadEntry = false;
            XmlCommentList.Clear();
            // Assigning null through the setters always succeeds, because a null value skips
            // validation.
            this.Name = null;
            this.MinVersion = null;
            this.MaxVersionTested = null;
        }
        /// <summary>
        /// Writes only attributes that are non-null and non-empty, in the order Name, MinVersion,
        /// MaxVersionTested, followed by any comments. The element has no namespace URI, and
        /// NameSpaceDefinitions is not used here.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "TargetDeviceFamily", null);
            if (this.Name != null && Name.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Name");
                attrib.Value = Name;
                Node.Attributes.Append(attrib);
            }
            if (this.MinVersion != null && MinVersion.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("MinVersion");
                attrib.Value = MinVersion;
                Node.Attributes.Append(attrib);
            }
            if (this.MaxVersionTested != null && MaxVersionTested.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("MaxVersionTested");
                attrib.Value = MaxVersionTested;
                Node.Attributes.Append(attrib);
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    Node.AppendChild(comment);
                }
            }
            return Node;
        }


        /// <summary>
        /// Attribute names are matched raw, without Trim_NS, so a prefixed attribute counts as
        /// unknown. A value that a setter rejects is not flagged here; it shows up as a null
        /// property that VerifyRequirements then catches.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            try
            {
                foreach (System.Xml.XmlAttribute attrib in node.Attributes)
                {
                    switch (attrib.Name)
                    {
                        case "Name":
                            this.Name = attrib.Value;
                            break;
                        case "MinVersion":
                            this.MinVersion = attrib.Value;
                            break;
                        case "MaxVersionTested":
                            this.MaxVersionTested = attrib.Value;
                            break;
                        default:
                            {
                                this.IsBadEntry = true;
                                RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                                // continue inside the switch moves on to the next attribute, which
                                // here has the same effect as break.
                                continue;
                            }
                    }
                }
            }
            catch (System.Exception e)
            {
                // A single try wraps the whole loop, so an exception stops reading the remaining
                // attributes. Those attributes stay null and VerifyRequirements then flags the
                // entry as well.
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
            }
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Returns false unless all three attributes ended up non-null after their setters'
        /// validation.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Name == null)
            {
                return false;
            }
            if (this.MinVersion == null)
            {
                return false;
            }
            if (this.MaxVersionTested == null)
            {
                return false;
            }
            return true;
        }
    }
    /// <summary>
    /// Holds one foundation PackageDependency element. Name, Publisher and MinVersion are required;
    /// MaxMajorVersionTested, Optional and ProcessorArchitecture may be absent.
    /// </summary>
    public class PackageDependency
    {
        public bool IsBadEntry = false;

        private string _Name = null;
        private string _Publisher = null;
        private string _MinVersion = null;
        private string _MaxMajorVersionTested = null;
        /// <summary>
        /// Kept as raw text. Unlike the other backing fields, it gets no validation on assignment.
        /// </summary>
        private string _Optional = null;
        private string _ProcessorArchitecture = null;

        /// <summary>
        /// Comment text kept for CreateNode. This class's ReadInXmlNodeData reads only attributes
        /// and never adds to this list.
        /// </summary>
        public List<string> XmlCommentList { get; set; } = new List<string>();

        /// <summary>
        /// Stores null, or a value that passes Validate_AsciiIdentifier_String; a rejected value
        /// leaves the previous value in place.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_AsciiIdentifier_String(value))
                    {
                        _Name = value;
                    }
                }
                else
                {
                    _Name = value;
                }
            }
        }
        /// <summary>
        /// Stores null, or a value that passes Validate_Publisher_2010_v2_String. A rejected
        /// Publisher stays null during parsing, and the entry is then flagged by
        /// VerifyRequirements.
        /// </summary>
        public string Publisher
        {
            get { return _Publisher; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_Publisher_2010_v2_String(value))
                    {
                        _Publisher = value;
                    }
                }
                else
                {
                    _Publisher = value;
                }
            }
        }
        /// <summary>
        /// Stores null or a value accepted by Validate_VersionQuad_String; any other value is
        /// ignored.
        /// </summary>
        public string MinVersion
        {
            get { return _MinVersion; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_VersionQuad_String(value))
                    {
                        _MinVersion = value;
                    }
                }
                else
                {
                    _MinVersion = value;
                }
            }
        }
        /// <summary>
        /// Stores null, or a value accepted by Validate_NumericDecimal_String. A rejected value
        /// leaves this optional attribute null, and nothing flags that.
        /// </summary>
        public string MaxMajorVersionTested
        {
            get { return _MaxMajorVersionTested; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_NumericDecimal_String(value))
                    {
                        _MaxMajorVersionTested = value;
                    }
                }
                else
                {
                    _MaxMajorVersionTested = value;
                }
            }
        }
        /// <summary>
        /// Accepts any value, including an empty string. CreateNode treats an empty string the same
        /// as absent.
        /// </summary>
        public string Optional
        {
            get { return _Optional; }
            set
            {
                _Optional = value;
            }
        }
        /// <summary>
        /// The value is lowercased before validation and stored lowercased, so X64 and x64 both end
        /// up as x64 if the validator accepts the lowercase form. A rejected value leaves the
        /// previous one in place.
        /// </summary>
        public string ProcessorArchitecture
        {
            get { return _ProcessorArchitecture; }
            set
            {
                if (value != null)
                {
                    if (IPackage.GeneralTypes.Statics.Validate_ProcessorArchitectureV2_String(value.ToLower()))
                    {
                        _ProcessorArchitecture = value.ToLower();
                    }
                }
                else
                {
                    _ProcessorArchitecture = value;
                }
            }
        }
        public PackageDependency(XmlNode node)
        {
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        public void Clear()
        {
            this.IsBadEntry = false;
            XmlCommentList.Clear();
            this.Name = null;
            this.Publisher = null;
            this.MinVersion = null;
            this.MaxMajorVersionTested = null;
            this.Optional = null;
            this.ProcessorArchitecture = null;
        }

        /// <summary>
        /// Copies each non-null attribute through its setter, so every value is validated again.
        /// Values that already passed validation pass again. string.Clone returns the same
        /// instance, so the copy shares the strings, which cannot change. Comments and IsBadEntry
        /// are not copied: the clone starts with an empty comment list and IsBadEntry false.
        /// </summary>
        public PackageDependency DeepClone()
        {
            // Passing null runs only Clear, which leaves every attribute null before the copies
            // are made.
            PackageDependency result = new PackageDependency(null);
            if (_Name != null)
            {
                result.Name = (string)_Name.Clone();
            }
            if (_Publisher != null)
            {
                result.Publisher = (string)_Publisher.Clone();
            }
            if (_MinVersion != null)
            {
                result.MinVersion = (string)_MinVersion.Clone();
            }
            if (_MaxMajorVersionTested != null)
            {
                result.MaxMajorVersionTested = (string)_MaxMajorVersionTested.Clone();
            }
            if (_Optional != null)
            {
                result.Optional = (string)_Optional.Clone();
            }
            if (_ProcessorArchitecture != null)
            {
                result.ProcessorArchitecture = (string)_ProcessorArchitecture.Clone();
            }
            return result;
        }
        /// <summary>
        /// Builds a new PackageDependency element with no namespace URI. Non-empty attributes are
        /// written in the order Name, MinVersion, MaxMajorVersionTested and Publisher, then a
        /// uap6-qualified Optional, then any comments. This method can also change
        /// NameSpaceDefinitions.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            XmlNode Node = WriteManifestDoc.CreateNode(XmlNodeType.Element, "PackageDependency", null);
            if (this.Name != null && this.Name.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Name");
                attrib.Value = this.Name;
                Node.Attributes.Append(attrib);
            }
            if (this.MinVersion != null && this.MinVersion.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("MinVersion");
                attrib.Value = this.MinVersion;
                Node.Attributes.Append(attrib);
            }
            if (this.MaxMajorVersionTested != null && this.MaxMajorVersionTested.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("MaxMajorVersionTested");
                attrib.Value = this.MaxMajorVersionTested;
                Node.Attributes.Append(attrib);
            }
            if (this.Publisher != null && this.Publisher.Length > 0)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Publisher");
                attrib.Value = this.Publisher;
                Node.Attributes.Append(attrib);
            }
            // Optional is written only when non-empty, and it is qualified with the uap6 namespace
            // rather than left unqualified.
            if (Optional != null)
            {
                if (Optional.Length > 0)
                {
                    // If the uap6 URI is not yet known, it is registered under the prefix uap6 and
                    // looked up again. Calling CreateNode can therefore add an entry to the
                    // caller's NameSpaceDefinitions.
                    var NameSpace1 = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                    if (NameSpace1 == null)
                    {
                        NameSpaceDefinitions.AddToList("uap6", IPackage.Uap6.DeclareNameSpace.uri);
                        NameSpace1 = NameSpaceDefinitions.FindByUrl(IPackage.Uap6.DeclareNameSpace.uri);
                    }
                    // The three-argument CreateAttribute takes a prefix, a local name and a
                    // namespace URI. Here the prefix comes from Key and the URI from Value, so the
                    // attribute is bound to the registered namespace.
                    XmlAttribute attrib = WriteManifestDoc.CreateAttribute(NameSpace1.Key, "Optional", NameSpace1.Value);
                    attrib.Value = this.Optional;
                    Node.Attributes.Append(attrib); // Force a namespace
                }
            }

            if (this.ProcessorArchitecture != null)
            {
                XmlAttribute attrib = WriteManifestDoc.CreateAttribute("Architecture");
                attrib.Value = this.ProcessorArchitecture;
            }
            if (XmlCommentList != null)
            {
                foreach (var item in XmlCommentList)
                {
                    XmlComment comment = WriteManifestDoc.CreateComment(item);
                    Node.AppendChild(comment);
                }
            }
            return Node;
        }

        /// <summary>
        /// Attribute names go through Trim_NS, so uap6:Optional and Optional both land on Optional.
        /// Each attribute has its own try, so one throwing setter does not stop the rest. The outer
        /// try covers enumerating node.Attributes itself. Finally, the required attributes are
        /// checked.
        /// </summary>
        private void ReadInXmlNodeData(XmlNode node)
        {
            try
            {
                foreach (System.Xml.XmlAttribute attrib in node.Attributes)
                {
                    try
                    {
                        switch (IPackage.GeneralTypes.Statics.Trim_NS(attrib.Name))
                        {
                            case "Name":
                                this.Name = attrib.Value;
                                break;
                            case "Publisher":
                                this.Publisher = attrib.Value;
                                break;
                            case "MinVersion":
                                this.MinVersion = attrib.Value;
                                break;
                            case "MaxMajorVersionTested":
                                this.MaxMajorVersionTested = attrib.Value;
                                break;
                            case "Optional":
                                this.Optional = attrib.Value;
                                break;
                            case "ProcessorArchitecture":
                            // Both spellings map to the same property, and the value read last
                            // wins.
                            case "Architecture":
                                this.ProcessorArchitecture = attrib.Value;
                                break;
                            case "Type":
                                // We just skip over to process what we should and ignore anything that looks like a framework type.
                                break;
                            default:
                                {
                                    // Unknown attributes are flagged and logged, but the element
                                    // is still kept as long as its required attributes are
                                    // present.
                                    this.IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attrib.Name, attrib.Value, node.Name);
                                    break;
                                }
                        }
                    }
                    catch (System.Exception e)
                    {
                        // Logs against the element's name and continues with the next attribute.
                        this.IsBadEntry = true;
                        RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
                    }
                }
            }
            catch (System.Exception e)
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
            }
            if (!VerifyRequirements())
            {
                this.IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }

        /// <summary>
        /// Returns false when any required attribute is null, either because it was missing or
        /// because its setter rejected the value.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (this.Name == null)
            {
                return false;
            }
            if (this.Publisher == null)
            {
                return false;
            }
            if (this.MinVersion == null)
            {
                return false;
            }
            return true;
        }
    }
}
