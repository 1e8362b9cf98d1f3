/*
 * Holds the parsed contents of a manifest Extensions element as one list per XML namespace, and
 * rebuilds that element for writing. The constructor calls Clear and then reads each child node.
 * It routes Extension elements by their namespace prefix into the matching list, keeps comments,
 * and caps the combined total at 10000; any problem sets IsBadEntry and is logged rather than
 * thrown. CreateNode writes the comments first and then each list in a fixed order, registering
 * the extra namespaces it needs. The remaining methods search these lists for COM, type library,
 * activatable class and virtualization entries, and add COM proxy stub and interface entries, some
 * of them built from a virtual registry and the PE headers of files under a temp folder.
 */
using RepackageMsix.IPackage.Com;
using RepackageMsix.PeInfo;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
namespace RepackageMsix.IPackage.Foundation
{
    /// <summary>
    /// Instances are mutable and every list starts empty. The per-namespace lists are public
    /// properties with setters, so other code can add to or replace them; CreateNode skips any list
    /// it finds null, while Clear, AnyPackageExtensions and CountPkgExtensions expect every list to
    /// be non-null.
    /// </summary>
    public class PackageExtensions
    {
        /// <summary>
        /// Becomes true on any attribute, an unknown child element, a child extension that reports
        /// itself bad, a child rejected by the 10000 cap, or an exception while reading one child;
        /// nothing in this class resets it except Clear. The good entries read so far are kept, so
        /// true means the lists may be incomplete, not that they are empty.
        /// </summary>
        public bool IsBadEntry = false;
        /// <summary>
        /// Text of the XML comments found directly under the Extensions element, each passed
        /// through FormatComment on read. CreateNode writes them back before any extension, so
        /// their original position among the extensions is not kept.
        /// </summary>
        public List<String> XmlCommentList { get; set; } = new List<string>();
        /// <summary>
        /// One list per extension namespace. Reading puts an unprefixed Extension here and a
        /// prefixed one in the list whose prefix matches; writing emits the lists in the order they
        /// are declared, Foundation first and Rescap4 last.
        /// </summary>
        public List<PackageExtension> ExtensionList_Foundation { get; set; } = new List<PackageExtension>();
        public List<global::RepackageMsix.IPackage.Desktop2.PackageExtension> ExtensionList_Desktop2 { get; set; } = new List<global::RepackageMsix.IPackage.Desktop2.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Desktop6.PackageExtension> ExtensionList_Desktop6 { get; set; } = new List<global::RepackageMsix.IPackage.Desktop6.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Desktop7.PackageExtension> ExtensionList_Desktop7 { get; set; } = new List<global::RepackageMsix.IPackage.Desktop7.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Desktop8.PackageExtension> ExtensionList_Desktop8 { get; set; } = new List<global::RepackageMsix.IPackage.Desktop8.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Desktop10.PackageExtension> ExtensionList_Desktop10 { get; set; } = new List<global::RepackageMsix.IPackage.Desktop10.PackageExtension>();
        /// <summary>
        /// COM interface entries live here. The proxy stub and interface helpers below both search
        /// and grow this list, looking only at entries whose Category is windows.comInterface.
        /// </summary>
        public List<global::RepackageMsix.IPackage.Com.PackageExtension> ExtensionList_Com { get; set; } = new List<global::RepackageMsix.IPackage.Com.PackageExtension>();
        /// <summary>
        /// Searched for windows.comServer definitions (CLSIDs and ProgIds) and, together with the
        /// Com list, for proxy stub CLSID references.
        /// </summary>
        public List<global::RepackageMsix.IPackage.Com4.PackageExtension> ExtensionList_Com4 { get; set; } = new List<global::RepackageMsix.IPackage.Com4.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Uap6.PackageExtension> ExtensionList_Uap6 { get; set; } = new List<global::RepackageMsix.IPackage.Uap6.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Uap7.PackageExtension> ExtensionList_Uap7 { get; set; } = new List<global::RepackageMsix.IPackage.Uap7.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Uap8.PackageExtension> ExtensionList_Uap8 { get; set; } = new List<global::RepackageMsix.IPackage.Uap8.PackageExtension>();
        /// <summary>
        /// Also holds the windows.installedLocationVirtualization entry that
        /// CreatePackageExtension_InstalledLocationVirtualization adds when none is present.
        /// </summary>
        public List<global::RepackageMsix.IPackage.Uap10.PackageExtension> ExtensionList_Uap10 { get; set; } = new List<global::RepackageMsix.IPackage.Uap10.PackageExtension>();
        public List<global::RepackageMsix.IPackage.Rescap4.PackageExtension> ExtensionList_Rescap4 { get; set; } = new List<global::RepackageMsix.IPackage.Rescap4.PackageExtension>();

