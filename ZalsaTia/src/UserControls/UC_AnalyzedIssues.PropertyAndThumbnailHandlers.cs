/*
 * Applies manifest fixes for shell-extension handlers that the analysis found on file type
 * associations, with one method for property handlers and one for thumbnail handlers, both editing
 * the shared Current_RepackageMsix manifest. Each method walks the issue's analyzed entry points
 * and their registry entry points. For each one it resolves a target application, finds that
 * application's uap or uap3 file type association for the extension, and attaches a Desktop2
 * handler carrying the entry's CLSID. Changes are logged under one report element per call.
 * Nullable Need* flags record which namespaces were touched and are passed to the namespace
 * definitions after the loops.
 */
using RepackageMsix;
using RepackageMsix.Analysis;
using RepackageMsix.IPackage;
using RepackageMsix.IPackage.Desktop2;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.IPackage.Com;
using System.Windows.Threading;
using System;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using ZalsaTia.Windows;
using System.Windows;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Xml;
using System.ComponentModel;
using RepackageMsix.Statics;
using RepackageMsix.Interfaces;
using IPackage = RepackageMsix.IPackage;
using Application = RepackageMsix.IPackage.Foundation.Application;
using ApplicationExtension = RepackageMsix.IPackage.Uap.ApplicationExtension;
using FileTypeAssociation = RepackageMsix.IPackage.Uap.FileTypeAssociation;

namespace ZalsaTia.UserControls
{
	public partial class UC_AnalyzedIssues : UserControl
	{
		#region PsfFtaShellx

