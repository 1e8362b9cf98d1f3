/*
 * Repairs the in-memory AppX manifest for COM interfaces that analysis found registered but not
 * declared. For each unfixed AnalyzedComInterface it looks up the interface's proxy-stub CLSID and
 * its IID among the package-level and application-level com and com4 extensions. It reuses
 * whatever extension, ComInterface, Interface and ProxyStub nodes it finds and creates the rest.
 * Each change is logged as a detail under one fix node in the analysis report. Shared state is
 * Current_RepackageMsix, which holds the manifest and the analysis. After the loop, manifest
 * namespaces are added if anything changed, and typelib GUIDs are lower-cased.
 */
using Microsoft.Win32;
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com4;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using Com = RepackageMsix.IPackage.Com;
using Com4 = RepackageMsix.IPackage.Com4;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for ucAnalyzedIssues.xaml
    /// </summary>
    public partial class UC_AnalyzedIssues : UserControl
    {

        // True only if an Issue was fixed.
        private bool ProcessComInterfaceNeedingManifestRegistration(AnalyzedIssue boundItem)
        {
            // Becomes the return value. It is set true together with boundItem.IssueFixed wherever
            // an interface entry is written, and it also gates the namespace additions after the
            // loop.
            bool notifyChanged = false;
            // Track whether a brand-new ComInterface container was created under com or com4. They
            // are handed to AddNamespaceIf_Com and AddNamespaceIf_Com4, which are told separately
            // about each schema.
            bool com_NewIntfcAdded = false, com4_NewIntfcAdded = false;
            // An already-fixed issue or an empty list skips all manifest work. The call then falls
            // through with notifyChanged false, adds no namespaces, still runs
            // MakeAllGuidsLowerCase_Typelibs, and returns false.
            if (!boundItem.IssueFixed && boundItem.AnalyzedComInterfaceList.Count > 0)
            {
                // One fix-applied node is created per call, before any interface is examined.
                // Every detail line for every interface in the list hangs under it. The node
                // exists even if every entry turns out to be already present or not fixable.
                XmlElement fixNode = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("ComInterfaceAntiDisregardation",
                                                                       "The following COM Interface entries were added");
                // Each interface is handled independently. Setting IssueFixed while handling one
                // entry does not stop the later ones, because the IssueFixed test sits outside
                // this loop.
                foreach (AnalyzedComInterface aci in boundItem.AnalyzedComInterfaceList)
                {
                    // Paired with the empty catch at the end of the loop body. Any exception while
                    // handling one interface abandons that interface's remaining steps, and the
                    // loop moves on to the next entry. Manifest changes already made for that
                    // interface stay in place, and IsPresentInManifest is not set for it.
                    try
                    {
                        // Entries already declared in the manifest, or flagged as not fixable, are
                        // left untouched. They also contribute nothing to notifyChanged.
                        if (!aci.IsPresentInManifest && !aci.IsNotFixable)
                        {
                            // The variables ending in 1 hold manifest nodes found by searching for
                            // the proxy-stub CLSID. The variables ending in 2 hold nodes found by
                            // searching for the interface IID, and they later become the targets
                            // that receive new entries.
                            Application theApp = null;
                            Com.PackageExtension comPkgExt1 = null;
                            Com.ApplicationExtension comAppExt1 = null;
                            Com.ComInterface comComIntfce1 = null;
                            Com.ProxyStub comProxyStub1 = null;

                            Com4.PackageExtension com4PkgExt1 = null;
                            Com4.ApplicationExtension com4AppExt1 = null;
                            Com4.ComInterface com4ComIntfce1 = null;
                            Com4.ProxyStub com4ProxyStub1 = null;

                            Com.PackageExtension comPkgExt2 = null;
                            Com.ApplicationExtension comAppExt2 = null;
                            Com.ComInterface comComIntfce2 = null;
                            Com.Interface comIntfce = null;
                            Com.ProxyStub comProxyStub2 = null;

                            Com4.PackageExtension com4PkgExt2 = null;
                            Com4.ApplicationExtension com4AppExt2 = null;
                            Com4.ComInterface com4ComIntfce2 = null;
                            Com4.Interface com4Intfce = null;
                            Com4.ProxyStub com4ProxyStub2 = null;

                            // The application whose extensions receive application-level entries.
                            // It is filled from the IID lookup or from theApp, or chosen later in
                            // the application branch.
                            Application useApp = null;
                            bool appRelatedClsidDefinedAlready = false; // from com or com4
                            bool pkgRelatedClsidDefinedAlready = false; // from com or com4
                            bool appRelatedIidDefinedAlready = false; // from com or com4
                            // Starts true and is cleared only by an application-level match on the
                            // proxy-stub CLSID or the IID. A package-level match, or no match at
                            // all, keeps the new entries in package extensions.
                            bool presentInPkg = true; // com or com4 hence "not present in app" locally.
                            // Set by any match found in a com4 list. It picks the com4 sub-branch,
                            // which writes only Com4 node types.
                            bool usingCom4 = false;
                            bool needComExtensionForP, needComComIntrfc, needComIntrfc;
                            // All three start as "must create". They are cleared as existing nodes
                            // turn up: an extension to host the ComInterface, the ComInterface
                            // container itself, and the Interface element for this IID.
                            needComExtensionForP = needComComIntrfc = needComIntrfc = true;
                            bool needProxyStub = false;
                            // True when the interface has a non-universal proxy-stub CLSID. It
                            // makes the Interface element carry a ProxyStubClsid attribute later,
                            // unless the universal marshaler cancels it.
                            bool needProxyWasRegisteredAlready = false;
                            // Set when the CLSID matched an existing extension but no ProxyStub
                            // node came back with it. In that case a freshly generated GUID
                            // replaces the CLSID on both the Interface and the new ProxyStub.
                            bool proxyGuidNeedsChanged = false;
                            string refProxyStubclsid;
                            string newProxyStubClsid = null;

                            // A pending proxy replacement chosen during analysis is applied first,
                            // so the CLSID lookups below see the replacement GUID. The report
                            // shows ProxyStubClsid32 when set, otherwise ProxyStubClsid. The
                            // pending value is then cleared so it is not applied again.
                            if (aci.NeedToReplaceProxyWithThis != null)
                            {
                                string orig = aci.ProxyStubClsid32;
                                if (orig == null) orig = aci.ProxyStubClsid;
                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                            fixNode, "AppXManifest", "For Com Interface " + aci.InterfaceGuid +
                                            ", replacing Proxy " + orig + " with " + aci.NeedToReplaceProxyWithThis + " to avoid conflict.");
                                aci.ReplaceProxyGuid(aci.NeedToReplaceProxyWithThis);
                                aci.NeedToReplaceProxyWithThis = null;
                            }

                            // The IID is normalized once. Every manifest lookup below, and the Id
                            // of any new Interface element, use this same form so that lookups and
                            // inserts match.
                            string guidLcCurly = StaticClass.Guid_RemoveBracketsLowerCase(aci.InterfaceGuid);
                            // A null or empty result skips the whole CLSID search. Only a
                            // non-empty value enables ProxyStubClsid and ProxyStub handling.
                            refProxyStubclsid = AnalysisStatics.GetProxyStubReferenceClsidGuidIfNotUniversal(aci);
                            newProxyStubClsid = null;
                            // The search order is application com, application com4, package com,
                            // then package com4. Only the first match is used, so a CLSID present
                            // in several places binds to the earliest list in that order.
                            if (refProxyStubclsid != null && refProxyStubclsid.Length > 0)
                            {
                                needProxyWasRegisteredAlready = true;
                                // An application-level com match records the owning application
                                // and the extension, ComInterface and ProxyStub nodes tied to that
                                // CLSID. It also clears presentInPkg, so the work moves to the
                                // application branch.
                                if (AnalysisStatics.IsClsidDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid))
                                {
                                    appRelatedClsidDefinedAlready = true;
                                    presentInPkg = false;
                                    theApp = AnalysisStatics.GetApplicationIfClsidDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    comAppExt1 = AnalysisStatics.GetComExtensionIfClsidDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    comComIntfce1 = AnalysisStatics.GetComComInterfaceIfClsidDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    comProxyStub1 = AnalysisStatics.GetComProxyStubIfClsidDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                }
                                else if (AnalysisStatics.IsClsidDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid))
                                {
                                    // Same as the application com case, but against com4 lists. It
                                    // also sets usingCom4, so the com4 sub-branch is taken.
                                    appRelatedClsidDefinedAlready = true;
                                    presentInPkg = false;
                                    usingCom4 = true;
                                    theApp = AnalysisStatics.GetApplicationIfClsidDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    com4AppExt1 = AnalysisStatics.GetCom4ExtensionIfClsidDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    com4ComIntfce1 = AnalysisStatics.GetCom4ComInterfaceIfClsidDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    com4ProxyStub1 = AnalysisStatics.GetCom4ProxyStubIfClsidDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                }
                                else if (AnalysisStatics.IsClsidDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid))
                                {
                                    // A package-level match leaves presentInPkg true. Only the
                                    // extension, ComInterface and ProxyStub nodes are kept; no
                                    // application is involved.
                                    pkgRelatedClsidDefinedAlready = true;
                                    comPkgExt1 = AnalysisStatics.GetComExtensionIfClsidDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    comComIntfce1 = AnalysisStatics.GetComComInterfaceIfClsidDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    comProxyStub1 = AnalysisStatics.GetComProxyStubIfClsidDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                }
                                else if (AnalysisStatics.IsClsidDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid))
                                {
                                    pkgRelatedClsidDefinedAlready = true;
                                    usingCom4 = true;
                                    com4PkgExt1 = AnalysisStatics.GetCom4ExtensionIfClsidDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    com4ComIntfce1 = AnalysisStatics.GetCom4ComInterfaceIfClsidDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                    com4ProxyStub1 = AnalysisStatics.GetCom4ProxyStubIfClsidDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, refProxyStubclsid);
                                }
                                // A CLSID found nowhere means a ProxyStub declaration will be
                                // needed. The final decision is recomputed after all lookups,
                                // further down.
                                if (!appRelatedClsidDefinedAlready && !pkgRelatedClsidDefinedAlready)
                                {
                                    needProxyStub = true;
                                }
                            }
                            else
                            {
                                // With no proxy-stub CLSID there is nothing to declare as a
                                // ProxyStub.
                                needProxyStub = false;
                            }

                            // Start of running checks on Com/Com4
                            if ((comPkgExt2 = AnalysisStatics.GetComExtensionIfInterfaceIdDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, guidLcCurly)) != null)
                            {
                                needComExtensionForP = false;
                                needComIntrfc = false;
                                comComIntfce2 = AnalysisStatics.GetComComInterfaceIfInterfaceIdDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                comIntfce = AnalysisStatics.GetComInterfaceIfInterfaceIdDefinedInManifestPackageCom(Current_RepackageMsix.appxmanifest, guidLcCurly);
                            }
                            else if ((com4PkgExt2 = AnalysisStatics.GetCom4ExtensionIfInterfaceIdDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, guidLcCurly)) != null)
                            {
                                needComExtensionForP = false;
                                needComIntrfc = false;
                                usingCom4 = true;
                                com4ComIntfce2 = AnalysisStatics.GetCom4ComInterfaceIfInterfaceIdDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                com4Intfce = AnalysisStatics.GetCom4InterfaceIfInterfaceIdDefinedInManifestPackageCom4(Current_RepackageMsix.appxmanifest, guidLcCurly);
                            }
                            else if ((comAppExt2 = AnalysisStatics.GetComExtensionIfInterfaceIdDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, guidLcCurly)) != null)
                            {
                                // An application-level hit on the IID binds useApp to the
                                // application that already declares it. This keeps additions
                                // beside the existing entry.
                                appRelatedIidDefinedAlready = true;
                                needComExtensionForP = false;
                                needComIntrfc = false;
                                useApp = AnalysisStatics.GetApplicationIfInterfaceIdDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                comComIntfce2 = AnalysisStatics.GetComComInterfaceIfInterfaceIdDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                comIntfce = AnalysisStatics.GetComInterfaceIfInterfaceIdDefinedInManifestApplicationCom(Current_RepackageMsix.appxmanifest, guidLcCurly);
                            }
                            else if ((com4AppExt2 = AnalysisStatics.GetCom4ExtensionIfInterfaceIdDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, guidLcCurly)) != null)
                            {
                                // As in the application com case just above, the extension that
                                // already holds the IID is reused, so needComExtensionForP is
                                // cleared.
                                appRelatedIidDefinedAlready = true;
                                needComExtensionForP = false;
                                needComIntrfc = false;
                                usingCom4 = true;
                                useApp = AnalysisStatics.GetApplicationIfInterfaceIdDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                com4ComIntfce2 = AnalysisStatics.GetCom4ComInterfaceIfInterfaceIdDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, guidLcCurly);
                                com4Intfce = AnalysisStatics.GetCom4InterfaceIfInterfaceIdDefinedInManifestApplicationCom4(Current_RepackageMsix.appxmanifest, guidLcCurly);
                            }
                            else { needComIntrfc = true; }
                            // An application-level IID sends the work to the application branch,
                            // even if the CLSID was found at package level.
                            if (appRelatedIidDefinedAlready)
                            {
                                presentInPkg = false;
                            }
                            // When the CLSID sits in an application com extension and the IID gave
                            // no application extension, the target is taken from theApp. It reuses
                            // the CLSID's extension if its category is windows.comInterface,
                            // otherwise the first comInterface extension of that application,
                            // otherwise a new one appended to it.
                            if (comAppExt1 != null) // Was used to get Class Id for the ProxyStub, though belonged to have htis interfce.;
                            {
                                if (comAppExt2 == null)
                                {
                                    useApp = theApp;
                                    if (comAppExt1.Category.Equals("windows.comInterface"))
                                    {
                                        comAppExt2 = comAppExt1;
                                    }
                                    else
                                    {
                                        // Walks only the com list of the application that holds
                                        // the CLSID. The first extension whose Category equals
                                        // windows.comInterface exactly, case-sensitively, is
                                        // taken.
                                        foreach (Com.ApplicationExtension ext in useApp.Extensions.Com_ApplicationExtensionList)
                                        {
                                            if (ext.Category.Equals("windows.comInterface"))
                                            {
                                                comAppExt2 = ext;
                                                break;
                                            }
                                        }
                                        if (comAppExt2 == null)
                                        {
                                            // The new extension is created empty. Its ComInterface
                                            // container is filled in later by the needComComIntrfc
                                            // step.
                                            comAppExt2 = new Com.ApplicationExtension(null);
                                            comAppExt2.Category = "windows.comInterface";
                                            useApp.Extensions.Com_ApplicationExtensionList.Add(comAppExt2);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com Extension comInterface element to the AppXManifest");
                                        }
                                    }
                                }
                                // A hosting extension is now settled, so the later stage must not
                                // create another one.
                                needComExtensionForP = false;
                            }
                            // The package-level com counterpart of the previous block. It reuses
                            // the CLSID's extension when it is a comInterface extension, otherwise
                            // the first package comInterface extension, otherwise a new one.
                            if (comPkgExt1 != null)
                            {
                                if (comPkgExt2 == null)
                                {
                                    if (comPkgExt1.Category.Equals("windows.comInterface"))
                                    {
                                        comPkgExt2 = comPkgExt1;
                                    }
                                    else
                                    {
                                        // Need to look thru Package comInterface's before adding a new one.
                                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
                                        {
                                            foreach (Com.PackageExtension ext in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                                            {
                                                if (ext.Category.Equals("windows.comInterface"))
                                                {
                                                    comPkgExt2 = ext;
                                                    break;
                                                }
                                            }
                                        }
                                        if (comPkgExt2 == null)
                                        {
                                            comPkgExt2 = new Com.PackageExtension(null);
                                            comPkgExt2.Category = "windows.comInterface";
                                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                            {
                                                // The container is created only at the moment
                                                // something must be appended. An existing
                                                // PackageExtensions element is never replaced.
                                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Package-level Extensions element to the AppXManifest");
                                            }
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(comPkgExt2);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Package-level Extension for comInterface element to the AppXManifest");
                                        }
                                    }
                                }
                                // Whatever the path above, a package extension is now in hand, so
                                // no further extension is created for it.
                                needComExtensionForP = false;
                            }
                            // The com4 counterpart for an application-level CLSID. The target
                            // com4AppExt2 comes from com4AppExt1 when its category is
                            // comInterface, otherwise the first comInterface com4 extension of
                            // theApp, otherwise a new com4 extension appended to theApp.
                            if (com4AppExt1 != null)
                            {
                                if (comAppExt2 == null)
                                {
                                    useApp = theApp;
                                    if (com4AppExt1.Category.Equals("windows.comInterface"))
                                    {
                                        com4AppExt2 = com4AppExt1;
                                    }
                                    else
                                    {
                                        // Scans the com4 application list, which is kept
                                        // separately from the com list used for com extensions.
                                        foreach (Com4.ApplicationExtension ext in useApp.Extensions.Com4_ApplicationExtensionList)
                                        {
                                            if (ext.Category.Equals("windows.comInterface"))
                                            {
                                                com4AppExt2 = ext;
                                                break;
                                            }
                                        }
                                        if (com4AppExt2 == null)
                                        {
                                            com4AppExt2 = new Com4.ApplicationExtension(null);
                                            com4AppExt2.Category = "windows.comInterface";
                                            useApp.Extensions.Com4_ApplicationExtensionList.Add(com4AppExt2);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com Extension4 comInterface element to the AppXManifest");
                                        }
                                    }
                                }
                                needComExtensionForP = false;
                            }
                            // The com4 package-level counterpart. It reuses com4PkgExt1, then any
                            // package comInterface com4 extension, and finally creates one,
                            // creating PackageExtensions first when it is absent.
                            if (com4PkgExt1 != null)
                            {
                                if (com4PkgExt2 == null)
                                {
                                    if (com4PkgExt1.Category.Equals("windows.comInterface"))
                                    {
                                        com4PkgExt2 = com4PkgExt1;
                                    }
                                    else
                                    {
                                        // Need to look thru Package comInterface's before adding a new one.
                                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
                                        {
                                            // Only ExtensionList_Com4 is searched here. A package
                                            // com extension never hosts com4 entries.
                                            foreach (Com4.PackageExtension ext in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                                            {
                                                if (ext.Category.Equals("windows.comInterface"))
                                                {
                                                    needComExtensionForP = false;
                                                    com4PkgExt2 = ext;
                                                    break;
                                                }
                                            }
                                        }
                                        if (com4PkgExt2 == null)
                                        {
                                            com4PkgExt2 = new Com4.PackageExtension(null);
                                            com4PkgExt2.Category = "windows.comInterface";
                                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                            {
                                                Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Package-level Extensions element to the AppXManifest");
                                            }
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4.Add(com4PkgExt2);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Package-level Extension for comInterface element to the AppXManifest");
                                        }
                                    }
                                }
                                // A com4 package extension is now settled, so no further one is
                                // created.
                                needComExtensionForP = false;
                            }
                            // A ComInterface found through the CLSID becomes the target only when
                            // the IID lookup produced none. Either way, needComComIntrfc is
                            // cleared. When only the IID matched, needComComIntrfc stays true, and
                            // the later step takes the first ComInterface of the target extension.
                            if (comComIntfce1 != null)
                            {
                                if (comComIntfce2 == null) comComIntfce2 = comComIntfce1;
                                needComComIntrfc = false;
                            }
                            // The same rule for a com4 ComInterface found through the CLSID.
                            if (com4ComIntfce1 != null)
                            {
                                if (com4ComIntfce2 == null) com4ComIntfce2 = com4ComIntfce1;
                                needComComIntrfc = false;
                            }
                            // needComIntrfc is recomputed from whether an Interface node for this
                            // IID was actually found. An extension can match while its Interface
                            // lookup returns null, and this line covers that case.
                            if (comIntfce == null && com4Intfce == null)
                            {
                                needComIntrfc = true;
                            }
                            // An existing ProxyStub for the CLSID means no new ProxyStub is
                            // required.
                            if (comProxyStub1 != null)
                            {
                                if (comProxyStub2 == null) comProxyStub2 = comProxyStub1;
                                needProxyStub = false;
                            }
                            if (com4ProxyStub1 != null)
                            {
                                if (com4ProxyStub2 == null) com4ProxyStub2 = com4ProxyStub1;
                                needProxyStub = false;
                            }
                            // Final proxy-stub decision. If the CLSID matched an extension that
                            // has a ProxyStub, none is added. If the CLSID matched an extension
                            // without a ProxyStub, a new GUID is generated and a ProxyStub is
                            // created. If nothing matched and refProxyStubclsid is non-null, a
                            // ProxyStub is created with the original CLSID. Otherwise none is
                            // created.
                            if (comAppExt1 != null || com4AppExt1 != null || comPkgExt1 != null || com4PkgExt1 != null)
                            {
                                if (comProxyStub1 != null || com4ProxyStub1 != null)
                                {
                                    needProxyStub = false;
                                }
                                else if (needProxyWasRegisteredAlready)
                                {
                                    // Example: the CLSID appears in an application com extension,
                                    // but the ProxyStub lookup returned null. Then comAppExt1 is
                                    // non-null and comProxyStub1 is null, so a fresh GUID is used
                                    // to avoid reusing the existing registration.
                                    proxyGuidNeedsChanged = true;
                                    needProxyStub = true;
                                }
                            }
                            else if (comPkgExt1 == null && com4PkgExt1 == null && refProxyStubclsid != null)
                            {
                                needProxyStub = true;
                            }
                            else
                            {
                                needProxyStub = false;
                            }

                            // Shortcuts get to ComExtension.
                            if (presentInPkg)
                            {
                                if (!usingCom4)
                                {
                                    // If no package com target was found yet, the first existing
                                    // package comInterface extension is adopted. That also clears
                                    // needComExtensionForP, so no duplicate is created.
                                    if (comPkgExt2 == null && Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
                                    {
                                        foreach (Com.PackageExtension ext in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com)
                                        {
                                            if (ext.Category.Equals("windows.comInterface"))
                                            {
                                                needComExtensionForP = false;
                                                comPkgExt2 = ext;
                                                break;
                                            }
                                        }
                                    }
                                    // Guarantees the container exists before any append below.
                                    // Without it the Add on ExtensionList_Com would fail on a null
                                    // container.
                                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                    {
                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Package-level Extensions element to the AppXManifest");
                                    }
                                    // Still true only when no extension turned up in any lookup or
                                    // scan, so a new package comInterface extension is appended.
                                    if (needComExtensionForP)
                                    {
                                        comPkgExt2 = new Com.PackageExtension(null);
                                        comPkgExt2.Category = "windows.comInterface";
                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com.Add(comPkgExt2);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com Extension comInterface element to the AppXManifest");
                                    }
                                    // The ComInterface container is the first one in the target
                                    // extension, created when the list is empty. Creating it sets
                                    // com_NewIntfcAdded, which is passed to the namespace step at
                                    // the end.
                                    if (needComComIntrfc)
                                    {
                                        if (comPkgExt2.ComInterfaces.Count == 0)
                                        {
                                            comPkgExt2.ComInterfaces.Add(new Com.ComInterface(null));
                                            comComIntfce2 = comPkgExt2.ComInterfaces[0];
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Com.ComInterface to the AppXManifest");
                                            com_NewIntfcAdded = true;
                                        }
                                        else
                                        {
                                            comComIntfce2 = comPkgExt2.ComInterfaces[0];
                                        }
                                    }
                                    // The new Interface is added in sorted position under the
                                    // container. FindRemoveInterfaceCommentFromExtension is then
                                    // called with the same normalized Id. The issue counts as
                                    // fixed from this point on.
                                    if (needComIntrfc)
                                    {
                                        comIntfce = new Com.Interface(null);
                                        comIntfce.Id = guidLcCurly;
                                        comComIntfce2.SortedAddToInterfaceList(comIntfce);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                fixNode, "AppXManifest", "Added Com.Interface " + guidLcCurly + " to the AppXManifest.");
                                        this.FindRemoveInterfaceCommentFromExtension(Current_RepackageMsix.appxmanifest, comIntfce.Id);
                                        boundItem.IssueFixed = true;
                                        notifyChanged = true;
                                    }
                                    // Universal marshaling replaces both a ProxyStubClsid
                                    // attribute and a ProxyStub declaration, so both flags are
                                    // cleared here, before they are consulted.
                                    if (aci.IsProxy4Universal)
                                    {
                                        comIntfce.UseUniversalMarshaler = true;
                                        needProxyWasRegisteredAlready = false;
                                        needProxyStub = false;
                                    }
                                    // Writes ProxyStubClsid on the Interface. It is a freshly
                                    // generated GUID when a conflict was detected, otherwise the
                                    // reference CLSID. ReplaceProxyGuid updates the analyzed item,
                                    // and newProxyStubClsid is reused as the ProxyStub Id below so
                                    // both places carry the same value.
                                    if (needProxyWasRegisteredAlready)
                                    {
                                        if (proxyGuidNeedsChanged)
                                        {
                                            // Guid.ToString() yields the hyphenated 36-character
                                            // form without braces. It is passed through the same
                                            // normalizer as every other GUID written by this
                                            // method.
                                            Guid replProx = Guid.NewGuid();
                                            newProxyStubClsid = StaticClass.Guid_RemoveBracketsLowerCase(replProx.ToString());
                                            aci.ReplaceProxyGuid(newProxyStubClsid);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Replace ProxyStub GUID in Com.Interface from " + refProxyStubclsid +
                                                    " to " + newProxyStubClsid + " to avoid conflict.");
                                            comIntfce.ProxyStubClsid = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            comIntfce.ProxyStubClsid = refProxyStubclsid;
                                        }
                                    }
                                    // A TypelibRef is added only when the analysis has a virtual
                                    // registry key for that typelib. The com schema holds a single
                                    // TypelibRef property, unlike the com4 list. Without a typelib
                                    // GUID, a forwarded interface reference is attempted instead.
                                    if (aci.TypelibGuid != null)
                                    {
                                        string typelibGLCCurly = StaticClass.Guid_RemoveBracketsLowerCase(aci.TypelibGuid);
                                        if (Current_RepackageMsix.analysis.FindVregKeyTypelib(aci.TypelibGuid) != null)
                                        {
                                            Com.TypelibRef cifTlr = new Com.TypelibRef(null);
                                            cifTlr.Id = typelibGLCCurly;
                                            cifTlr.VersionNumber = aci.Version;
                                            comIntfce.TypelibRef = cifTlr;
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com.TypeLibRef " + typelibGLCCurly + " to Interface " + guidLcCurly);
                                        }
                                    }
                                    else if (aci.ForwardInterface != null)
                                    {
                                        AddForwardedInterfaceRef(aci, comIntfce, fixNode);
                                    }
                                    // Builds the ProxyStub declaration. Its class Id is the new
                                    // GUID when one was generated, otherwise the reference CLSID.
                                    // The display name and DLL path come from the virtual
                                    // registry. If the CLSID key or its InprocServer32 default
                                    // value is missing, the ProxyStub object is dropped without
                                    // being added.
                                    if (needProxyStub)
                                    {
                                        Com.ProxyStub comPS = new Com.ProxyStub(null);
                                        comPS.BaseClass = new Com.ComClass(null);
                                        if (proxyGuidNeedsChanged)
                                        {
                                            comPS.BaseClass.Id = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            comPS.BaseClass.Id = refProxyStubclsid;
                                        }
                                        // The registry lookup key can differ from the Id written
                                        // to the manifest. When ReplacedProxyClsidWasNoBracketLC
                                        // is set, that value is used to find the registry data.
                                        // The lookup wraps the key in braces.
                                        String replKey = refProxyStubclsid;
                                        if (aci.ReplacedProxyClsidWasNoBracketLC != null)
                                        {
                                            replKey = aci.ReplacedProxyClsidWasNoBracketLC;
                                        }
                                        VRegKey cmv = Current_RepackageMsix.analysis.FindVregKeyClsid("{" + replKey + "}");
                                        if (cmv != null)
                                        {
                                            // A CLSID key without a default value falls back to
                                            // the display name ProxyStub.
                                            comPS.BaseClass.DisplayName = cmv.DefaultValueString != null ? cmv.DefaultValueString : "ProxyStub";
                                            VRegKey cmS = cmv.FindSubkey("InprocServer32");
                                            if (cmS != null)
                                            {
                                                if (cmS.DefaultValueString != null)
                                                {
                                                    // UpdateClsIdFilePath converts the registry path to a
                                                    // VFS-relative path itself.
                                                    comPS.Path = UpdateClsIdFilePath(cmS.DefaultValueString);
                                                    if (comComIntfce2 != null)
                                                    {
                                                        // The ProxyStub is only attached when a ComInterface
                                                        // container exists, and it goes in sorted position.
                                                        // The report line and
                                                        // FindRemoveProxyStubCommentFromExtension still run
                                                        // when no container exists.
                                                        comComIntfce2.SortedAddToProxyStubList(comPS);
                                                    }
                                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                            fixNode, "AppXManifest", "Added Com.ProxyStub " + comPS.BaseClass.Id + " to ComInterface " + guidLcCurly);
                                                    this.FindRemoveProxyStubCommentFromExtension(Current_RepackageMsix.appxmanifest, comPS.BaseClass.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                else // use Com4
                                {
                                    // Package-level com4 path, mirroring the com path but with
                                    // Com4 types. It adopts the first package comInterface com4
                                    // extension when none was found yet.
                                    if (com4PkgExt2 == null && Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions != null)
                                    {
                                        foreach (Com4.PackageExtension ext in Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4)
                                        {
                                            if (ext.Category.Equals("windows.comInterface"))
                                            {
                                                needComExtensionForP = false;
                                                com4PkgExt2 = ext;
                                                break;
                                            }
                                        }
                                    }
                                    // Ensures the package container exists before the com4 append
                                    // below.
                                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
                                    {
                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Package-level Extensions element to the AppXManifest");
                                    }
                                    // A new com4 package extension is created only when no lookup
                                    // or scan supplied one.
                                    if (needComExtensionForP)
                                    {
                                        com4PkgExt2 = new Com4.PackageExtension(null);
                                        com4PkgExt2.Category = "windows.comInterface";
                                        Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions.ExtensionList_Com4.Add(com4PkgExt2);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com4 Extension comInterface element to the AppXManifest");
                                    }
                                    // Com4 extensions expose their containers as ComInterfaceList.
                                    // The first container is reused, or one is created and
                                    // com4_NewIntfcAdded is set for the namespace step.
                                    if (needComComIntrfc)
                                    {
                                        if (com4PkgExt2.ComInterfaceList.Count == 0)
                                        {
                                            com4PkgExt2.ComInterfaceList.Add(new Com4.ComInterface(null));
                                            com4ComIntfce2 = com4PkgExt2.ComInterfaceList[0];
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Com4.ComInterface to the AppXManifest");
                                            com4_NewIntfcAdded = true;
                                        }
                                        else
                                        {
                                            com4ComIntfce2 = com4PkgExt2.ComInterfaceList[0];
                                        }
                                    }
                                    // The Interface is added in sorted order. Unlike the com path,
                                    // IssueFixed and notifyChanged are not set at this step; they
                                    // are set by the typelib steps or at the end of the branch.
                                    if (needComIntrfc)
                                    {
                                        com4Intfce = new Com4.Interface(null);
                                        com4Intfce.Id = guidLcCurly;
                                        com4ComIntfce2.SortedAddToInterfaceList(com4Intfce);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                fixNode, "AppXManifest", "Added Com4.Interface " + guidLcCurly + " to the AppXManifest.");
                                        this.FindRemoveInterfaceCommentFromExtension(Current_RepackageMsix.appxmanifest, com4Intfce.Id);
                                    }
                                    // The com4 schema holds the universal-marshaler flag as the
                                    // string "true" rather than a bool.
                                    if (aci.IsProxy4Universal)
                                    {
                                        com4Intfce.UseUniversalMarshaler = "true";
                                        needProxyWasRegisteredAlready = false;
                                        needProxyStub = false;
                                    }
                                    // Same ProxyStubClsid rule as the com path. The new GUID is
                                    // recorded on the analyzed item and on the com4 Interface.
                                    if (needProxyWasRegisteredAlready)
                                    {
                                        if (proxyGuidNeedsChanged)
                                        {
                                            Guid replProx = Guid.NewGuid();
                                            newProxyStubClsid = StaticClass.Guid_RemoveBracketsLowerCase(replProx.ToString());
                                            aci.ReplaceProxyGuid(newProxyStubClsid);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Replace ProxyStub GUID in Com.Interface from " + refProxyStubclsid +
                                                    " to " + newProxyStubClsid + " to avoid conflict.");
                                            com4Intfce.ProxyStubClsid = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            com4Intfce.ProxyStubClsid = refProxyStubclsid;
                                        }
                                    }
                                    // A com4 Interface holds a list of TypeLib references. One is
                                    // appended when the analysis has a virtual registry key for
                                    // that typelib.
                                    if (aci.TypelibGuid != null)
                                    {
                                        string typelibGLCCurly = StaticClass.Guid_RemoveBracketsLowerCase(aci.TypelibGuid);
                                        if (Current_RepackageMsix.analysis.FindVregKeyTypelib(aci.TypelibGuid) != null)
                                        {
                                            Com4.TypeLibRef cifTlr = new Com4.TypeLibRef(null);
                                            cifTlr.Id = typelibGLCCurly;
                                            cifTlr.VersionNumber = aci.Version;
                                            com4Intfce.TypeLibList.Add(cifTlr);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com4.TypeLib " + typelibGLCCurly + " to Interface " + guidLcCurly);
                                            boundItem.IssueFixed = true;
                                            notifyChanged = true;
                                        }
                                    }
                                    else if (aci.ForwardInterface != null && aci.ForwardIfVRegKey != null)
                                    {
                                        VRegKey fwdtl = aci.ForwardIfVRegKey.FindSubkey("TypeLib");
                                        if (fwdtl != null)
                                        {
                                            if (fwdtl.DefaultValueString != null)
                                            {
                                                string typelibGLCCurly = StaticClass.Guid_RemoveBracketsLowerCase(fwdtl.DefaultValueString);
                                                string typelibVersion = aci.Version;
                                                if (typelibVersion == null)
                                                {
                                                    VRegItem vri = fwdtl.FindSubItem("Version");
                                                    if (vri != null)
                                                    {
                                                        typelibVersion = StaticClass.Reg_DataArrayToString(vri.Data);
                                                    }
                                                }
                                                // The typelib reference is added only when the
                                                // analysis also has a registry key for the forwarded
                                                // typelib, matching the direct typelib rule above.
                                                if (Current_RepackageMsix.analysis.FindVregKeyTypelib(fwdtl.DefaultValueString) != null)
                                                {
                                                    Com4.TypeLibRef cifTlr = new Com4.TypeLibRef(null);
                                                    cifTlr.Id = typelibGLCCurly;
                                                    cifTlr.VersionNumber = typelibVersion;
                                                    com4Intfce.TypeLibList.Add(cifTlr);
                                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                            fixNode, "AppXManifest", "Added Com4.TypeLib " + typelibGLCCurly + " to Interface " + guidLcCurly);
                                                    boundItem.IssueFixed = true;
                                                    notifyChanged = true;
                                                }
                                            }
                                        }
                                    }
                                    // Com4 ProxyStub declarations carry Id, DisplayName and Path
                                    // directly, with no BaseClass. The registry lookup otherwise
                                    // follows the same rules as the com version.
                                    if (needProxyStub)
                                    {
                                        Com4.ProxyStub com4PS = new Com4.ProxyStub(null);
                                        if (proxyGuidNeedsChanged)
                                        {
                                            com4PS.Id = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            com4PS.Id = refProxyStubclsid;
                                        }
                                        String replKey = refProxyStubclsid;
                                        if (aci.ReplacedProxyClsidWasNoBracketLC != null)
                                        {
                                            replKey = aci.ReplacedProxyClsidWasNoBracketLC;
                                        }
                                        VRegKey cmv = Current_RepackageMsix.analysis.FindVregKeyClsid("{" + replKey + "}");
                                        if (cmv != null)
                                        {
                                            com4PS.DisplayName = cmv.DefaultValueString != null ? cmv.DefaultValueString : "ProxyStub";
                                            VRegKey cmS = cmv.FindSubkey("InprocServer32");
                                            if (cmS != null)
                                            {
                                                if (cmS.DefaultValueString != null)
                                                {
                                                    // The registry path is converted to a VFS-relative
                                                    // form, and then passed through UpdateClsIdFilePath.
                                                    com4PS.Path = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(cmS.DefaultValueString);
                                                    com4PS.Path = UpdateClsIdFilePath(com4PS.Path);
                                                    if (com4ComIntfce2 != null) com4ComIntfce2.SortedAddToProxyStubList(com4PS);
                                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                            fixNode, "AppXManifest", "Added Com4.ProxyStub " + com4PS.Id + " to ComInterface " + guidLcCurly);
                                                    this.FindRemoveProxyStubCommentFromExtension(Current_RepackageMsix.appxmanifest, com4PS.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Reaching the end of the package branch marks the interface as
                                // declared and the issue as fixed, whichever substeps actually
                                // wrote something. This is skipped when an exception ended
                                // processing early.
                                aci.IsPresentInManifest = true;
                                notifyChanged = true;
                                boundItem.IssueFixed = true;
                            }
                            else // use App
                            {
                                // Application-level path, taken when the CLSID or the IID was
                                // found under an application.
                                if (!usingCom4) // use Com
                                {
                                    // Without a target extension, an application is chosen. The
                                    // order is useApp from the lookups, then
                                    // FindManifestApplicationWithPsfFtaCom, then the first
                                    // application, then a dummy application when the list is
                                    // empty. Applications is created first when the manifest has
                                    // none.
                                    if (comAppExt2 == null)
                                    {
                                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                                        {
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Applications element to the AppXManifest");
                                        }
                                        if (useApp == null)
                                        {
                                            useApp = RepackageMsix.IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(Current_RepackageMsix.appxmanifest.IManifestPackage);
                                        }
                                        if (useApp == null) // if NOT, then use any (Do we even need to?)
                                        {
                                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count == 0)
                                            {
                                                useApp = FindOrMakeDummyApp();
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Dummy Application element to the AppXManifest");
                                            }
                                            else
                                            {
                                                useApp = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                                            }
                                        }
                                        // An application with extensions is searched for a
                                        // comInterface extension to adopt. One without extensions
                                        // gets an empty Extensions element, and
                                        // needComExtensionForP stays true so a new extension is
                                        // created below.
                                        if (useApp.Extensions != null)
                                        {
                                            if (comAppExt2 == null)
                                            {
                                                // Need to look thru App comInterface's before adding a new one.
                                                foreach (Com.ApplicationExtension ext in useApp.Extensions.Com_ApplicationExtensionList)
                                                {
                                                    if (ext.Category.Equals("windows.comInterface"))
                                                    {
                                                        needComExtensionForP = false;
                                                        comAppExt2 = ext;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            useApp.Extensions = new ApplicationExtensions(null);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Application-level Extensions element to the AppXManifest");
                                        }
                                    }
                                    // The new extension is appended to useApp. When comAppExt2 was
                                    // already known, useApp is not reassigned in this branch.
                                    if (needComExtensionForP)
                                    {
                                        comAppExt2 = new Com.ApplicationExtension(null);
                                        comAppExt2.Category = "windows.comInterface";
                                        useApp.Extensions.Com_ApplicationExtensionList.Add(comAppExt2);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Application-level Com Extension comInterface element to the AppXManifest");
                                    }

                                    // The first ComInterface of the application extension is
                                    // reused, or one is created when the list is empty. Creating
                                    // it sets com_NewIntfcAdded.
                                    if (needComComIntrfc)
                                    {
                                        if (comAppExt2 != null && comAppExt2.ComInterfaceList.Count == 0)
                                        {
                                            comAppExt2.ComInterfaceList.Add(new Com.ComInterface(null));
                                            comComIntfce2 = comAppExt2.ComInterfaceList[0];
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Application-level Com.ComInterface to the AppXManifest");
                                            com_NewIntfcAdded = true;
                                        }
                                        else
                                        {
                                            comComIntfce2 = comAppExt2.ComInterfaceList[0];
                                        }
                                    }
                                    // Adds the application-level Interface in sorted position. It
                                    // marks the issue fixed immediately, as the package com path
                                    // does.
                                    if (needComIntrfc)
                                    {
                                        comIntfce = new Com.Interface(null);
                                        comIntfce.Id = guidLcCurly;
                                        comComIntfce2.SortedAddToInterfaceList(comIntfce);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                fixNode, "AppXManifest", "Added Application-level Com.Interface " + guidLcCurly + " to the AppXManifest.");
                                        this.FindRemoveInterfaceCommentFromExtension(Current_RepackageMsix.appxmanifest, comIntfce.Id);
                                        boundItem.IssueFixed = true;
                                        notifyChanged = true;
                                    }
                                    // Same universal-marshaler rule as the package path. Both
                                    // proxy-related flags are cleared before they are read.
                                    if (aci.IsProxy4Universal)
                                    {
                                        comIntfce.UseUniversalMarshaler = true;
                                        needProxyWasRegisteredAlready = false;
                                        needProxyStub = false;
                                    }
                                    // Same ProxyStubClsid choice as the package path: a generated
                                    // GUID when a conflict was detected, otherwise the reference
                                    // CLSID.
                                    if (needProxyWasRegisteredAlready)
                                    {
                                        if (proxyGuidNeedsChanged)
                                        {
                                            Guid replProx = Guid.NewGuid();
                                            newProxyStubClsid = StaticClass.Guid_RemoveBracketsLowerCase(replProx.ToString());
                                            aci.ReplaceProxyGuid(newProxyStubClsid);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Replace ProxyStub GUID in Com.Interface from " + refProxyStubclsid +
                                                    " to " + newProxyStubClsid + " to avoid conflict.");
                                            comIntfce.ProxyStubClsid = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            comIntfce.ProxyStubClsid = refProxyStubclsid;
                                        }
                                    }
                                    // Com schema TypelibRef, added only when the analysis knows
                                    // the typelib. Otherwise the forwarded interface reference is
                                    // attempted.
                                    if (aci.TypelibGuid != null)
                                    {
                                        string typelibGLCCurly = StaticClass.Guid_RemoveBracketsLowerCase(aci.TypelibGuid);
                                        if (Current_RepackageMsix.analysis.FindVregKeyTypelib(aci.TypelibGuid) != null)
                                        {
                                            Com.TypelibRef cifTlr = new Com.TypelibRef(null);
                                            cifTlr.Id = typelibGLCCurly;
                                            cifTlr.VersionNumber = aci.Version;
                                            comIntfce.TypelibRef = cifTlr;
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com.TypeLibRef " + typelibGLCCurly + " to Interface " + guidLcCurly);
                                        }
                                    }
                                    else if (aci.ForwardInterface != null)
                                    {
                                        AddForwardedInterfaceRef(aci, comIntfce, fixNode);
                                    }
                                    // Builds the com ProxyStub as in the package path, with the
                                    // class Id chosen the same way and registry data looked up
                                    // under the replaced key when one is recorded.
                                    if (needProxyStub)
                                    {
                                        Com.ProxyStub comPS = new Com.ProxyStub(null);
                                        comPS.BaseClass = new Com.ComClass(null);
                                        if (proxyGuidNeedsChanged)
                                        {
                                            comPS.BaseClass.Id = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            comPS.BaseClass.Id = refProxyStubclsid;
                                        }
                                        String replKey = refProxyStubclsid;
                                        if (aci.ReplacedProxyClsidWasNoBracketLC != null)
                                        {
                                            replKey = aci.ReplacedProxyClsidWasNoBracketLC;
                                        }
                                        VRegKey cmv = Current_RepackageMsix.analysis.FindVregKeyClsid("{" + replKey + "}");
                                        if (cmv != null)
                                        {
                                            comPS.BaseClass.DisplayName = cmv.DefaultValueString != null ? cmv.DefaultValueString : "ProxyStub";
                                            VRegKey cmS = cmv.FindSubkey("InprocServer32");
                                            if (cmS != null)
                                            {
                                                if (cmS.DefaultValueString != null)
                                                {
                                                    // In the application-level com path the registry
                                                    // path is converted to a VFS-relative path before
                                                    // the update.
                                                    comPS.Path = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(cmS.DefaultValueString);
                                                    comPS.Path = UpdateClsIdFilePath(comPS.Path);
                                                    if (comComIntfce2 != null)
                                                    {
                                                        comComIntfce2.SortedAddToProxyStubList(comPS);
                                                    }
                                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                            fixNode, "AppXManifest", "Added Com.ProxyStub " + comPS.BaseClass.Id + " to ComInterface " + guidLcCurly);
                                                    this.FindRemoveProxyStubCommentFromExtension(Current_RepackageMsix.appxmanifest, comPS.BaseClass.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                else // use Com4
                                {
                                    // The com4 application branch uses its own application
                                    // variable. useApp and theApp from the lookups are not
                                    // consulted here.
                                    Application useAppCom4 = null;

                                    // When com4AppExt2 was already found, useAppCom4 remains null;
                                    // needComExtensionForP was cleared with it, so no new extension
                                    // is created.
                                    if (com4AppExt2 == null)
                                    {
                                        if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
                                        {
                                            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Applications element to the AppXManifest");
                                        }
                                        // When no com4 target extension exists, the application is
                                        // chosen by FindManifestApplicationWithPsfFtaCom, then the
                                        // first application, then a dummy application when none
                                        // exist.
                                        useAppCom4 = RepackageMsix.IPackage.IPackage.FindManifestApplicationWithPsfFtaCom(Current_RepackageMsix.appxmanifest.IManifestPackage);
                                        if (useAppCom4 == null) // if NOT, then use any (Do we even need to?)
                                        {
                                            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count == 0)
                                            {
                                                useAppCom4 = FindOrMakeDummyApp();
                                                Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Dummy Application element to the AppXManifest");
                                            }
                                            else
                                            {
                                                useAppCom4 = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                                            }
                                        }
                                        // Adopts an existing comInterface com4 extension of the
                                        // chosen application. When the application lacks
                                        // Extensions, they are created, and a new com4 extension
                                        // follows below.
                                        if (useAppCom4.Extensions != null)
                                        {
                                            if (com4AppExt2 == null)
                                            {
                                                // Need to look thru App comInterface's before adding a new one.
                                                foreach (Com4.ApplicationExtension ext in useAppCom4.Extensions.Com4_ApplicationExtensionList)
                                                {
                                                    if (ext.Category.Equals("windows.comInterface"))
                                                    {
                                                        needComExtensionForP = false;
                                                        com4AppExt2 = ext;
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {
                                            useAppCom4.Extensions = new ApplicationExtensions(null);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Application-level Extensions element to the AppXManifest");
                                        }
                                    }
                                    // Appends a new com4 comInterface extension to useAppCom4 when
                                    // none was adopted.
                                    if (needComExtensionForP)
                                    {
                                        com4AppExt2 = new Com4.ApplicationExtension(null);
                                        com4AppExt2.Category = "windows.comInterface";
                                        useAppCom4.Extensions.Com4_ApplicationExtensionList.Add(com4AppExt2);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com4 Application-level Extension comInterface element to the AppXManifest");
                                    }
                                    // The first com4 ComInterface container of the target
                                    // extension is reused, or one is created and
                                    // com4_NewIntfcAdded is set.
                                    if (needComComIntrfc)
                                    {
                                        if (com4AppExt2.ComInterfaceList.Count == 0)
                                        {
                                            com4AppExt2.ComInterfaceList.Add(new Com4.ComInterface(null));
                                            com4ComIntfce2 = com4AppExt2.ComInterfaceList[0];
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                        fixNode, "AppXManifest", "Added Application-level Com4.ComInterface to the AppXManifest");
                                            com4_NewIntfcAdded = true;
                                        }
                                        else
                                        {
                                            com4ComIntfce2 = com4AppExt2.ComInterfaceList[0];
                                        }
                                    }
                                    // Adds the com4 Interface in sorted position and marks the
                                    // issue fixed.
                                    if (needComIntrfc)
                                    {
                                        com4Intfce = new Com4.Interface(null);
                                        com4Intfce.Id = guidLcCurly;
                                        com4ComIntfce2.SortedAddToInterfaceList(com4Intfce);
                                        Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                fixNode, "AppXManifest", "Added Com4.Interface " + guidLcCurly + " to the AppXManifest.");
                                        this.FindRemoveInterfaceCommentFromExtension(Current_RepackageMsix.appxmanifest, com4Intfce.Id);
                                        boundItem.IssueFixed = true;
                                        notifyChanged = true;
                                    }
                                    // The com4 universal-marshaler flag is the string "true". It
                                    // cancels both the ProxyStubClsid attribute and the ProxyStub
                                    // declaration.
                                    if (aci.IsProxy4Universal)
                                    {
                                        com4Intfce.UseUniversalMarshaler = "true";
                                        needProxyWasRegisteredAlready = false;
                                        needProxyStub = false;
                                    }
                                    // Same ProxyStubClsid rule as the other paths: a generated
                                    // GUID on conflict, otherwise the reference CLSID.
                                    if (needProxyWasRegisteredAlready)
                                    {
                                        if (proxyGuidNeedsChanged)
                                        {
                                            newProxyStubClsid = StaticClass.Guid_RemoveBracketsLowerCase(Guid.NewGuid().ToString()); ;
                                            aci.ReplaceProxyGuid(newProxyStubClsid);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Replace ProxyStub GUID in Com.Interface from " + refProxyStubclsid +
                                                    " to " + newProxyStubClsid + " to avoid conflict.");
                                            com4Intfce.ProxyStubClsid = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            com4Intfce.ProxyStubClsid = refProxyStubclsid;
                                        }
                                    }
                                    // Adds a com4 TypeLib reference when the analysis knows the
                                    // typelib. Unlike the package-level com4 branch, no
                                    // forwarded-interface TypeLib lookup follows in this branch.
                                    if (aci.TypelibGuid != null)
                                    {
                                        string typelibGLCCurly = StaticClass.Guid_RemoveBracketsLowerCase(aci.TypelibGuid);
                                        if (Current_RepackageMsix.analysis.FindVregKeyTypelib(aci.TypelibGuid) != null)
                                        {
                                            Com4.TypeLibRef cifTlr = new Com4.TypeLibRef(null);
                                            cifTlr.Id = typelibGLCCurly;
                                            cifTlr.VersionNumber = aci.Version;
                                            com4Intfce.TypeLibList.Add(cifTlr);
                                            Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                    fixNode, "AppXManifest", "Added Com4.TypeLibRef " + typelibGLCCurly + " to Interface " + guidLcCurly);
                                        }
                                    }
                                    // Builds the com4 ProxyStub with the Id, display name and
                                    // converted path rules used by the package-level com4 path.
                                    if (needProxyStub)
                                    {
                                        Com4.ProxyStub com4PS = new Com4.ProxyStub(null);
                                        if (proxyGuidNeedsChanged)
                                        {
                                            com4PS.Id = newProxyStubClsid;
                                        }
                                        else
                                        {
                                            com4PS.Id = refProxyStubclsid;
                                        }
                                        String replKey = refProxyStubclsid;
                                        if (aci.ReplacedProxyClsidWasNoBracketLC != null)
                                        {
                                            replKey = aci.ReplacedProxyClsidWasNoBracketLC;
                                        }
                                        VRegKey cmv = Current_RepackageMsix.analysis.FindVregKeyClsid("{" + replKey + "}");
                                        if (cmv != null)
                                        {
                                            com4PS.DisplayName = cmv.DefaultValueString != null ? cmv.DefaultValueString : "ProxyStub";
                                            VRegKey cmS = cmv.FindSubkey("InprocServer32");
                                            if (cmS != null)
                                            {
                                                if (cmS.DefaultValueString != null)
                                                {
                                                    com4PS.Path = StaticClass.ConvertRegistryRelativeToVFSRelativeFilePath(cmS.DefaultValueString);
                                                    com4PS.Path = UpdateClsIdFilePath(com4PS.Path);
                                                    if (com4ComIntfce2 != null) com4ComIntfce2.SortedAddToProxyStubList(com4PS);
                                                    Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(
                                                            fixNode, "AppXManifest", "Added Com4.ProxyStub " + com4PS.Id + " to ComInterface " + guidLcCurly);
                                                    this.FindRemoveProxyStubCommentFromExtension(Current_RepackageMsix.appxmanifest, com4PS.Id);
                                                }
                                            }
                                        }
                                    }
                                }
                                // Marks the interface declared and the issue fixed at the end of
                                // the application branch, as the package branch does.
                                aci.IsPresentInManifest = true;
                                notifyChanged = true;
                                boundItem.IssueFixed = true;
                            }
                        }
                    }
                    catch { }
                }
            }
            // Namespaces are considered only when something changed. The two flags report whether
            // new com or com4 ComInterface containers were created.
            // CfgDoNotChangePackageMinVersion is passed through to both calls.
            if (notifyChanged)
            {
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(
                        Current_RepackageMsix, com_NewIntfcAdded,
                        this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
                Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com4(
                        Current_RepackageMsix, com4_NewIntfcAdded,
                        this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            }

            // Runs on every call, including when the issue was already fixed or nothing was
            // changed.
            MakeAllGuidsLowerCase_Typelibs();

            // True exactly when at least one interface in this call had manifest entries written
            // for it.
            return notifyChanged;
        }
    }
}
