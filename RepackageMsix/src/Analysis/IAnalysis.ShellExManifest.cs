/*
 * Collects shell-extension data for the package under analysis and checks it against the registry.
 * The two manifest methods walk AnalyzedPotentialShellExtensionsList. For each entry they scan the
 * given manifest's application or package extensions and append context-menu, drag-drop, icon,
 * property, thumbnail and preview records to that entry's lists. COM-based handlers are kept only
 * when the file FindComPeFile returns for their clsid equals the entry's entrypointfile.
 * Analyze_ShellEx_vs_RegistryContextMenu reads the context-menu records the application scan
 * added, so it belongs after that scan. Analyze_Property_MetadataHandler separately turns
 * PropertyHandlers subkeys from _VRegistry into entries, checks them against
 * _Current_AppXManifest, and records one issue for the unmatched ones.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using ZalsaTia;

namespace RepackageMsix.Analysis
{
    public partial class IAnalysis
    {
        /// <summary>
        /// Matches the shell-extension declarations under each application's Extensions against
        /// every entry of AnalyzedPotentialShellExtensionsList, appending a record to that entry
        /// for each hit. The loops run entry first, then applications, so the whole application
        /// section is rescanned for each entry: with 3 entries and 4 Desktop4 verbs, FindComPeFile
        /// runs 12 times. Records are only added and nothing is cleared or deduplicated here, so
        /// calling this twice for the same manifest adds every record twice.
        /// </summary>
        private void Analyze_FTA_ShellEx_Manifest_Application(AppXManifest currentAppXManifest)
        {
            // One try block surrounds all the loops, so an exception from any item ends the scan
            // for all remaining entries and applications, while records already added stay in
            // their lists.
            try
            {
                // Each entry is a candidate whose entrypointfile must equal the file found for a
                // clsid before a COM-based handler is attached to it.
                foreach (var ftaitem in AnalyzedPotentialShellExtensionsList)
                {
                    // When man_Applications is null nothing is scanned for this entry, and the
                    // outer loop moves on to the next one.
                    if (currentAppXManifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (var app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // _VRegistry is needed to resolve clsids through FindComPeFile. When
                            // it is null, every extension block for this application is skipped,
                            // including the Uap property, thumbnail and preview cases below, which
                            // never consult it.
                            if (app.Extensions != null && _VRegistry != null)
                            {
                                //Analyze Desktop 4
                                foreach (var extitem in app.Extensions.Desktop4_ExtensionsList)
                                {
                                    // Category is compared with string.Equals, which is ordinal
                                    // and case-sensitive, so only this exact spelling selects the
                                    // branch. A null Category throws and ends the scan through the
                                    // catch.
                                    if (extitem.Category.Equals("windows.fileExplorerContextMenus"))
                                    {
                                        if (extitem.FileExplorerContextMenusList != null)
                                        {
                                            // A FileExplorerContextMenus item can carry both a
                                            // Desktop4 ItemTypeList and a Desktop5_ItemTypeList.
                                            // Both are walked independently, so one item may
                                            // contribute records of both schemas.
                                            foreach (IPackage.Desktop4.FileExplorerContextMenus item in extitem.FileExplorerContextMenusList)
                                            {
                                                if (item.ItemTypeList != null)
                                                {
                                                    foreach (IPackage.Desktop4.ItemType itemtype in item.ItemTypeList)
                                                    {
                                                        // ftaName is the item type shared by all verbs below
                                                        // it, so each matching verb becomes its own record
                                                        // carrying that same ftaname.
                                                        string ftaName = itemtype.Type;
                                                        if (itemtype.ItemType_VerbList != null)
                                                        {
                                                            foreach (IPackage.Desktop4.ItemType_Verb itemVerb in itemtype.ItemType_VerbList)
                                                            {
                                                                var ftaid = itemVerb.Id;
                                                                var clsid = itemVerb.Clsid;
                                                                // FindComPeFile is given _VRegistry and the verb's
                                                                // clsid, and a null result skips the verb. The
                                                                // comparison ignores case, so a returned
                                                                // 'SHELLEXT.DLL' matches an entrypointfile of
                                                                // 'shellext.dll', while any other difference in name
                                                                // or path fails.
                                                                var comPE = StaticClass.FindComPeFile(_VRegistry, clsid);
                                                                if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    // Desktop4 records keep the verb Id and clsid and
                                                                    // set IsSchemaDesktop5 to false; that flag is the
                                                                    // only field that differs from a Desktop5 record
                                                                    // built from the same values.
                                                                    ManifestFtaShellEx_ContextMenu_EntryPoint shellExItem = new ManifestFtaShellEx_ContextMenu_EntryPoint();
                                                                    shellExItem.ftaname = ftaName;
                                                                    shellExItem.Id = ftaid;
                                                                    shellExItem.Clsid = clsid;
                                                                    shellExItem.IsSchemaDesktop5 = false;

                                                                    ftaitem.ManifestFtaShellEx_ContextMenu_EntryPointList.Add(shellExItem);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }

                                                //DESKTOP5
                                                if (item.Desktop5_ItemTypeList != null)
                                                {
                                                    // Desktop5 item types go through the same steps as
                                                    // the Desktop4 ones above, but they come from their
                                                    // own list and types and their records set
                                                    // IsSchemaDesktop5 to true.
                                                    foreach (IPackage.Desktop5.ItemType itemtype in item.Desktop5_ItemTypeList)
                                                    {
                                                        string ftaName = itemtype.Type;
                                                        if (itemtype.ItemType_VerbList != null)
                                                        {
                                                            foreach (IPackage.Desktop5.ItemType_Verb itemVerb in itemtype.ItemType_VerbList)
                                                            {
                                                                var ftaid = itemVerb.Id;
                                                                var clsid = itemVerb.Clsid;
                                                                // This is the same clsid-to-entrypoint filter as for
                                                                // Desktop4 verbs: a null or differing file drops the
                                                                // verb.
                                                                var comPE = StaticClass.FindComPeFile(_VRegistry, clsid);
                                                                if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                                {
                                                                    ManifestFtaShellEx_ContextMenu_EntryPoint shellExItem = new ManifestFtaShellEx_ContextMenu_EntryPoint();
                                                                    shellExItem.ftaname = ftaName;
                                                                    shellExItem.Id = ftaid;
                                                                    shellExItem.Clsid = clsid;
                                                                    shellExItem.IsSchemaDesktop5 = true;

                                                                    ftaitem.ManifestFtaShellEx_ContextMenu_EntryPointList.Add(shellExItem);
                                                                }
                                                            }
                                                        }
                                                    }
                                                }


                                            }
                                        }
                                    }
                                }

                                //Analyze Desktop9
                                foreach (var extitem in app.Extensions.Desktop9_ExtensionsList)
                                {
                                    // Two Desktop9 categories are checked in turn, and an
                                    // extension matching neither is ignored. The classic
                                    // context-menu handler feeds the same ContextMenu list as the
                                    // Desktop4 and Desktop5 verbs, while the drag-drop handler
                                    // feeds a separate list.
                                    if (extitem.Category.Equals("windows.fileExplorerClassicContextMenuHandler"))
                                    {
                                        if (extitem.fileExplorerClassicContextMenuHandler != null)
                                        {
                                            // Every handler in the list is tested against the
                                            // current entry, and those whose clsid resolves to
                                            // another file are dropped.
                                            foreach (var item in extitem.fileExplorerClassicContextMenuHandler.ExtensionHandlerList)
                                            {
                                                // Each handler entry pairs one Type with one clsid;
                                                // unlike the Desktop4 and Desktop5 path, there is no
                                                // verb level to loop over.
                                                var ftaName = item.Type;
                                                var clsid = item.Clsid;
                                                var comPE = StaticClass.FindComPeFile(_VRegistry, clsid);
                                                if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    ManifestFtaShellEx_ContextMenu_EntryPoint shellExItem = new ManifestFtaShellEx_ContextMenu_EntryPoint();
                                                    shellExItem.ftaname = ftaName;
                                                    // No Id is read from the handler, so Id is assigned
                                                    // an empty string, and only IsSchemaDesktop9 is set
                                                    // among the schema flags.
                                                    // Analyze_ShellEx_vs_RegistryContextMenu matches on
                                                    // Clsid alone, so these records still take part in
                                                    // that check.
                                                    shellExItem.Id = "";
                                                    shellExItem.Clsid = clsid;
                                                    shellExItem.IsSchemaDesktop9 = true;

                                                    ftaitem.ManifestFtaShellEx_ContextMenu_EntryPointList.Add(shellExItem);
                                                }
                                            }

                                        }
                                    }
                                    else if (extitem.Category.Equals("windows.fileExplorerClassicDragDropContextMenuHandler"))
                                    {
                                        if (extitem.fileExplorerClassicDragDropContextMenuHandler != null)
                                        {
                                            foreach (var item in extitem.fileExplorerClassicDragDropContextMenuHandler.ExtensionHandlerList)
                                            {
                                                var ftaName = item.Type;
                                                var clsid = item.Clsid;
                                                var comPE = StaticClass.FindComPeFile(_VRegistry, clsid);
                                                if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    // Drag-drop records are built like the Desktop9
                                                    // context-menu ones but without an Id. They go to
                                                    // ManifestFtaShellEx_DragAndDropHandler_EntryPointList
                                                    // and are not read by the registry context-menu
                                                    // comparison.
                                                    ManifestFtaShellEx_DragAndDropHandler_EntryPoint shellExItem = new ManifestFtaShellEx_DragAndDropHandler_EntryPoint();
                                                    shellExItem.ftaname = ftaName;
                                                    shellExItem.Clsid = clsid;
                                                    shellExItem.IsSchemaDesktop9 = true;

                                                    ftaitem.ManifestFtaShellEx_DragAndDropHandler_EntryPointList.Add(shellExItem);
                                                }
                                            }
                                        }
                                    }
                                }

                                //Analyze Desktop10
                                foreach (var extitem in app.Extensions.Desktop10_ExtensionsList)
                                {
                                    // Icon handlers are listed per extension rather than per file
                                    // type, so their records carry only the clsid and
                                    // IsSchemaDesktop10 and leave ftaname unset.
                                    if (extitem.Category.Equals("windows.IconHandler"))
                                    {
                                        if (extitem.IconHandlerList != null)
                                        {
                                            foreach (var item in extitem.IconHandlerList)
                                            {
                                                string comPE = StaticClass.FindComPeFile(_VRegistry, item.Clsid);
                                                if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                {
                                                    ManifestFtaShellEx_IconHandler shellExItem = new ManifestFtaShellEx_IconHandler();
                                                    shellExItem.Clsid = item.Clsid;
                                                    shellExItem.IsSchemaDesktop10 = true;

                                                    ftaitem.ManifestFtaShellEx_IconHandlerList.Add(shellExItem);
                                                }
                                            }
                                        }
                                    }
                                }


                                //Analyze Uap
                                foreach (var extitem in app.Extensions.Uap_ExtensionsList)
                                {
                                    // Property, thumbnail and preview handlers under a file type
                                    // association are not passed through the clsid filter. Each
                                    // one is added to every entry of
                                    // AnalyzedPotentialShellExtensionsList whatever its
                                    // entrypointfile, so with two entries one property handler
                                    // yields two records. Only the nested Desktop10 icon handler
                                    // below is filtered through FindComPeFile.
                                    if (extitem.Category.Equals("windows.fileTypeAssociation"))
                                    {
                                        if (extitem.Uap_FileTypeAssociationList != null)
                                        {
                                            // An association may carry any mix of the four handler
                                            // kinds. Each non-null kind yields its own record, so
                                            // one association can add up to four.
                                            foreach (IPackage.Uap.FileTypeAssociation fta in extitem.Uap_FileTypeAssociationList)
                                            {
                                                if (fta.Desktop2_DesktopPropertyHandler != null)
                                                {
                                                    // The property-handler record copies the clsid and
                                                    // the four sharing and locking flags as they are,
                                                    // and uses the association's Name as ftaname.
                                                    ManifestFtaShellEx_PropertyHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PropertyHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_DesktopPropertyHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.Desktop2_DesktopPropertyHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.Desktop2_DesktopPropertyHandler.EnableShareDenyWrite;
                                                    shellExItem.ManualSafeSave = fta.Desktop2_DesktopPropertyHandler.ManualSafeSave;
                                                    shellExItem.NoOplock = fta.Desktop2_DesktopPropertyHandler.NoOplock;
                                                    ftaitem.ManifestFtaShellEx_PropertyHandler_EntryPointList.Add(shellExItem);
                                                }
                                                // Thumbnail records keep only ftaname and clsid; no
                                                // sharing or locking flags are read for this kind.
                                                if (fta.Desktop2_ThumbnailHandler != null)
                                                {
                                                    ManifestFtaShellEx_ThumbnailHandler_EntryPoint shellExItem = new ManifestFtaShellEx_ThumbnailHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_ThumbnailHandler.Clsid;
                                                    ftaitem.ManifestFtaShellEx_ThumbnailHandler_EntryPointList.Add(shellExItem);
                                                }
                                                // Preview records copy the same four flags as
                                                // property records. The different assignment order
                                                // has no effect, because each flag is a separate
                                                // field.
                                                if (fta.Desktop2_DesktopPreviewHandler != null)
                                                {
                                                    ManifestFtaShellEx_PreviewHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PreviewHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_DesktopPreviewHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;
                                                    shellExItem.NoOplock = fta.Desktop2_DesktopPreviewHandler.NoOplock;
                                                    shellExItem.ManualSafeSave = fta.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                                    ftaitem.ManifestFtaShellEx_PreviewHandler_EntryPointList.Add(shellExItem);
                                                }
                                                // The icon handler nested in an association is
                                                // filtered like the extension-level Desktop10 ones
                                                // and produces the same record shape. Records from
                                                // both sources land in
                                                // ManifestFtaShellEx_IconHandlerList with nothing
                                                // marking where they came from.
                                                if (fta.Desktop10_IconHandler != null)
                                                {
                                                    var comPE = StaticClass.FindComPeFile(_VRegistry, fta.Desktop10_IconHandler.Clsid);
                                                    if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        ManifestFtaShellEx_IconHandler shellExItem = new ManifestFtaShellEx_IconHandler();
                                                        shellExItem.Clsid = fta.Desktop10_IconHandler.Clsid;
                                                        shellExItem.IsSchemaDesktop10 = true;

                                                        ftaitem.ManifestFtaShellEx_IconHandlerList.Add(shellExItem);
                                                    }
                                                }
                                            }
                                            // Uap3 associations wrap the Uap fields in
                                            // BaseUAP_FileAssociation, so the four checks below
                                            // repeat the ones above through that wrapper. This
                                            // loop sits inside the Uap_FileTypeAssociationList
                                            // null check, so it runs only when that list is
                                            // non-null. A null Uap3_FileTypeAssociationList throws
                                            // into the outer catch.
                                            foreach (IPackage.Uap3.FileTypeAssociation fta in extitem.Uap3_FileTypeAssociationList)
                                            {
                                                if (fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler != null)
                                                {
                                                    ManifestFtaShellEx_PropertyHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PropertyHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.EnableShareDenyWrite;
                                                    shellExItem.ManualSafeSave = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.ManualSafeSave;
                                                    shellExItem.NoOplock = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.NoOplock;
                                                    ftaitem.ManifestFtaShellEx_PropertyHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler != null)
                                                {
                                                    ManifestFtaShellEx_ThumbnailHandler_EntryPoint shellExItem = new ManifestFtaShellEx_ThumbnailHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler.Clsid;
                                                    ftaitem.ManifestFtaShellEx_ThumbnailHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler != null)
                                                {
                                                    ManifestFtaShellEx_PreviewHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PreviewHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;
                                                    shellExItem.NoOplock = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.NoOplock;
                                                    shellExItem.ManualSafeSave = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                                    ftaitem.ManifestFtaShellEx_PreviewHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.BaseUAP_FileAssociation.Desktop10_IconHandler != null)
                                                {
                                                    var comPE = StaticClass.FindComPeFile(_VRegistry, fta.BaseUAP_FileAssociation.Desktop10_IconHandler.Clsid);
                                                    if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                                    {
                                                        ManifestFtaShellEx_IconHandler shellExItem = new ManifestFtaShellEx_IconHandler();
                                                        shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop10_IconHandler.Clsid;
                                                        shellExItem.IsSchemaDesktop10 = true;

                                                        ftaitem.ManifestFtaShellEx_IconHandlerList.Add(shellExItem);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }

                                //Analyze Uap3 (Duplicated extensions becuase Uap 3 has a special type that is different)
                                foreach (var extitem in app.Extensions.Uap3_ExtensionsList)
                                {
                                    // Uap3_ExtensionsList entries are walked with the same
                                    // category and list shapes as Uap_ExtensionsList. Unlike the
                                    // Uap block, neither association loop here checks for a
                                    // Desktop10 icon handler, so icon handlers nested under these
                                    // associations produce no record.
                                    if (extitem.Category.Equals("windows.fileTypeAssociation"))
                                    {
                                        if (extitem.Uap_FileTypeAssociationList != null)
                                        {
                                            foreach (IPackage.Uap.FileTypeAssociation fta in extitem.Uap_FileTypeAssociationList)
                                            {
                                                if (fta.Desktop2_DesktopPropertyHandler != null)
                                                {
                                                    ManifestFtaShellEx_PropertyHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PropertyHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_DesktopPropertyHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.Desktop2_DesktopPropertyHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.Desktop2_DesktopPropertyHandler.EnableShareDenyWrite;
                                                    shellExItem.ManualSafeSave = fta.Desktop2_DesktopPropertyHandler.ManualSafeSave;
                                                    shellExItem.NoOplock = fta.Desktop2_DesktopPropertyHandler.NoOplock;
                                                    ftaitem.ManifestFtaShellEx_PropertyHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.Desktop2_ThumbnailHandler != null)
                                                {
                                                    ManifestFtaShellEx_ThumbnailHandler_EntryPoint shellExItem = new ManifestFtaShellEx_ThumbnailHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_ThumbnailHandler.Clsid;
                                                    ftaitem.ManifestFtaShellEx_ThumbnailHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.Desktop2_DesktopPreviewHandler != null)
                                                {
                                                    ManifestFtaShellEx_PreviewHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PreviewHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.Name;
                                                    shellExItem.Clsid = fta.Desktop2_DesktopPreviewHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;
                                                    shellExItem.NoOplock = fta.Desktop2_DesktopPreviewHandler.NoOplock;
                                                    shellExItem.ManualSafeSave = fta.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                                    ftaitem.ManifestFtaShellEx_PreviewHandler_EntryPointList.Add(shellExItem);
                                                }
                                            }

                                            // Uap3 associations in this block add property,
                                            // thumbnail and preview records through
                                            // BaseUAP_FileAssociation, again for every entry and
                                            // without any entrypointfile filter.
                                            foreach (IPackage.Uap3.FileTypeAssociation fta in extitem.Uap3_FileTypeAssociationList)
                                            {
                                                if (fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler != null)
                                                {
                                                    ManifestFtaShellEx_PropertyHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PropertyHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.EnableShareDenyWrite;
                                                    shellExItem.ManualSafeSave = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.ManualSafeSave;
                                                    shellExItem.NoOplock = fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler.NoOplock;
                                                    ftaitem.ManifestFtaShellEx_PropertyHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler != null)
                                                {
                                                    ManifestFtaShellEx_ThumbnailHandler_EntryPoint shellExItem = new ManifestFtaShellEx_ThumbnailHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler.Clsid;
                                                    ftaitem.ManifestFtaShellEx_ThumbnailHandler_EntryPointList.Add(shellExItem);
                                                }
                                                if (fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler != null)
                                                {
                                                    ManifestFtaShellEx_PreviewHandler_EntryPoint shellExItem = new ManifestFtaShellEx_PreviewHandler_EntryPoint();
                                                    shellExItem.ftaname = fta.BaseUAP_FileAssociation.Name;
                                                    shellExItem.Clsid = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.Clsid;
                                                    shellExItem.EnableShareDenyNone = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyNone;
                                                    shellExItem.EnableShareDenyWrite = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.EnableShareDenyWrite;
                                                    shellExItem.NoOplock = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.NoOplock;
                                                    shellExItem.ManualSafeSave = fta.BaseUAP_FileAssociation.Desktop2_DesktopPreviewHandler.ManualSafeSave;
                                                    ftaitem.ManifestFtaShellEx_PreviewHandler_EntryPointList.Add(shellExItem);
                                                }
                                            }

                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The event names the package from the _Current_AppXManifest field rather than the
                // currentAppXManifest argument, and it records only e.Message, so the stack trace
                // is not written.
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ShellEx Application Extensions", e.Message);
            }
        }
        /// <summary>
        /// Applies the same clsid-to-entrypoint rule to package-level Desktop10 icon handlers. For
        /// each entry of AnalyzedPotentialShellExtensionsList, every IconHandler whose clsid
        /// FindComPeFile resolves to that entry's entrypointfile adds one clsid-only record.
        /// Entries that share an entrypointfile, ignoring case, each receive their own copy of the
        /// record.
        /// </summary>
        private void Analyze_FTA_ShellEx_Manifest_Package(AppXManifest currentAppXManifest)
        {
            try
            {
                // The outer loop runs per entry, so every package icon handler is resolved once
                // for each entry.
                foreach (var ftaitem in AnalyzedPotentialShellExtensionsList)
                {
                    // Both the PackageExtensions section and _VRegistry must be present; if either
                    // is missing, no entry gets package-level icon records. The check sits inside
                    // the entry loop, so it is evaluated once per entry.
                    if (currentAppXManifest.IManifestPackage.man_PackageExtensions != null && _VRegistry != null)
                    {
                        foreach (var extitem in currentAppXManifest.IManifestPackage.man_PackageExtensions.ExtensionList_Desktop10)
                        {
                            // Only the exact, case-sensitive category 'windows.IconHandler' is
                            // handled, and other Desktop10 package extensions are passed over.
                            if (extitem.Category.Equals("windows.IconHandler"))
                            {
                                if (extitem.IconHandlerList != null)
                                {
                                    foreach (var item in extitem.IconHandlerList)
                                    {
                                        string comPE = StaticClass.FindComPeFile(_VRegistry, item.Clsid);
                                        // A null comPE, or a file name that differs from
                                        // entrypointfile other than by letter case, leaves this
                                        // entry without the record.
                                        if (comPE != null && ftaitem.entrypointfile.Equals(comPE, StringComparison.OrdinalIgnoreCase))
                                        {
                                            ManifestFtaShellEx_IconHandler shellExItem = new ManifestFtaShellEx_IconHandler();
                                            shellExItem.Clsid = item.Clsid;
                                            shellExItem.IsSchemaDesktop10 = true;
                                            ftaitem.ManifestFtaShellEx_IconHandlerList.Add(shellExItem);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ShellEx Package Extensions", e.Message);
            }
        }
        /// <summary>
        /// Marks each registry context-menu entry whose clsid also appears among the manifest
        /// context-menu records of the same analyzed entry. It reads the records
        /// Analyze_FTA_ShellEx_Manifest_Application adds, so it has to run after that scan to find
        /// anything. HasMatchingManifestEntry is only ever set to true here; entries without a
        /// match keep whatever value they already had.
        /// </summary>
        private void Analyze_ShellEx_vs_RegistryContextMenu()
        {
            try
            {
                foreach (var ftaitem in AnalyzedPotentialShellExtensionsList)
                {
                    // The comparison stays within one entry: a registry record is matched only
                    // against the manifest records of its own entry, never against those of
                    // another.
                    foreach (var regitem in ftaitem.RegistryFTAShellExEntryPointList)
                    {
                        if (regitem.DotExt != null)  //Don't bother to compare if Reg value is null - Otherwise may get false matches.
                        {
                            // GetExtensionTypeString is compared case-sensitively with the two
                            // spellings 'ContextMenu' and 'Context Menu'. Registry entries of any
                            // other type are not checked in this method.
                            if (regitem.GetExtensionTypeString.Equals("ContextMenu") || regitem.GetExtensionTypeString.Equals("Context Menu"))
                            {
                                foreach (ManifestFtaShellEx_ContextMenu_EntryPoint item in ftaitem.ManifestFtaShellEx_ContextMenu_EntryPointList)
                                {
                                    // Clsids are compared ignoring case, so '{ABCD}' in the
                                    // registry matches '{abcd}' in the manifest, but differing
                                    // braces or whitespace still fail. The break stops at the
                                    // first hit, since one match is enough to set the flag. A null
                                    // regitem.Clsid throws here, and the outer catch then ends the
                                    // whole pass.
                                    if (regitem.Clsid.Equals(item.Clsid, StringComparison.OrdinalIgnoreCase))
                                    {
                                        regitem.HasMatchingManifestEntry = true;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing ShellEx vs Registry for ContextMenu", e.Message);
            }
        }
        /// <summary>
        /// Builds one Analyzed_PropertyMetadataHandler_EntryPoint per subkey of the
        /// PropertyHandlers key, first in the machine hive and then in the user hive of _VRegistry.
        /// Each entry is flagged according to whether the manifest declares a property handler for
        /// its FileType. Every entry built is appended to Analyzed_PropertyMetadataHandlerList,
        /// matched or not. If any is unmatched, a single AnalyzedIssue carrying all unmatched
        /// entries goes to OrderedAddToRecommendedList.
        /// </summary>
        private void Analyze_Property_MetadataHandler()
        {
            // AddIssue is declared outside the try so that it gathers a result across both hives.
            // It becomes true at the first unmatched handler and is never reset to false.
            bool AddIssue = false;
            try
            {
                if (_VRegistry != null)
                {
                    // The machine key is looked up by its full virtual-registry path, and a null
                    // result skips straight to the user hive.
                    VRegKey regMachinePropertyHandlers = _VRegistry.FindKey("REGISTRY\\MACHINE\\SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\PropertySystem\\PropertyHandlers");
                    if (regMachinePropertyHandlers != null)
                    {
                        foreach (VRegKey item in regMachinePropertyHandlers.SubKeys)
                        {
                            // Each subkey has its own try, so a subkey that fails to build or
                            // check is logged and skipped while the rest of the hive is still
                            // processed.
                            try
                            {
                                // The constructor is given _VRegistry and the subkey; the FileType
                                // used for the manifest check below is read from the resulting
                                // object.
                                Analyzed_PropertyMetadataHandler_EntryPoint propertyMetadataHandlerEntryPoint = new Analyzed_PropertyMetadataHandler_EntryPoint(_VRegistry, item);

                                if (propertyMetadataHandlerEntryPoint != null)
                                {
                                    if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                                    {
                                        // The manifest checked is the _Current_AppXManifest field,
                                        // because this method takes no manifest argument, so that
                                        // field must be set before the call.
                                        foreach (IPackage.Foundation.Application appItem in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                        {
                                            if (appItem.Extensions != null)
                                            {
                                                foreach (IPackage.Uap.ApplicationExtension extitem in appItem.Extensions.Uap_ExtensionsList)
                                                {
                                                    // HasPropertyHandlerForFta is asked of the Uap and
                                                    // then the Uap3 extensions of every application. The
                                                    // break leaves only the current extension list, so
                                                    // after a Uap hit the Uap3 loop and later
                                                    // applications are still walked. That changes
                                                    // nothing, since the flag is only ever set to true:
                                                    // with two applications where the first declares the
                                                    // type in Uap, the flag is set there and stays true.
                                                    if (extitem.HasPropertyHandlerForFta(propertyMetadataHandlerEntryPoint.FileType))
                                                    {
                                                        propertyMetadataHandlerEntryPoint.HasMatchingManifestEntry = true;
                                                        break;
                                                    }
                                                }
                                                foreach (IPackage.Uap3.ApplicationExtension extitem in appItem.Extensions.Uap3_ExtensionsList)
                                                {
                                                    if (extitem.HasPropertyHandlerForFta(propertyMetadataHandlerEntryPoint.FileType))
                                                    {
                                                        propertyMetadataHandlerEntryPoint.HasMatchingManifestEntry = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // Unmatched entries mark the run for an issue but are still
                                    // stored, so that the issue step below can pick them out of
                                    // the list.
                                    if (!propertyMetadataHandlerEntryPoint.HasMatchingManifestEntry)
                                    {
                                        AddIssue = true;
                                    }
                                    // Matched entries are stored too, so the list holds every
                                    // handler found, each with its HasMatchingManifestEntry
                                    // result.
                                    Analyzed_PropertyMetadataHandlerList.Add(propertyMetadataHandlerEntryPoint);
                                }
                            }
                            catch (Exception e)
                            {
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKLM PropertyMetadata Handler", e.Message);
                            }
                        }
                    }

                    // FindKey receives the user-hive path with the [{AppVCurrentUserSID}] segment
                    // exactly as written, and a null result skips user handlers entirely.
                    VRegKey regUserPropertyHandlers = _VRegistry.FindKey("REGISTRY\\USER\\[{AppVCurrentUserSID}]\\Software\\Microsoft\\Windows\\CurrentVersion\\PropertySystem\\PropertyHandlers");
                    if (regUserPropertyHandlers != null)
                    {
                        foreach (VRegKey item in regUserPropertyHandlers.SubKeys)
                        {
                            try
                            {
                                Analyzed_PropertyMetadataHandler_EntryPoint propertyMetadataHandlerEntryPoint = new Analyzed_PropertyMetadataHandler_EntryPoint(_VRegistry, item);

                                if (propertyMetadataHandlerEntryPoint != null)
                                {
                                    if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
                                    {
                                        foreach (IPackage.Foundation.Application appItem in _Current_AppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                                        {
                                            if (appItem.Extensions != null)
                                            {
                                                // For user-hive handlers only Uap_ExtensionsList is
                                                // consulted. A type declared only in a Uap3
                                                // extension therefore stays unmatched here and ends
                                                // up in the issue.
                                                foreach (IPackage.Uap.ApplicationExtension extitem in appItem.Extensions.Uap_ExtensionsList)
                                                {
                                                    if (extitem.HasPropertyHandlerForFta(propertyMetadataHandlerEntryPoint.FileType))
                                                    {
                                                        propertyMetadataHandlerEntryPoint.HasMatchingManifestEntry = true;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    if (!propertyMetadataHandlerEntryPoint.HasMatchingManifestEntry)
                                    {
                                        AddIssue = true;
                                    }
                                    Analyzed_PropertyMetadataHandlerList.Add(propertyMetadataHandlerEntryPoint);
                                }
                            }
                            catch (Exception e)
                            {
                                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing HKCU PropertyMetadata Handler", e.Message);
                            }
                        }
                    }
                }
                // The issue is built once, after both hives, so unmatched machine and user
                // handlers share one AnalyzedIssue rather than getting one each.
                if (AddIssue)
                {
                    List<Analyzed_PropertyMetadataHandler_EntryPoint> propertyIssueList = new List<Analyzed_PropertyMetadataHandler_EntryPoint>();
                    // The whole of Analyzed_PropertyMetadataHandlerList is filtered, not only the
                    // entries added in this call, so unmatched entries it already held are
                    // included. With handler A matched and handlers B and C unmatched, the issue
                    // lists B and C.
                    foreach (Analyzed_PropertyMetadataHandler_EntryPoint item in Analyzed_PropertyMetadataHandlerList)
                    {
                        if (!item.HasMatchingManifestEntry)
                        {
                            propertyIssueList.Add(item);
                        }
                    }
                    AnalyzedIssue analyzedIssue = new AnalyzedIssue(AnalyzedIssueType.IssueType_PropertyMetaDataHandler_NeedingManifestSupportFixable, propertyIssueList);
                    OrderedAddToRecommendedList(analyzedIssue);
                }
            }
            catch (Exception e)
            {
                // Exceptions raised outside the per-subkey try, such as in FindKey or in the issue
                // step, land here. If one happens before the issue step, no issue is added, even
                // when unmatched handlers were already found.
                ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Property_MetadataHandler", e.Message);
            }
        }
    }
}