		/// <summary>
		/// Adds property handlers, plus a COM proxy server for each one, only to file type
		/// associations that already exist in the manifest. An entry whose extension has no uap or
		/// uap3 association gets nothing here, unlike the thumbnail path.
		/// </summary>
		private bool ProcessFtaShellEx_PropertyHandler_Issue(AnalyzedIssue boundItem)
		{
			// Each flag stays null unless a branch below sets it to true; the namespace calls at
			// the end receive whatever value is left.
			bool? NeedDesktop2 = null;
			bool? NeedDesktop4 = null;
			bool? NeedDesktop5 = null;
			bool? NeedDesktop9 = null;
			bool? NeedCom = null;
			bool? NeedCom2 = null;
			bool? NeedUap10 = null;

			// An issue already marked fixed skips every edit, but the namespace calls still run,
			// with all flags null.
			if (!boundItem.IssueFixed)
			{
				// Resolved once per call and preferred over any per-extension lookup, so when it
				// exists every handler lands on this one application.
				Application PsfFtaComServerApp = StaticClass.FindPsfFtaComManifestApplication(Current_RepackageMsix.appxmanifest.IManifestPackage);
				if (boundItem.ShexAnalyzed_PropertyHandler_IssueList.Count > 0)
				{
					// The report element is created as soon as the issue list is non-empty, even
					// if no entry later qualifies for a fix.
					XmlElement repXml = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Missing FTA ShellEx", "The following Property Handlers were added.");
					// Created before the loop so that the application lookups and
					// FindOrMakeDummyApp below have a collection to work with.
					if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
						Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
					NeedCom = true;
					foreach (AnalyzedFtaShellEx_PropertyHandler_EntryPoint ent in boundItem.ShexAnalyzed_PropertyHandler_IssueList)
					{
						// Set for every analyzed entry point, whether or not any of its registry
						// entries end up fixed.
						NeedDesktop4 = true;
						foreach (RegistryFTAShellExEntryPoint ent2 in ent.RegistryFTAShellExEntryPointList)
						{
							// Entries already present in the manifest, or marked as not
							// supportable, are skipped before any application lookup happens.
							if (!ent2.HasMatchingManifestEntry && ent2.IsPossibleToSupport)
							{
								// Fallback order: the PSF FTA COM application, then the
								// application already associated with the extension, then a dummy
								// application.
								Application foundApp = PsfFtaComServerApp;
								if (foundApp == null)
									foundApp = IPackage.IPackage.FindManifestApplicationByFileType(Current_RepackageMsix.appxmanifest.IManifestPackage, ent2.DotExt);
								if (foundApp == null)
									foundApp = FindOrMakeDummyApp();
								// Guarantees a non-null extension collection before the lookups
								// below read it.
								if (foundApp.Extensions == null)
									foundApp.Extensions = new ApplicationExtensions(null);

								// Both extension kinds are looked up for the same extension. When
								// a uap3 extension is found, its results overwrite those taken
								// from the uap extension, even with null, so the uap3 one wins.
								ApplicationExtension foundPsfFtaUapExt = IPackage.IPackage.FindManifestUapApplicationExtensionByFileType(foundApp, ent2.DotExt);
								IPackage.Uap3.ApplicationExtension foundUap3Ext = IPackage.IPackage.FindManifestUap3ApplicationExtensionByFileType(foundApp, ent2.DotExt);
								FileTypeAssociation foundPsfFtaUapFta = null;
								IPackage.Uap3.FileTypeAssociation foundPsfFtaUap3Fta = null;
								if (foundPsfFtaUapExt != null)
								{
									foundPsfFtaUapFta = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(foundPsfFtaUapExt.Uap_FileTypeAssociationList, ent2.DotExt);
									foundPsfFtaUap3Fta = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(foundPsfFtaUapExt.Uap3_FileTypeAssociationList, ent2.DotExt);
								}
								if (foundUap3Ext != null)
								{
									foundPsfFtaUapFta = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(foundUap3Ext.Uap_FileTypeAssociationList, ent2.DotExt);
									foundPsfFtaUap3Fta = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(foundUap3Ext.Uap3_FileTypeAssociationList, ent2.DotExt);
								}
								// Only registry entries of this exact type string are handled;
								// other shell-extension types in the list are ignored here.
								if (ent2.GetExtensionTypeString.Equals("Metadata (Property) Handler"))
								{
									ApplicationExtension newUapExt = new ApplicationExtension(null);
									newUapExt.Category = "windows.fileTypeAssociation";
									// The plain uap association is preferred; the uap3 branch is
									// used only when no uap association was found.
									if (foundPsfFtaUapFta != null)
									{
										// Any uap10 file types already on the association mean the
										// uap10 namespace must also be declared.
										if (foundPsfFtaUapFta.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
											NeedUap10 = true;

										DesktopPropertyHandler desk2Prop = new DesktopPropertyHandler(null);
										// The registry CLSID is normalized by the helper before it
										// is stored in the manifest, and the same value is used in
										// the report text.
										desk2Prop.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(ent2.Clsid);
										foundPsfFtaUapFta.Desktop2_DesktopPropertyHandler = desk2Prop;
										NeedDesktop2 = true;
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added Uap/Desktop2 Property Handler for " + ent2.DotExt + " with CLSID " + desk2Prop.Clsid);

										// Package-level extensions are created on demand because
										// the COM proxy server is registered there rather than on
										// the application.
										if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
											Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
										CreateComProxyServer(Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions, ent2);
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added COM Proxy Server for " + ent2.DotExt + " with CLSID " + desk2Prop.Clsid);
										NeedCom = true;
										NeedCom2 = true;
										// One handled entry is enough to mark the whole issue
										// fixed; the loops still continue with the remaining
										// entries.
										boundItem.IssueFixed = true;
									}
									else if (foundPsfFtaUap3Fta != null)
									{
										// Mirrors the uap branch, but the association data sits
										// under BaseUAP_FileAssociation.
										if (foundPsfFtaUap3Fta.BaseUAP_FileAssociation.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
											NeedUap10 = true;

										DesktopPropertyHandler desk2Prop = new DesktopPropertyHandler(null);
										desk2Prop.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(ent2.Clsid);
										foundPsfFtaUap3Fta.BaseUAP_FileAssociation.Desktop2_DesktopPropertyHandler = desk2Prop;
										NeedDesktop2 = true;
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added Uap3/Desktop2 Property Handler for " + ent2.DotExt + " with CLSID " + desk2Prop.Clsid);

										if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions == null)
											Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions = new PackageExtensions(null);
										CreateComProxyServer(Current_RepackageMsix.appxmanifest.IManifestPackage.man_PackageExtensions, ent2);
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added COM Proxy Server for " + ent2.DotExt + " with CLSID " + desk2Prop.Clsid);
										NeedCom = true;
										NeedCom2 = true;
										boundItem.IssueFixed = true;
									}
								}
							}
						}
					}
				}
			}
			// These calls run on every path, including when nothing was changed, so each one must
			// cope with a null flag.
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix, NeedDesktop2, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop4(Current_RepackageMsix, NeedDesktop4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop5(Current_RepackageMsix, NeedDesktop5, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop9(Current_RepackageMsix, NeedDesktop9, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, NeedCom, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com2(Current_RepackageMsix, NeedCom2, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(Current_RepackageMsix, NeedUap10, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			// Returns the issue's stored state rather than a local result, so an issue that was
			// fixed before the call still reports true.
			return boundItem.IssueFixed;
		}


		/// <summary>
		/// Adds thumbnail handlers together with a COM surrogate server. When the manifest has no
		/// association for the extension, it builds a new uap3 file type association instead of
		/// skipping the entry.
		/// </summary>
		private bool ProcessFtaShellEx_ThumbnailHandler_Issue(AnalyzedIssue boundItem)
		{
			bool? NeedDesktop2 = null;
			bool? NeedDesktop4 = null;
			bool? NeedDesktop5 = null;
			bool? NeedCom = null;
			bool? NeedUap3 = null;
			bool? NeedUap10 = null;

			if (!boundItem.IssueFixed)
			{
				Application PsfFtaComServerApp = StaticClass.FindPsfFtaComManifestApplication(Current_RepackageMsix.appxmanifest.IManifestPackage);
				// NeedCom is raised below as soon as the list is non-empty, before it is known
				// whether any entry qualifies.
				if (boundItem.ShexAnalyzed_ThumbnailHandler_IssueList.Count > 0)
				{
					XmlElement repXml = Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Missing FTA ShellEx", "The following Thumbnail Handlers were added.");
					NeedCom = true;
					if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications == null)
						Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications = new Applications(null, Current_RepackageMsix.GetTempFolder());
					// Holds the first application resolved in the loop. Surrogate servers and new
					// uap3 extensions go onto this application even when a later entry resolves to
					// a different one.
					Application usethisapp = null;
					foreach (AnalyzedFtaShellEx_ThumbnailHandler_EntryPoint ent in boundItem.ShexAnalyzed_ThumbnailHandler_IssueList)
					{
						NeedDesktop4 = true;
						foreach (RegistryFTAShellExEntryPoint ent2 in ent.RegistryFTAShellExEntryPointList)
						{
							// Unlike the property path, the application is resolved before the
							// eligibility test, so FindOrMakeDummyApp can run for entries that are
							// then skipped.
							Application foundApp = PsfFtaComServerApp;
							if (foundApp == null)
								foundApp = IPackage.IPackage.FindManifestApplicationByFileType(Current_RepackageMsix.appxmanifest.IManifestPackage, ent2.DotExt);
							if (foundApp == null)
								foundApp = FindOrMakeDummyApp();
							if (foundApp.Extensions == null)
								foundApp.Extensions = new ApplicationExtensions(null);
							// This application's Extensions was made non-null just above when it
							// was captured, so the later AddToExtensionList call on it has a
							// collection to use.
							if (usethisapp == null)
								usethisapp = foundApp;
							// The uap3 lookup overwrites the uap results, the same as in the
							// property handler method.
							ApplicationExtension foundPsfFtaUapExt = IPackage.IPackage.FindManifestUapApplicationExtensionByFileType(foundApp, ent2.DotExt);
							IPackage.Uap3.ApplicationExtension foundUap3Ext = IPackage.IPackage.FindManifestUap3ApplicationExtensionByFileType(foundApp, ent2.DotExt);
							FileTypeAssociation foundPsfFtaUapFta = null;
							IPackage.Uap3.FileTypeAssociation foundPsfFtaUap3Fta = null;
							if (foundPsfFtaUapExt != null)
							{
								foundPsfFtaUapFta = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(foundPsfFtaUapExt.Uap_FileTypeAssociationList, ent2.DotExt);
								foundPsfFtaUap3Fta = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(foundPsfFtaUapExt.Uap3_FileTypeAssociationList, ent2.DotExt);
							}
							if (foundUap3Ext != null)
							{
								foundPsfFtaUapFta = IPackage.IPackage.FindManifestUapFileTypeAssociationByFileType(foundUap3Ext.Uap_FileTypeAssociationList, ent2.DotExt);
								foundPsfFtaUap3Fta = IPackage.IPackage.FindManifestUap3FileTypeAssociationByFileType(foundUap3Ext.Uap3_FileTypeAssociationList, ent2.DotExt);
							}

							// Entries that are already in the manifest, not supportable, or not
							// thumbnail handlers fall through without any manifest change.
							if (!ent2.HasMatchingManifestEntry && ent2.IsPossibleToSupport && ent2.GetExtensionTypeString.Equals("Thumbnail Handler"))
							{
								// The existing uap association is preferred, then the uap3 one,
								// and only when neither exists is a new association built.
								if (foundPsfFtaUapFta != null)
								{
									if (foundPsfFtaUapFta.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
										NeedUap10 = true;
									ThumbnailHandler newclsidprop = new ThumbnailHandler(null);
									newclsidprop.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(ent2.Clsid);
									foundPsfFtaUapFta.Desktop2_ThumbnailHandler = newclsidprop;
									Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added Uap/Desktop2 Thumbnail Handler for " + ent2.DotExt + " with CLSID " + newclsidprop.Clsid);
									NeedDesktop2 = true;
									// The surrogate server goes on usethisapp, not foundApp; only
									// a non-empty returned message is added to the report.
									string comsur = CreateComSurrogateServer(usethisapp, ent2, null, "Thumbnail Provider", true);
									if (comsur != null && comsur.Length > 0)
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", comsur);
									// As with property handlers, a single handled entry marks the
									// whole issue fixed.
									boundItem.IssueFixed = true;
								}
								else if (foundPsfFtaUap3Fta != null)
								{
									// Any uap10 file types already on the association require the
									// uap10 namespace as well.
									if (foundPsfFtaUap3Fta.BaseUAP_FileAssociation.SupportedFileTypesList.Uap10_FileTypes.Count > 0)
										NeedUap10 = true;
									NeedDesktop2 = true;
									ThumbnailHandler newclsidprop = new ThumbnailHandler(null);
									newclsidprop.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(ent2.Clsid);
									foundPsfFtaUap3Fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler = newclsidprop;
									Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added Uap3/Desktop2 Thumbnail Handler for " + ent2.DotExt + " with CLSID " + newclsidprop.Clsid);
									string comsur = CreateComSurrogateServer(usethisapp, ent2, null, "Thumbnail Provider", true);
									if (comsur != null && comsur.Length > 0)
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", comsur);
									boundItem.IssueFixed = true;
								}
								else
								{
									//Need to add a Uap3/Desktop2 Thumbnail Handler - and the file type to the SupportedFileTypes

									//add a uap3 file-type-association app extension to this app
									NeedUap3 = true;
									// The new extension is created here but attached to usethisapp
									// only after its association has been filled in below.
									IPackage.Uap3.ApplicationExtension newUap3Ext = new IPackage.Uap3.ApplicationExtension(null);
									newUap3Ext.Category = "windows.fileTypeAssociation";
									Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added new uap3 application-level extension for filetypeassociation " + ent2.DotExt);

									foundPsfFtaUap3Fta = new IPackage.Uap3.FileTypeAssociation(null);
									// Every dot is stripped to form the association name, for
									// example ".abc" becomes "abc" and ".tar.gz" becomes "targz".
									foundPsfFtaUap3Fta.BaseUAP_FileAssociation.Name = ent2.DotExt.Replace(".", "");
									foundPsfFtaUap3Fta.BaseUAP_FileAssociation.SupportedFileTypesList = new SupportedFileTypes(null);
									FileType newft = new FileType(null);
									newft.FileTypeValue = ent2.DotExt;
									// The new association lists only the single extension from
									// this registry entry.
									foundPsfFtaUap3Fta.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes.Add(newft);
									NeedDesktop2 = true;

									ThumbnailHandler newclsidprop = new ThumbnailHandler(null);
									newclsidprop.Clsid = StaticClass.Guid_RemoveBracketsLowerCase(ent2.Clsid);
									foundPsfFtaUap3Fta.BaseUAP_FileAssociation.Desktop2_ThumbnailHandler = newclsidprop;
									Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", "Added Uap3/Desktop2 Thumbnail Handler for " + ent2.DotExt + " with CLSID " + newclsidprop.Clsid);

									// Only a uap3 association is created here; this is why
									// NeedUap3 is set in this branch alone.
									newUap3Ext.Uap3_FileTypeAssociationList.Add(foundPsfFtaUap3Fta);
									// The extension is added to the first resolved application,
									// which may differ from this entry's foundApp.
									usethisapp.Extensions.AddToExtensionList(newUap3Ext);

									string comsur = CreateComSurrogateServer(usethisapp, ent2, null, "Thumbnail Provider", true);
									if (comsur != null && comsur.Length > 0)
										Current_RepackageMsix.analysis.AnalysisReport_AddToFixDetail(repXml, "AppXManifest", comsur);
									// Marks the issue fixed after the new association, its handler
									// and its surrogate server have been added.
									boundItem.IssueFixed = true;
								}
							}
						}
					}
				}
			}
			// Runs on every path; the Desktop5 flag is never set in this method and stays null.
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop2(Current_RepackageMsix, NeedDesktop2, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop4(Current_RepackageMsix, NeedDesktop4, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Desktop5(Current_RepackageMsix, NeedDesktop5, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Com(Current_RepackageMsix, NeedCom, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap3(Current_RepackageMsix, NeedUap3, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			Current_RepackageMsix.appxmanifest.IManifestPackage.NameSpaceDefinitions.AddNamespaceIf_Uap10(Current_RepackageMsix, NeedUap10, MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
			// Returns the stored IssueFixed value, which is true if any single entry was handled,
			// now or on an earlier call.
			return boundItem.IssueFixed;
		}

		#endregion PsfFtaShellx
	}
}