        /// <summary>
        /// Passing null yields an empty instance with IsBadEntry false; otherwise the node is
        /// parsed at once. Callers should check IsBadEntry afterwards, because parsing problems are
        /// logged, not thrown.
        /// </summary>
        public PackageExtensions(XmlNode node)
        {
            // The property initializers already create empty lists; Clear also forces IsBadEntry
            // to false before reading starts, so the 10000 cap counts only the entries taken from
            // this node.
            Clear();
            if (node != null)
            {
                ReadInXmlNodeData(node);
            }
        }
        /// <summary>
        /// Empties every list and resets IsBadEntry, leaving the instance as if built from null. It
        /// calls Clear on each list property, so each must be non-null when this runs.
        /// </summary>
        public void Clear()
        {
            IsBadEntry = false;
            XmlCommentList.Clear();
            ExtensionList_Foundation.Clear();
            ExtensionList_Desktop2.Clear();
            ExtensionList_Desktop6.Clear();
            ExtensionList_Desktop7.Clear();
            ExtensionList_Desktop8.Clear();
            ExtensionList_Desktop10.Clear();
            ExtensionList_Com.Clear();
            ExtensionList_Com4.Clear();
            ExtensionList_Uap6.Clear();
            ExtensionList_Uap7.Clear();
            ExtensionList_Uap8.Clear();
            ExtensionList_Uap10.Clear();
            ExtensionList_Rescap4.Clear();
        }
        /// <summary>
        /// Builds a fresh Extensions element in WriteManifestDoc without attaching it; the caller
        /// must insert the returned node. Each stored extension builds its own child node.
        /// NameSpaceDefinitions is changed as a side effect whenever Com, Com4, Uap6, Uap7, Uap8,
        /// Uap10 or Rescap4 entries are present. An instance whose lists are all empty still yields
        /// an Extensions element, so callers can test AnyPackageExtensions first.
        /// </summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            // The element is created with a null namespace URI and an unprefixed name.
            XmlNode AppNode1 = WriteManifestDoc.CreateNode(XmlNodeType.Element, "Extensions", null);
            if (XmlCommentList != null)
            {
                // Comments go first, in stored order, ahead of every extension.
                foreach (String Comment in XmlCommentList)
                {
                    XmlComment XmlComment = WriteManifestDoc.CreateComment(Comment);
                    AppNode1.AppendChild(XmlComment);
                }
            }
            // Each block below appends its list's nodes in list order. The blocks run in a fixed
            // sequence, so the output groups extensions by namespace instead of following the
            // order in which they were read.
            if (ExtensionList_Foundation != null)
            {
                foreach (global::RepackageMsix.IPackage.Foundation.PackageExtension ExtensionFoundation in ExtensionList_Foundation)
                {
                    XmlNode AppNode2 = ExtensionFoundation.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Desktop2 != null)
            {
                foreach (global::RepackageMsix.IPackage.Desktop2.PackageExtension ExtensionDesktop2 in ExtensionList_Desktop2)
                {
                    XmlNode AppNode2 = ExtensionDesktop2.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Desktop6 != null)
            {
                foreach (global::RepackageMsix.IPackage.Desktop6.PackageExtension ExtensionDesktop6 in ExtensionList_Desktop6)
                {
                    XmlNode AppNode2 = ExtensionDesktop6.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Desktop7 != null)
            {
                foreach (global::RepackageMsix.IPackage.Desktop7.PackageExtension ExtensionDesktop7 in ExtensionList_Desktop7)
                {
                    // The Desktop7, Desktop8, Desktop10 and Com4 types take the element name as a
                    // third argument; this class always passes Extension.
                    XmlNode AppNode2 = ExtensionDesktop7.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension");
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Desktop8 != null)
            {
                foreach (global::RepackageMsix.IPackage.Desktop8.PackageExtension ExtensionDesktop8 in ExtensionList_Desktop8)
                {
                    XmlNode AppNode2 = ExtensionDesktop8.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension");
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Desktop10 != null)
            {
                foreach (global::RepackageMsix.IPackage.Desktop10.PackageExtension ExtensionDesktop10 in ExtensionList_Desktop10)
                {
                    XmlNode AppNode2 = ExtensionDesktop10.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension");
                    AppNode1.AppendChild(AppNode2);
                }
            }
            // From here on a namespace is registered only when its list has entries, so a
            // namespace with no extensions is not added to NameSpaceDefinitions.
            if (ExtensionList_Com != null && ExtensionList_Com.Count > 0)
            {
                // FindByUrl is asked for the namespace URI; only when it returns null is the URI
                // added, with the fixed prefix com, so repeated CreateNode calls do not add it
                // twice. Registration happens before the children are built.
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("com", global::RepackageMsix.IPackage.Com.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Com.PackageExtension ExtensionCom in ExtensionList_Com)
                {
                    XmlNode AppNode2 = ExtensionCom.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Com4 != null && ExtensionList_Com4.Count > 0)
            {
                // Same pattern as the Com block: register the Com4 URI under com4 if FindByUrl
                // does not know it, then build each child with the element name Extension.
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Com4.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("com4", global::RepackageMsix.IPackage.Com4.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Com4.PackageExtension ExtensionCom4 in ExtensionList_Com4)
                {
                    XmlNode AppNode2 = ExtensionCom4.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extension");
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Uap6 != null && ExtensionList_Uap6.Count > 0)
            {
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap6", global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Uap6.PackageExtension ExtensionUap6 in ExtensionList_Uap6)
                {
                    XmlNode AppNode2 = ExtensionUap6.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Uap7 != null && ExtensionList_Uap7.Count > 0)
            {
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap7", global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Uap7.PackageExtension ExtensionUap7 in ExtensionList_Uap7)
                {
                    XmlNode AppNode2 = ExtensionUap7.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Uap8 != null && ExtensionList_Uap8.Count > 0)
            {
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap8.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap8", global::RepackageMsix.IPackage.Uap8.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Uap8.PackageExtension ExtensionUap8 in ExtensionList_Uap8)
                {
                    XmlNode AppNode2 = ExtensionUap8.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            if (ExtensionList_Uap10 != null && ExtensionList_Uap10.Count > 0)
            {
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("uap10", global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Uap10.PackageExtension ExtensionUap10 in ExtensionList_Uap10)
                {
                    XmlNode AppNode2 = ExtensionUap10.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }
            // Rescap4 is the last group, so its extensions are always the final children of the
            // element.
            if (ExtensionList_Rescap4 != null && ExtensionList_Rescap4.Count > 0)
            {
                if (NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IPackage.Rescap4.DeclareNameSpace.uri) == null)
                {
                    NameSpaceDefinitions.AddToList("rescap4", global::RepackageMsix.IPackage.Rescap4.DeclareNameSpace.uri);
                }
                foreach (global::RepackageMsix.IPackage.Rescap4.PackageExtension ExtensionRescap4 in ExtensionList_Rescap4)
                {
                    XmlNode AppNode2 = ExtensionRescap4.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
                    AppNode1.AppendChild(AppNode2);
                }
            }

            // May hold only comments, or nothing at all, when every list is empty.
            return AppNode1;
        }
        /// <summary>
        /// Checks the lists in declaration order and returns at the first non-empty one. Comments
        /// count, so an element holding only comments reports true.
        /// </summary>
        public bool AnyPackageExtensions()
        {
            if (XmlCommentList.Count > 0) return true;

            if (ExtensionList_Foundation.Count > 0) return true;
            if (ExtensionList_Desktop2.Count > 0) return true;
            if (ExtensionList_Desktop6.Count > 0) return true;
            if (ExtensionList_Desktop7.Count > 0) return true;
            if (ExtensionList_Desktop8.Count > 0) return true;
            if (ExtensionList_Desktop10.Count > 0) return true;
            if (ExtensionList_Com.Count > 0) return true;
            if (ExtensionList_Com4.Count > 0) return true;
            if (ExtensionList_Uap6.Count > 0) return true;
            if (ExtensionList_Uap7.Count > 0) return true;
            if (ExtensionList_Uap8.Count > 0) return true;
            if (ExtensionList_Uap10.Count > 0) return true;
            if (ExtensionList_Rescap4.Count > 0) return true;
            return false;
        }
        /// <summary>
        /// Registers the DLL behind a CLSID as a COM proxy stub, using the virtual registry to find
        /// the DLL. Nothing is added if a windows.comInterface proxy stub already uses this CLSID,
        /// if the CLSID key is missing under both the machine and the user class roots, or if the
        /// key has neither an InProcServer32 nor an InProcHandler subkey. These cases are silent;
        /// the method returns nothing either way.
        /// </summary>
        public void AddComProxyDll(VRegClass virtualRegistry, string clsid, string CurrentTempFolder)
        {
            string BracketFree;
            string BracketEmbraced;

            // The CLSID may arrive with or without braces. Any input containing an opening brace
            // is treated as fully wrapped and loses its first and last characters: {1234-AB} gives
            // 1234-AB, while 1234-AB is kept as is and wrapped to {1234-AB} for the registry path.
            if (clsid.Contains('{'))
            {
                BracketFree = clsid.Substring(1, clsid.Length - 2);
                BracketEmbraced = clsid;
            }
            else
            {
                BracketFree = clsid;
                BracketEmbraced = "{" + clsid + "}";
            }

            // After the scan these hold the last windows.comInterface extension and the last
            // ComInterface seen, which is where a new stub will be attached.
            global::RepackageMsix.IPackage.Com.PackageExtension? PackageExtension_Register = null;
            global::RepackageMsix.IPackage.Com.ComInterface? ComInterface_Register = null;
            foreach (var v in ExtensionList_Com)
            {
                // Only extensions whose Category equals windows.comInterface exactly are scanned;
                // other Com categories are ignored.
                if (v.Category.Equals("windows.comInterface"))
                {
                    PackageExtension_Register = v;
                    foreach (var av in v.ComInterfaces)
                    {
                        ComInterface_Register = av;
                        foreach (var aw in av.ProxyStubList)
                        {
                            // The match is on the brace-free form and is case-sensitive, so a stub
                            // whose class Id differs only in case or still carries braces does not
                            // count as a duplicate.
                            if (aw.BaseClass.Id.Equals(BracketFree))
                            {
                                // Returning from inside the scan leaves everything untouched, so
                                // repeated calls with the same CLSID add nothing.
                                return;
                            }
                        }
                    }
                }
            }
            // The machine-wide class root is tried first; the per-user root, whose path holds the
            // literal text [{AppVCurrentUserSID}], is only a fallback.
            VRegKey? CLSIDKey = virtualRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID\\" + BracketEmbraced);
            if (CLSIDKey == null)
                CLSIDKey = virtualRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\CLSID\\" + BracketEmbraced);
            if (CLSIDKey != null)
            {
                // InProcServer32 takes precedence over InProcHandler when both exist; the DLL path
                // comes from the chosen key's default value.
                VRegKey? InprocKey = CLSIDKey.FindSubkey("InProcServer32");
                if (InprocKey == null)
                    InprocKey = CLSIDKey.FindSubkey("InProcHandler");

                if (InprocKey != null)
                {
                    // The converted path is used both in the manifest entries and, appended to
                    // CurrentTempFolder, for reading the file itself.
                    string Path =StaticClass.ReplaceIfVarFormPath(InprocKey.DefaultValueString);

                    // With no other source for a name, the class's display name is just its
                    // brace-free CLSID.
                    global::RepackageMsix.IPackage.Com.ComClass NewComClass = new global::RepackageMsix.IPackage.Com.ComClass(null);
                    NewComClass.Id = BracketFree;
                    NewComClass.DisplayName = BracketFree;

                    // The Com2 ProxyStubDll records the DLL path and the processor architecture
                    // read from the file, and is attached to the class rather than to the
                    // interface.
                    global::RepackageMsix.IPackage.Com2.ProxyStubDll NewProxyStub = new global::RepackageMsix.IPackage.Com2.ProxyStubDll(null);
                    NewProxyStub.Path = Path;
                    // The file is opened at CurrentTempFolder plus a backslash plus Path, so Path
                    // has to be relative to that folder.
                    AnalyzedPeInfo? FileInfo = new AnalyzedPeInfo(CurrentTempFolder + "\\" + NewProxyStub.Path);
                    if (FileInfo != null)
                    {
                        // Only two architecture values are produced: x64 and arm64 images both map
                        // to x64, and every other ExeBitType value maps to x86.
                        switch (FileInfo.bitwin.exebittype)
                        {
                            case ExeBitType.x64:
                            case ExeBitType.arm64:
                                NewProxyStub.ProcessorArchitecture = "x64";
                                break;
                            default:
                                NewProxyStub.ProcessorArchitecture = "x86";
                                break;
                        }
                    }
                    else
                    {
                        NewProxyStub.ProcessorArchitecture = "x64";
                    }
                    NewComClass.Com2_ProxyStubDllList.Add(NewProxyStub);

                    // The Com ProxyStub carries the same path and points at the class built above
                    // through BaseClass, whose Id is what the duplicate scan compares on later
                    // calls.
                    global::RepackageMsix.IPackage.Com.ProxyStub NewProxyStub2 = new global::RepackageMsix.IPackage.Com.ProxyStub(null);
                    NewProxyStub2.BaseClass = NewComClass;
                    NewProxyStub2.Path = Path;
                    // Attachment falls back level by level. It uses the last ComInterface if one
                    // was seen, then a new ComInterface in the last windows.comInterface
                    // extension, and otherwise a new extension appended to ExtensionList_Com.
                    if (ComInterface_Register == null)
                    {
                        global::RepackageMsix.IPackage.Com.ComInterface NewComInterface = new global::RepackageMsix.IPackage.Com.ComInterface(null);
                        NewComInterface.ProxyStubList.Add(NewProxyStub2);
                        if (PackageExtension_Register == null)
                        {
                            // A new extension gets the windows.comInterface category so that later
                            // scans in this class find it.
                            global::RepackageMsix.IPackage.Com.PackageExtension NewPackageExtensions = new global::RepackageMsix.IPackage.Com.PackageExtension(null);
                            NewPackageExtensions.Category = "windows.comInterface";
                            NewPackageExtensions.ComInterfaces.Add(NewComInterface);
                            ExtensionList_Com.Add(NewPackageExtensions);
                        }
                        else
                        {
                            PackageExtension_Register.ComInterfaces.Add(NewComInterface);
                        }
                    }
                    else
                    {
                        ComInterface_Register.ProxyStubList.Add(NewProxyStub2);
                    }
                }
            }
        }
        /// <summary>
        /// Same flow as the three-argument overload. The difference is that a DisplayName value
        /// under the CLSID key, when present, sets the class's display name.
        /// </summary>
        public void AddComProxyDll(VRegClass virtualRegistry, string clsid, string appid, string filepath, String CurrentTempFolder)
        {
            string BracketFree;
            string BracketEmbraced;

            if (clsid.Contains('{'))
            {
                BracketFree = clsid.Substring(1, clsid.Length - 2);
                BracketEmbraced = clsid;
            }
            else
            {
                BracketFree = clsid;
                BracketEmbraced = "{" + clsid + "}";
            }

            global::RepackageMsix.IPackage.Com.PackageExtension? PackageExtension_Register = null;
            global::RepackageMsix.IPackage.Com.ComInterface? ComInterface_Register = null;
            foreach (var v in ExtensionList_Com)
            {
                if (v.Category.Equals("windows.comInterface"))
                {
                    PackageExtension_Register = v;
                    foreach (var av in v.ComInterfaces)
                    {
                        ComInterface_Register = av;
                        foreach (var aw in av.ProxyStubList)
                        {
                            if (aw.BaseClass.Id.Equals(BracketFree))
                            {
                                return;
                            }
                        }
                    }
                }
            }
            VRegKey? CLSIDKey = virtualRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Classes\\CLSID\\" + BracketEmbraced);
            if (CLSIDKey == null)
                CLSIDKey = virtualRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Classes\\CLSID\\" + BracketEmbraced);
            if (CLSIDKey != null)
            {
                // DisplayName is read as a value of the CLSID key itself, before the in-process
                // subkey is chosen; it is only used if that subkey exists.
                VRegItem? displayNameItem = CLSIDKey.FindSubItem("DisplayName");
                VRegKey? InprocKey = CLSIDKey.FindSubkey("InProcServer32");
                if (InprocKey == null)
                    InprocKey = CLSIDKey.FindSubkey("InProcHandler");

                if (InprocKey != null)
                {
                    string stempath = StaticClass.ReplaceIfVarFormPath(InprocKey.DefaultValueString);

                    global::RepackageMsix.IPackage.Com.ComClass NewComClass = new global::RepackageMsix.IPackage.Com.ComClass(null);
                    NewComClass.Id = BracketFree;
                    NewComClass.DisplayName = BracketFree;
                    // The display name becomes the ToString text of what Reg_DataArrayToDword
                    // returns for the value's data; without the value, the brace-free CLSID
                    // remains.
                    if (displayNameItem != null)
                        NewComClass.DisplayName = StaticClass.Reg_DataArrayToDword(displayNameItem.Data).ToString();

                    global::RepackageMsix.IPackage.Com2.ProxyStubDll NewProxyStub = new global::RepackageMsix.IPackage.Com2.ProxyStubDll(null);
                    NewProxyStub.Path = stempath;
                    AnalyzedPeInfo? FileInfo = new AnalyzedPeInfo(CurrentTempFolder + "\\" + NewProxyStub.Path);

                    if (FileInfo != null)
                    {
                        // Same mapping as in the other overload: x64 and arm64 give x64, anything
                        // else gives x86.
                        switch (FileInfo.bitwin.exebittype)
                        {
                            case ExeBitType.x64:
                            case ExeBitType.arm64:
                                NewProxyStub.ProcessorArchitecture = "x64";
                                break;
                            default:
                                NewProxyStub.ProcessorArchitecture = "x86";
                                break;
                        }
                    }
                    else
                    {
                        NewProxyStub.ProcessorArchitecture = "x64";
                    }
                    NewComClass.Com2_ProxyStubDllList.Add(NewProxyStub);


                    global::RepackageMsix.IPackage.Com.ProxyStub NewProxyStub2 = new global::RepackageMsix.IPackage.Com.ProxyStub(null);
                    NewProxyStub2.BaseClass = NewComClass;
                    NewProxyStub2.Path = stempath;
                    // Attached with the same fallback order as in the other overload: last
                    // ComInterface, last windows.comInterface extension, or a new extension.
                    if (ComInterface_Register == null)
                    {
                        global::RepackageMsix.IPackage.Com.ComInterface NewComInterface = new global::RepackageMsix.IPackage.Com.ComInterface(null);
                        NewComInterface.ProxyStubList.Add(NewProxyStub2);
                        if (PackageExtension_Register == null)
                        {
                            global::RepackageMsix.IPackage.Com.PackageExtension NewPackageExtensions = new global::RepackageMsix.IPackage.Com.PackageExtension(null);
                            NewPackageExtensions.Category = "windows.comInterface";
                            NewPackageExtensions.ComInterfaces.Add(NewComInterface);
                            ExtensionList_Com.Add(NewPackageExtensions);
                        }
                        else
                        {
                            PackageExtension_Register.ComInterfaces.Add(NewComInterface);
                        }
                    }
                    else
                    {
                        ComInterface_Register.ProxyStubList.Add(NewProxyStub2);
                    }
                }
            }
        }
        /// <summary>
        /// Ensures the windows.comInterface tree holds an Interface for interfaceid and, unless the
        /// universal marshaller is requested, a ProxyStub for comclassid2proxy. It creates each
        /// missing level (extension, ComInterface, Interface, ProxyStub) in turn. The returned text
        /// has one CRLF-terminated line per item added, so an empty string means everything was
        /// already present. When xmlComment is given, it is formatted and attached to each newly
        /// created level.
        /// </summary>
        public string AddComInterfaceIdAndOptionallyProxyStub(string interfaceid, string comclassid2proxy, bool useUniversalMarshaller, string displayname, string path2dll, String CurrentTempFolder, string? tlbid = null, string? xmlComment = null)
        {
            string status = "";
            global::RepackageMsix.IPackage.Com.PackageExtension? PackageExtension_Register = null;
            ComInterface? ComInterface_Register = null;
            Interface? Interface_Register = null;
            ProxyStub? ProxyStub_Register = null;
            // One pass records the last windows.comInterface extension and its last ComInterface,
            // plus any existing Interface and ProxyStub that match. Matches are searched across
            // all ComInterfaces, not only the last.
            foreach (var v in ExtensionList_Com)
            {
                if (v.Category.Equals("windows.comInterface"))
                {
                    PackageExtension_Register = v;
                    foreach (var av in v.ComInterfaces)
                    {
                        ComInterface_Register = av;
                        foreach (var aw in av.InterfaceList)
                        {
                            // An Interface counts as existing only if its Id equals interfaceid
                            // and its ProxyStubClsid equals comclassid2proxy, both compared
                            // case-sensitively. The same Id with another proxy CLSID, or with
                            // none, leads to a new Interface being added.
                            if (aw.Id != null && aw.Id.Equals(interfaceid))
                            {
                                if (aw.ProxyStubClsid != null && aw.ProxyStubClsid.Equals(comclassid2proxy))
                                    Interface_Register = aw;
                            }
                        }
                        foreach (var aw in av.ProxyStubList)
                        {
                            // A ProxyStub is matched by its class Id alone, independent of the
                            // interface.
                            if (aw.BaseClass.Id != null && aw.BaseClass.Id.Equals(comclassid2proxy))
                            {
                                ProxyStub_Register = aw;
                            }
                        }
                    }
                }
            }
            // If the scan found no windows.comInterface extension, a new one is appended and the
            // following steps build inside it.
            if (PackageExtension_Register == null)
            {
                PackageExtension_Register = new global::RepackageMsix.IPackage.Com.PackageExtension(null);
                PackageExtension_Register.Category = "windows.comInterface";
                if (xmlComment != null)
                    PackageExtension_Register.XmlCommentList.Add(xmlComment.FormatComment());
                ExtensionList_Com.Add(PackageExtension_Register);
                status += "Added AppXManifest Package-level Com.Extension windows.comInterface.\r\n";
            }
            // A new ComInterface is created only when no windows.comInterface extension had one;
            // otherwise the last one found is reused.
            if (ComInterface_Register == null)
            {
                ComInterface_Register = new global::RepackageMsix.IPackage.Com.ComInterface(null);
                if (xmlComment != null)
                    ComInterface_Register.XmlCommentList.Add(xmlComment.FormatComment());
                PackageExtension_Register.ComInterfaces.Add(ComInterface_Register);
                status += "Added Com.ComInterface windows.comInterface.\r\n";
            }
            if (Interface_Register == null)
            {
                Interface_Register = new global::RepackageMsix.IPackage.Com.Interface(null);
                if (xmlComment != null)
                    Interface_Register.XmlCommentList.Add(xmlComment.FormatComment());
                Interface_Register.Id = interfaceid;
                // The interface is described either by a type library with the universal
                // marshaller or by a proxy stub CLSID, never both.
                if (useUniversalMarshaller == true)
                {
                    Interface_Register.UseUniversalMarshaler = true;
                    Interface_Register.TypelibRef = new global::RepackageMsix.IPackage.Com.TypelibRef(null);
                    // tlbid defaults to null; Guid_RemoveBrackets strips its braces before it is
                    // stored, and the type library version is always written as 1.0.
                    Interface_Register.TypelibRef.Id = StaticClass.Guid_RemoveBrackets(tlbid);
                    Interface_Register.TypelibRef.VersionNumber = "1.0";
                    ComInterface_Register.InterfaceList.Add(Interface_Register);
                    status += "Added windows.comInterface Interface with Universal Marshaller.\r\n";
                }
                else
                {
                    // comclassid2proxy is stored as given, with no brace handling, so later
                    // lookups only match it in that same form.
                    Interface_Register.ProxyStubClsid = comclassid2proxy;
                    ComInterface_Register.InterfaceList.Add(Interface_Register);
                    status += "Added windows.comInterface Interface with ProxyStubClsid.\r\n";
                }
            }
            // A proxy stub is only built when the universal marshaller is not used and displayname
            // is non-null. An existing ProxyStub for the CLSID is left unchanged.
            if (useUniversalMarshaller == false && displayname != null)
            {
                if (ProxyStub_Register == null)
                {
                    ProxyStub_Register = new global::RepackageMsix.IPackage.Com.ProxyStub(null);
                    if (xmlComment != null)
                        ProxyStub_Register.XmlCommentList.Add(xmlComment.FormatComment());
                    ProxyStub_Register.BaseClass = new global::RepackageMsix.IPackage.Com.ComClass(null);
                    ProxyStub_Register.BaseClass.Id = comclassid2proxy;
                    ProxyStub_Register.BaseClass.DisplayName = displayname;
                    // path2dll goes through ReplaceIfVarFormPath; when it is null, this method
                    // does not set the stub's Path.
                    if (path2dll != null)
                        ProxyStub_Register.Path = path2dll.ReplaceIfVarFormPath();
                    // The Com2 ProxyStubDll mirrors the stub's path and carries the architecture
                    // read from the file under CurrentTempFolder, with the same mapping: x64 and
                    // arm64 give x64, anything else gives x86.
                    global::RepackageMsix.IPackage.Com2.ProxyStubDll proxy1 = new global::RepackageMsix.IPackage.Com2.ProxyStubDll(null);
                    proxy1.Path = ProxyStub_Register.Path;
                    AnalyzedPeInfo? FileInfo = new AnalyzedPeInfo(CurrentTempFolder + "\\" + proxy1.Path);
                    if (FileInfo != null)
                    {
                        switch (FileInfo.bitwin.exebittype)
                        {
                            case ExeBitType.x64:
                            case ExeBitType.arm64:
                                proxy1.ProcessorArchitecture = "x64";
                                break;
                            default:
                                proxy1.ProcessorArchitecture = "x86";
                                break;
                        }
                    }
                    else
                    {
                        proxy1.ProcessorArchitecture = "x64";
                    }
                    ProxyStub_Register.BaseClass.Com2_ProxyStubDllList.Add(proxy1);
                    status += "Added windows.comInterface ProxyStub.\r\n";
                    // The new stub goes into the ComInterface chosen above, which need not be the
                    // one holding a matching Interface.
                    ComInterface_Register.ProxyStubList.Add(ProxyStub_Register);
                }
            }
            // Example: a first call on an empty instance, with useUniversalMarshaller false and a
            // display name, returns four lines, for the extension, the ComInterface, the Interface
            // with ProxyStubClsid, and the ProxyStub.
            return status;
        }
        /// <summary>
        /// Reports whether any Interface in a windows.comInterface extension, in either the Com or
        /// the Com4 list, names Clsid as its ProxyStubClsid. Both sides are lowercased, so case
        /// differences are ignored, but braces are not stripped, so {1234} and 1234 do not match. A
        /// null Clsid throws once an interface with a ProxyStubClsid is reached.
        /// </summary>
        public bool FindPackageExtension_ComClsidReference(string Clsid)
        {
            if (ExtensionList_Com != null)
            {
                foreach (var e in ExtensionList_Com)
                {
                    if (e.Category.Equals("windows.comInterface"))
                    {
                        foreach (var f in e.ComInterfaces)
                        {
                            foreach (var i in f.InterfaceList)
                            {
                                if (i.ProxyStubClsid != null && i.ProxyStubClsid.ToLower().Equals(Clsid.ToLower()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }
            // Com4 keeps its interfaces under ComInterfaceList rather than ComInterfaces, but the
            // check is the same.
            if (ExtensionList_Com4 != null)
            {
                foreach (var e in ExtensionList_Com4)
                {
                    if (e.Category.Equals("windows.comInterface"))
                    {
                        foreach (global::RepackageMsix.IPackage.Com4.ComInterface f in e.ComInterfaceList)
                        {
                            foreach (global::RepackageMsix.IPackage.Com4.Interface i in f.InterfaceList)
                            {
                                if (i.ProxyStubClsid != null && i.ProxyStubClsid.ToLower().Equals(Clsid.ToLower()))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Looks only at Com4 windows.comServer extensions and leaves the CLSID comparison to
        /// ComServer.HasClsidDefinition; it stops at the first server that reports a match.
        /// </summary>
        public bool FindPackageExtension_ComClsidDefinition(string Clsid)
        {
            if (ExtensionList_Com4 != null)
            {
                foreach (var e in ExtensionList_Com4)
                {
                    if (e.Category.Equals("windows.comServer"))
                    {
                        foreach (global::RepackageMsix.IPackage.Com4.ComServer c4 in e.ComServerList)
                        {
                            if (c4.HasClsidDefinition(Clsid))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Same search as FindPackageExtension_ComClsidDefinition, but returns the first matching
        /// ComServer so the caller can work with it, or null when none matches.
        /// </summary>
        public global::RepackageMsix.IPackage.Com4.ComServer? GetPackageCom4ComServer_ComClsidDefinition(string Clsid)
        {
            if (ExtensionList_Com4 != null)
            {
                foreach (var e in ExtensionList_Com4)
                {
                    if (e.Category.Equals("windows.comServer"))
                    {
                        foreach (global::RepackageMsix.IPackage.Com4.ComServer C4 in e.ComServerList)
                        {
                            if (C4.HasClsidDefinition(Clsid))
                                return C4;
                        }
                    }
                }
            }
            return null;
        }
        /// <summary>
        /// Searches the ProgIds of Com4 windows.comServer servers with an exact, case-sensitive
        /// comparison, returning at the first hit.
        /// </summary>
        public bool FindPackageExtension_ComProgIdDefinition(string ProgId)
        {
            if (ExtensionList_Com4 != null)
            {
                foreach (var e in ExtensionList_Com4)
                {
                    if (e.Category.Equals("windows.comServer"))
                    {
                        foreach (global::RepackageMsix.IPackage.Com4.ComServer c4 in e.ComServerList)
                        {

                            foreach (global::RepackageMsix.IPackage.Com4.ProgId f in c4.ProgIdList)
                            {
                                if (f.Id.Equals(ProgId))
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            return false;
        }
        /// <summary>
        /// Checks only the type libraries of the Com list's windows.comInterface extensions,
        /// comparing Id case-sensitively. A null typelibId returns false without searching, and
        /// null ComInterfaces or TypeLibList collections are skipped.
        /// </summary>
        public bool FindComTypeLib(string typelibId)
        {
            bool ret = false;
            if (ExtensionList_Com != null && typelibId != null)
            {
                foreach (var e in ExtensionList_Com)
                {
                    if (e.Category.Equals("windows.comInterface"))
                    {
                        if (e.ComInterfaces != null)
                        {
                            foreach (var f in e.ComInterfaces)
                            {
                                if (f.TypeLibList != null)
                                {
                                    foreach (var tlb in f.TypeLibList)
                                    {
                                        if (tlb.Id.Equals(typelibId))
                                        {
                                            return true;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return ret;
        }
        /// <summary>
        /// Returns true as soon as any Uap10 extension has at least one
        /// InstalledLocationVirtualization entry; the extension's Category is not checked.
        /// </summary>
        public bool FindPackageExtension_InstalledLocationVirtualization()
        {
            if (ExtensionList_Uap10 != null)
            {
                foreach (var e in ExtensionList_Uap10)
                {
                    if (e.InstalledLocationVirtualizationList != null)
                    {
                        // Reaching the loop body means the list is non-empty, so it returns on the
                        // first element.
                        foreach (var f in e.InstalledLocationVirtualizationList)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Adds the virtualization extension only when none exists and reports whether it added
        /// one, so repeated calls never add a second entry.
        /// </summary>
        public bool CreatePackageExtension_InstalledLocationVirtualization()
        {
            if (FindPackageExtension_InstalledLocationVirtualization() == true)
                return false;
            global::RepackageMsix.IPackage.Uap10.PackageExtension NewExtension = new global::RepackageMsix.IPackage.Uap10.PackageExtension(null);
            NewExtension.Category = "windows.installedLocationVirtualization";
            global::RepackageMsix.IPackage.Uap10.InstalledLocationVirtualization NewLocation = new global::RepackageMsix.IPackage.Uap10.InstalledLocationVirtualization(null);
            global::RepackageMsix.IPackage.Uap10.UpdateActions NewActions = new global::RepackageMsix.IPackage.Uap10.UpdateActions(null);
            // All three update actions are set to keep, for added, deleted and modified items
            // alike.
            NewActions.AddedItems = "keep";
            NewActions.DeletedItems = "keep";
            NewActions.ModifiedItems = "keep";
            NewLocation.UpdateActions = NewActions;
            NewExtension.InstalledLocationVirtualizationList.Add(NewLocation);
            ExtensionList_Uap10.Add(NewExtension);
            return true;
        }
        /// <summary>
        /// Returns the first Uap7 extension whose Category equals windows.sharedFonts, compared
        /// case-sensitively, or null.
        /// </summary>
        public global::RepackageMsix.IPackage.Uap7.PackageExtension? FindPackageExtensionUap7SharedFonts()
        {
            foreach (var v in ExtensionList_Uap7)
            {
                if (v.Category.Equals("windows.sharedFonts"))
                {
                    return v;
                }
            }
            return null;
        }
        /// <summary>
        /// Delegates to each Com extension's own FindProxyStubByIid and returns the first non-null
        /// result in list order; Com4 entries are searched separately by FindCom4ProxyStubByIid.
        /// </summary>
        public global::RepackageMsix.IPackage.Com.ProxyStub? FindProxyStubByIid(string Iid)
        {
            foreach (var v in ExtensionList_Com)
            {
                Com.ProxyStub? ProxyStub = v.FindProxyStubByIid(Iid);
                if (ProxyStub != null)
                    return ProxyStub;
            }
            return null;
        }
        /// <summary>
        /// The Com4 counterpart: returns the first Com4 ProxyStub found, in list order, or null.
        /// </summary>
        public global::RepackageMsix.IPackage.Com4.ProxyStub? FindCom4ProxyStubByIid(string Iid)
        {
            foreach (var v in ExtensionList_Com4)
            {
                Com4.ProxyStub? ProxyStub = v.FindProxyStubByIid(Iid);
                if (ProxyStub != null)
                    return ProxyStub;
            }
            return null;
        }
        /// <summary>
        /// Checks only Foundation extensions, under both the in-process and out-of-process
        /// activatable class categories, skipping either when its server object is null. Matching
        /// on ActivatableClassId is case-sensitive.
        /// </summary>
        public bool FindIfActivatableClassInManifest(string name)
        {
            foreach (var v in ExtensionList_Foundation)
            {
                if (v.Category.Equals("windows.activatableClass.inProcessServer") && v.inProcessServer != null)
                {
                    foreach (var d in v.inProcessServer.ActivatableClassList)
                    {
                        if (d.ActivatableClassId.Equals(name))
                        {
                            return true;
                        }
                    }
                }
                if (v.Category.Equals("windows.activatableClass.outOfProcessServer") && v.outOfProcessServer != null)
                {
                    foreach (var d in v.outOfProcessServer.ActivatableClassList)
                    {
                        if (d.ActivatableClassId.Equals(name))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Parses the Extensions element. Every attribute is treated as unexpected, and each child
        /// node is handled inside its own try block, so a failing child is logged and skipped while
        /// the rest are still read.
        /// </summary>
        private void ReadInXmlNodeData(System.Xml.XmlNode node)
        {
            // Every attribute, whatever its name, marks the entry bad and is logged as unknown.
            foreach (XmlAttribute attribute in node.Attributes)
            {
                try
                {
                    GeneralTypes.Statics.Trim_NS(attribute.Name);
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
                }
                catch (Exception ex)
                {
                    // An exception while handling one attribute is logged and does not stop the
                    // loop.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            foreach (System.Xml.XmlNode EachChildNode in node.ChildNodes)
            {
                try
                {
                    // The switch uses the result of Trim_NS, while the prefix is taken from the
                    // full Name below, so prefixed names are expected to reach the Extension case
                    // too.
                    string elementName = GeneralTypes.Statics.Trim_NS(EachChildNode.Name);
                    switch (elementName)
                    {
                        // Comment nodes report the name #comment; their text is kept through
                        // FormatComment so that CreateNode can write it back.
                        case "#comment":
                            XmlCommentList.Add((EachChildNode.InnerText).FormatComment());
                            break;
                        case "Extension":
                            // A name written as prefix:Extension splits into two parts, and
                            // parts[0] picks the list; a plain Extension gives one part and takes
                            // the Foundation branch below, as does any other count.
                            string[] parts = EachChildNode.Name.Split(':');
                            if (parts.Count() == 2)
                            {
                                // Matching uses the literal prefix from the source document,
                                // lowercased, against each namespace's declared prefix. The
                                // namespace URI bound to that prefix is not consulted, and a
                                // declared prefix only matches if it is lowercase.
                                string prefix_Desktop2 = global::RepackageMsix.IPackage.Desktop2.DeclareNameSpace.prefix;
                                string prefix_Desktop6 = global::RepackageMsix.IPackage.Desktop6.DeclareNameSpace.prefix;
                                string prefix_Desktop7 = global::RepackageMsix.IPackage.Desktop7.DeclareNameSpace.prefix;
                                string prefix_Desktop8 = global::RepackageMsix.IPackage.Desktop8.DeclareNameSpace.prefix;
                                string prefix_Desktop10 = global::RepackageMsix.IPackage.Desktop10.DeclareNameSpace.prefix;
                                string prefix_Com = global::RepackageMsix.IPackage.Com.DeclareNameSpace.prefix;
                                string prefix_Com4 = global::RepackageMsix.IPackage.Com4.DeclareNameSpace.prefix;
                                string prefix_Uap6 = global::RepackageMsix.IPackage.Uap6.DeclareNameSpace.prefix;
                                string prefix_Uap7 = global::RepackageMsix.IPackage.Uap7.DeclareNameSpace.prefix;
                                string prefix_Uap8 = global::RepackageMsix.IPackage.Uap8.DeclareNameSpace.prefix;
                                string prefix_Uap10 = global::RepackageMsix.IPackage.Uap10.DeclareNameSpace.prefix;
                                string prefix_Rescap4 = global::RepackageMsix.IPackage.Rescap4.DeclareNameSpace.prefix;

                                // Every branch follows one pattern. It builds the typed extension
                                // from the child node and drops and logs it if it reports itself
                                // bad; otherwise it adds the extension unless the combined count
                                // has reached the cap.
                                if (parts[0].ToLower().Equals(prefix_Desktop2))
                                {
                                    global::RepackageMsix.IPackage.Desktop2.PackageExtension ext = new global::RepackageMsix.IPackage.Desktop2.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        // The cap counts all lists together. With 9999 entries
                                        // stored, the next one is added, bringing the total to
                                        // 10000; every later one sees 10000, is dropped, and is
                                        // logged as Too many entries.
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Desktop2.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    // The break leaves the switch for this child, so the remaining
                                    // prefix tests are not tried once one matches.
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Desktop6))
                                {
                                    global::RepackageMsix.IPackage.Desktop6.PackageExtension ext = new global::RepackageMsix.IPackage.Desktop6.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Desktop6.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Desktop7))
                                {
                                    global::RepackageMsix.IPackage.Desktop7.PackageExtension ext = new global::RepackageMsix.IPackage.Desktop7.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Desktop7.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Desktop8))
                                {
                                    global::RepackageMsix.IPackage.Desktop8.PackageExtension ext = new global::RepackageMsix.IPackage.Desktop8.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Desktop8.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Desktop10))
                                {
                                    global::RepackageMsix.IPackage.Desktop10.PackageExtension ext = new global::RepackageMsix.IPackage.Desktop10.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Desktop10.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Com))
                                {
                                    // Com extensions read here are the ones the COM helper methods
                                    // later search and extend.
                                    global::RepackageMsix.IPackage.Com.PackageExtension ext = new global::RepackageMsix.IPackage.Com.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Com.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Com4))
                                {
                                    global::RepackageMsix.IPackage.Com4.PackageExtension ext = new global::RepackageMsix.IPackage.Com4.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Com4.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Uap6))
                                {
                                    global::RepackageMsix.IPackage.Uap6.PackageExtension ext = new global::RepackageMsix.IPackage.Uap6.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Uap6.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Uap7))
                                {
                                    global::RepackageMsix.IPackage.Uap7.PackageExtension ext = new global::RepackageMsix.IPackage.Uap7.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Uap7.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Uap8))
                                {
                                    global::RepackageMsix.IPackage.Uap8.PackageExtension ext = new global::RepackageMsix.IPackage.Uap8.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Uap8.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Uap10))
                                {
                                    global::RepackageMsix.IPackage.Uap10.PackageExtension ext = new global::RepackageMsix.IPackage.Uap10.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Uap10.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else if (parts[0].ToLower().Equals(prefix_Rescap4))
                                {
                                    global::RepackageMsix.IPackage.Rescap4.PackageExtension ext = new global::RepackageMsix.IPackage.Rescap4.PackageExtension(EachChildNode);
                                    if (ext.IsBadEntry == true)
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    }
                                    else
                                    {
                                        if (CountPkgExtensions() < 10000)
                                            ExtensionList_Rescap4.Add(ext);
                                        else
                                        {
                                            IsBadEntry = true;
                                            RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                        }
                                    }
                                    break;
                                }
                                else
                                {
                                    // An Extension whose prefix matches none of the known
                                    // namespaces is not kept at all; its inner XML is logged as a
                                    // bad value.
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                    break;
                                }
                            }
                            else
                            {
                                // An Extension without a two-part name is read as a foundation
                                // extension, with the same bad-entry and cap checks as the
                                // prefixed kinds.
                                global::RepackageMsix.IPackage.Foundation.PackageExtension ext = new global::RepackageMsix.IPackage.Foundation.PackageExtension(EachChildNode);
                                if (ext.IsBadEntry == true)
                                {
                                    IsBadEntry = true;
                                    RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, EachChildNode.InnerXml);
                                }
                                else
                                {
                                    if (CountPkgExtensions() < 10000)
                                        ExtensionList_Foundation.Add(ext);
                                    else
                                    {
                                        IsBadEntry = true;
                                        RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, EachChildNode.Name, "Too many entries");
                                    }
                                }
                            }
                            break;
                        default:
                            // Any other child node name, including non-element nodes such as
                            // #text, marks the entry bad and is logged as an unknown element.
                            IsBadEntry = true;
                            RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, EachChildNode.Name);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    // The catch covers only the current child: IsBadEntry is set and reading moves
                    // on to the next sibling.
                    IsBadEntry = true;
                    RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
                }
            }
            // Runs once, after all children have been read, on the totals the loop produced.
            if (!VerifyRequirements())
            {
                IsBadEntry = true;
                RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
            }
        }
        /// <summary>
        /// Sums all thirteen extension lists. Comments are not counted, so the cap applies to
        /// extensions only.
        /// </summary>
        private int CountPkgExtensions()
        {
            return ExtensionList_Foundation.Count
                + ExtensionList_Desktop2.Count
                + ExtensionList_Desktop6.Count
                + ExtensionList_Desktop7.Count
                + ExtensionList_Desktop8.Count
                + ExtensionList_Desktop10.Count
                + ExtensionList_Com.Count
                + ExtensionList_Com4.Count
                + ExtensionList_Uap6.Count
                + ExtensionList_Uap7.Count
                + ExtensionList_Uap8.Count
                + ExtensionList_Uap10.Count
                + ExtensionList_Rescap4.Count;
        }
        /// <summary>
        /// Fails only when the combined extension count is above 10000; exactly 10000 passes.
        /// </summary>
        private bool VerifyRequirements()
        {
            if (CountPkgExtensions() > 10000)
                return false;

            return true;
        }
    }
}
