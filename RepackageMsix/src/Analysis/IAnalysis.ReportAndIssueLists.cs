/*
 * Builds the XML analysis report and its issue lists, and turns shortcut files in the package into
 * Start menu and desktop items. The report's FixesApplied element is created once when analysis
 * starts; fix entries and a final-package summary are appended to that same document later. Each
 * change sets a dirty flag, and AnalysisReport_UpdateFile writes the document only while that flag
 * is set. Shortcut scanning reads the ingredient list, checks targets against the manifest and PSF
 * json, and adds items to the interface lists, skipping a .lnk whose target and arguments are
 * already listed. Clear resets this analysis state, and the ordered-insert helpers keep each issue
 * list sorted.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Interfaces;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap5;
using RepackageMsix.IPackage.Uap7;
using RepackageMsix.IPackage.Win32Dependencies;
using RepackageMsix.PeInfo;
using RepackageMsix.Statics;

namespace RepackageMsix.Analysis
{
public partial class IAnalysis
{
	#region OutputReports
	//**************************Analysis Report Document Methods Start Here****************
	// First created when the analyze method is run, for the input package
	// Already saved to an external file, so just add stuff here and then re-save when appropriate.
	private void Analyze_OutputReport_InputPackage_Initial(XmlDocument xdoc, XmlElement root)
	{
		// On success, OutputReport.El_Fixes is the anchor for every later fix entry and for the
		// final-package summary. Methods that add to the report check that it is non-null before
		// writing.
		try
		{
			OutputReport.El_Fixes = xdoc.CreateElement("FixesApplied");
			XmlComment El_FixesComment = xdoc.CreateComment("Information about the fixes applied by ZalsaTia. This contains an ordered list of changes requested of the Analysis, additional manual changes outside of the Analysis page may have also been made.");
			OutputReport.El_Fixes.AppendChild(El_FixesComment);
			root.AppendChild(OutputReport.El_Fixes);
		}
		catch (Exception ex)
		{
			// On failure a DocumentationError element carrying the exception message takes the
			// place of FixesApplied. El_Fixes may then stay null, and later additions to the
			// report are silently skipped.
			XmlElement errorElem = xdoc.CreateElement("DocumentationError");
			XmlAttribute errorMsgAttrb = xdoc.CreateAttribute("Message");
			errorMsgAttrb.Value = ex.Message;
			errorElem.Attributes.Append(errorMsgAttrb);
			root.AppendChild(errorElem);
		}
	}

	private void DocumentDependencies(XmlDocument xdoc, XmlElement elem)
	{
		// Without a dependencies section no Dependencies element is written at all. When the
		// section exists, the element is appended even if all four lists are empty.
		if (_Current_AppXManifest.IManifestPackage.man_Dependencies == null)
		{
			return;
		}

		XmlElement dependenciesElement = xdoc.CreateElement("Dependencies");

		//PackageDependency
		foreach (PackageDependency td in _Current_AppXManifest.IManifestPackage.man_Dependencies.PackageDependencyList)
		{
			XmlElement tdfElement = xdoc.CreateElement("Dependency");
			XmlAttribute nameAttrb = xdoc.CreateAttribute("Name");
			nameAttrb.Value = td.Name;
			tdfElement.Attributes.Append(nameAttrb);
			XmlAttribute publisherAttrb = xdoc.CreateAttribute("Publisher");
			publisherAttrb.Value = td.Publisher;
			tdfElement.Attributes.Append(publisherAttrb);
			XmlAttribute minVersionAttrb = xdoc.CreateAttribute("MinVersion");
			minVersionAttrb.Value = td.MinVersion;
			tdfElement.Attributes.Append(minVersionAttrb);
			XmlAttribute maxVTestedAttrb = xdoc.CreateAttribute("MaxMajorVersionTested");
			maxVTestedAttrb.Value = td.MaxMajorVersionTested;
			tdfElement.Attributes.Append(maxVTestedAttrb);

			// ProcessorArchitecture and Optional are written only when present, so a package
			// dependency can have four, five or six attributes.
			if (td.ProcessorArchitecture != null)
			{
				XmlAttribute archAttrb = xdoc.CreateAttribute("ProcessorArchitecture");
				archAttrb.Value = td.ProcessorArchitecture; // x64 or x86 or arm64 (static class value)
				tdfElement.Attributes.Append(archAttrb);
			}
			

			if (td.Optional != null)
			{
				XmlAttribute optionalAttrb = xdoc.CreateAttribute("Optional");
				optionalAttrb.Value = td.Optional.ToString();
				tdfElement.Attributes.Append(optionalAttrb);
			}

			dependenciesElement.AppendChild(tdfElement);
		}

		//Win32Dependencies - ExternalDependency
		foreach (ExternalDependency td in _Current_AppXManifest.IManifestPackage.man_Dependencies.Win32Dependencies_ExternalDependencyList)
		{
			XmlElement tdfElement = xdoc.CreateElement("Dependency");
			XmlAttribute nameAttrb = xdoc.CreateAttribute("Name");
			nameAttrb.Value = td.Name;
			tdfElement.Attributes.Append(nameAttrb);
			XmlAttribute publisherAttrb = xdoc.CreateAttribute("Publisher");
			publisherAttrb.Value = td.Publisher;
			tdfElement.Attributes.Append(publisherAttrb);
			XmlAttribute minVersionAttrb = xdoc.CreateAttribute("MinVersion");
			minVersionAttrb.Value = td.MinVersion;
			tdfElement.Attributes.Append(minVersionAttrb);
			// External dependencies always get an Optional attribute, unlike package dependencies,
			// where it is conditional.
			XmlAttribute optionalAttrb = xdoc.CreateAttribute("Optional");
			optionalAttrb.Value = td.Optional.ToString();
			tdfElement.Attributes.Append(optionalAttrb);

			dependenciesElement.AppendChild(tdfElement);
		}

		//Uap5 - DriverDependency
		foreach (DriverDependency td in _Current_AppXManifest.IManifestPackage.man_Dependencies.Uap5_DriverDependencyList)
		{
			// Driver dependencies and OS package dependencies carry only inner text, stored in a
			// single Value attribute. They use the same Dependency element name as the other
			// kinds.
			XmlElement driverElement = xdoc.CreateElement("Dependency");
			XmlAttribute NameAttrb = xdoc.CreateAttribute("Value");
			NameAttrb.Value = td.InnerTextValue;
			driverElement.Attributes.Append(NameAttrb);

			dependenciesElement.AppendChild(driverElement);
		}

		//Uap7 - OSPackageDependency
		foreach (OSPackageDependency td in _Current_AppXManifest.IManifestPackage.man_Dependencies.Uap7_OsPackageDependencyList)
		{
			XmlElement driverElement = xdoc.CreateElement("Dependency");
			XmlAttribute NameAttrb = xdoc.CreateAttribute("Value");
			NameAttrb.Value = td.InnerTextValue;
			driverElement.Attributes.Append(NameAttrb);

			dependenciesElement.AppendChild(driverElement);
		}

		elem.AppendChild(dependenciesElement);
	}

	public XmlElement AnalysisReport_AddToFixesApplied(string? title, string fixDetails)
	{
		// Returns null when the report is not ready or any step throws. Callers pass this element
		// to AnalysisReport_AddToFixDetail, which ignores a null element.
		XmlElement? elem = null;
		try
		{
			if ((OutputReport != null) && (OutputReport.InitialDocumentCreated) && (OutputReport.El_Fixes != null))
			{
				// New nodes are created from El_Fixes.OwnerDocument so that they belong to the
				// same document they are appended to.
				elem = OutputReport.El_Fixes!.OwnerDocument.CreateElement("FixApplied");
				XmlAttribute titleAttrb = OutputReport.El_Fixes!.OwnerDocument.CreateAttribute("Description");
				titleAttrb.Value = title;
				elem.Attributes.Append(titleAttrb);

				XmlElement? infoElem = OutputReport.El_Fixes!.OwnerDocument.CreateElement("Information");
				infoElem.InnerText = fixDetails;
				elem.AppendChild(infoElem);
				OutputReport.El_Fixes!.AppendChild(elem);
				// Marks the in-memory document as changed so that the next
				// AnalysisReport_UpdateFile writes it to disk.
				OutputReport.FileNeedsReSaving = true;
				
			}
		}
		catch
		{

		}
		return elem;
	}

	public void AnalysisReport_AddFinalUnfixables()
	{
		try
		{
			// All four conditions are needed: Xml_Document is used for some nodes,
			// El_Fixes.OwnerDocument for others, and ReportRootElement receives the summary.
			if ((OutputReport != null) && (OutputReport.InitialDocumentCreated) && (OutputReport.El_Fixes != null) && (OutputReport.ReportRootElement != null))
			{
				XmlElement? el = OutputReport.Xml_Document!.CreateElement("FinalPackage");
					XmlAttribute attrb = OutputReport.El_Fixes!.OwnerDocument.CreateAttribute("Description");
					// A list whose first entry is the no-issues placeholder counts as having no
					// unfixable issues, so the wording depends only on the first element.
					if((AnalyzedIssueUnfixedInfoList != null) && (AnalyzedIssueUnfixedInfoList.Count > 0) && (AnalyzedIssueUnfixedInfoList[0].IssueType != AnalyzedIssueType.IssueType_PlaceholderForNoIssues))
					{
						attrb.Value = "The saved package had unfixable remaining issues that could not be resolved, listed here";
					}
					else
					{
						attrb.Value = "The saved package had no remaining unfixable issues that could not be resolved.";
					}
				el.Attributes.Append(attrb);

				XmlComment? attrbc = OutputReport.Xml_Document!.CreateComment("Information about the final package when saved by ZalsaTia.");
				el.AppendChild(attrbc);

				// Add package statistics
				XmlElement? pkgStat = OutputReport.El_Fixes!.OwnerDocument.CreateElement("PackageStatistics");
					XmlAttribute fAttrb = OutputReport.El_Fixes!.OwnerDocument.CreateAttribute("NumberOfFiles");
					fAttrb.Value = _Ingredients.IngredientList.Count.ToString();
					pkgStat.Attributes.Append(fAttrb);
					XmlAttribute rAttrb = OutputReport.El_Fixes!.OwnerDocument.CreateAttribute("NumberOfRegKeysAndValues");
					if (_VRegistry != null)
					{
						// Total of merge keys, override keys, deletion keys, values and deleted
						// values. For example 10 + 2 + 1 + 40 + 3 gives "53". Without a virtual
						// registry the attribute holds a text message instead of a number.
						rAttrb.Value = ((_VRegistry.GetCountOfMergeKeys + _VRegistry._Count_OfOverrideKeys + _VRegistry._Count_OfDeletionKeys + _VRegistry._Count_OfValues + _VRegistry._Count_OfDeletionValues)).ToString();
					}
					else
					{
						rAttrb.Value = "No Virtual Registry present.";
					}
					pkgStat.Attributes.Append(rAttrb);
					XmlAttribute pAttrb = OutputReport.El_Fixes!.OwnerDocument.CreateAttribute("HasPsf");
					// Either a loaded PSF json or a detected config.json counts as having a PSF.
					if ((_Current_PsfJson is not null) || (_ConfigJson != null))
					{
						pAttrb.Value = "true";
					}
					else
					{
						pAttrb.Value = "false";
					}
					pkgStat.Attributes.Append(pAttrb);
				el.AppendChild(pkgStat);

				// Add Dependencies
				DocumentDependencies(OutputReport.El_Fixes!.OwnerDocument, el);

				// Add remaining unfixables
					if (AnalyzedIssueUnfixedInfoList != null)
					{
						// Items are skipped only when the list holds exactly one entry and that
						// entry is the placeholder. A placeholder found in a longer list would
						// still be checked by the IssueFixed filter below.
						if ((AnalyzedIssueUnfixedInfoList.Count > 0) && ((AnalyzedIssueUnfixedInfoList.Count != 1) || (AnalyzedIssueUnfixedInfoList[0].IssueType != AnalyzedIssueType.IssueType_PlaceholderForNoIssues)))
						{
							foreach (AnalyzedIssue d in AnalyzedIssueUnfixedInfoList)
							{
								// Issues already marked fixed are left out, so the summary lists
								// only what stays unresolved in the saved package.
								if (!d.IssueFixed)
								{
									XmlElement? u = OutputReport.Xml_Document!.CreateElement("Item");
									XmlAttribute a = OutputReport.Xml_Document!.CreateAttribute("Type");
									a.Value = d.IssueTypeAsString;
									u.Attributes.Append(a);

									XmlElement? infoElem = GenIssueDetail(OutputReport.Xml_Document!, d, true);
									u.AppendChild(infoElem);

									el.AppendChild(u);
								}
							}
						}
					}
				OutputReport.FileNeedsReSaving = true;
				// The summary is appended to the report root, not under FixesApplied. Each call
				// adds another FinalPackage element.
				OutputReport.ReportRootElement.AppendChild(el);
			}
		}
		catch
		{
		}
	}


	public void AnalysisReport_AddToFixDetail(XmlElement el_Fix, string? detailElementName, string? fixDetail)
	{
		try
		{
			if ((el_Fix != null) && (detailElementName != null) && (fixDetail != null))
			{
				// Spaces become underscores because XML element names cannot contain spaces. For
				// example "Files Moved" becomes "Files_Moved". Other characters that are not
				// allowed in names make CreateElement throw, and the catch drops the detail
				// silently.
				XmlElement? elem = (XmlElement?)el_Fix.OwnerDocument.CreateElement(detailElementName.Replace(' ', '_'));
				elem!.InnerText = fixDetail;
				el_Fix.AppendChild(elem);
				OutputReport.FileNeedsReSaving = true;
			}
		}
		catch
		{

		}
	}

	public void AnalysisReport_UpdateFile()
	{
		if ((OutputReport != null) && (OutputReport.FileNeedsReSaving))
		{
			try
			{
				// The report file is written as BaseTempPath, a backslash, then
				// AnalysisReportFileName.
				OutputReport.Xml_Document!.Save(OutputReport.BaseTempPath + '\\' + OutputReport.AnalysisReportFileName);
				// The flag is cleared only after a successful save. If the save throws, the flag
				// stays set and the next call tries again.
				OutputReport.FileNeedsReSaving = false;
			}
			catch
			{

			}
		}
	}

	public Boolean SaveReportToExternalFile(String path)
	{
		try
		{
			// Returns false both when no report exists and when the save throws. Saving to an
			// external path does not clear FileNeedsReSaving.
			if (OutputReport != null)
			{
				OutputReport.Xml_Document.Save(path);
				return true;
			}
			else
			{
				return false;
			}
		}
		catch
		{
			return false;
		}
	}
	#endregion

	/// <summary>
	/// The result starts as true and no step changes it.
	/// </summary>
	private Boolean FindAllShortcuts()
	{
		Boolean worked = true;

		//Trying other candidate locations for shortcut files
		FindAllShortcutsHere("VFS\\AppData\\Microsoft\\Windows\\StartMenu");
		FindAllShortcutsHere("VFS\\Common Start Menu");
		FindAllShortcutsHere("VFS\\Common Startup");
		FindAllShortcutsHere("VFS\\Programs");
		FindAllShortcutsHere("VFS\\Common Programs");

		FindAllDesktopShortcutsHere("VFS\\ThisPCDesktopFolder");
		FindAllDesktopShortcutsHere("VFS\\Desktop");

		FindAllDesktopShortcutsHere("VFS\\Common Desktop");

		return worked;
	}

	private void FindAllShortcutsHere(string ProcessStartMenuFolder)
	{
		// Matches ingredients by package folder name and skips the packaging tool's marker text
		// file and desktop.ini, compared without case.
		List<Ingredient> possibleShortcuts = _Ingredients.FindIngredientsWithPackageFolderName(ProcessStartMenuFolder);
		foreach (Ingredient iLnk in possibleShortcuts)
		{
			if (!iLnk.PackageName.EndsWith("MSIXPackagingToolGeneratedFile.txt") && !iLnk.PackageName.ToLower().EndsWith("desktop.ini"))
			{
				// Make a menu item on the interface
				StartMenuItem menuItemLnk = new StartMenuItem(iLnk, _Ingredients);
				// Need check the menu item to see if the shortcutfolder is in a subfolder of its expected parent
				//	Expected parent will always be single step (Start, "Common Start" or ShellFolder value from registry).
				//	Microsoft created items ot show up in a second level - e.g. StartMenu\Programs\Accessories
				//	Not placing task in Start Menu (Task Bar Pin) is not supported by shortcutfolder analysis at this time.

				if (!iLnk.PackageName.Contains("Startup") && (iLnk.PackageName.Substring(ProcessStartMenuFolder.Length + 1).Contains("\\")))
				{
					menuItemLnk.OriginalInOtherSubfolders = true;
					string Rest = iLnk.PackageName.Substring(ProcessStartMenuFolder.Length + 1);
					String Name = Rest.Substring(Rest.LastIndexOf('\\') + 1);
					String Path = Rest.Substring(0, (Rest.Length - Name.Length) - 1);
					menuItemLnk.OriginalStartMenuOtherFolder = new AnalyzedStartMenuFolder(Path, Name, true);
				}

				// Try to see if there is already a manifest application that matches this menu item. 
				if (menuItemLnk.IsLnkTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Lnkfile!.TargetPath, menuItemLnk.Lnkfile!.TargetArguments, menuItemLnk.LnkFileTargetIsFolder))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}
				else if (menuItemLnk.IsUrlTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Urlfile!.TargetPath, menuItemLnk.Urlfile!.TargetArguments, false))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}
				else if (menuItemLnk.IsWebsiteTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Websitefile!.TargetPath, null, false))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}

				// See if the link is an icon advertisment... LinkTargetIDList is an .ico file, package the target file.

				if (menuItemLnk.IsLnkTypeItem)
				{
					// The advertised check runs only when the shell link has a non-empty target ID
					// list path. An item already flagged as advertised stays flagged, and an .ico
					// path also sets the flag.
					if ((menuItemLnk.Lnkfile!.ShellLink != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList.Path != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList.Path!.Length > 0))
					{
						if ((menuItemLnk.Lnkfile.IsAdvertized) || (menuItemLnk.Lnkfile.ShellLink.LinkTargetIDList.Path.ToLower().EndsWith(".ico")))
						{
							menuItemLnk.Lnkfile.IsAdvertized = true;
						}
						else
						{
							// Try to see if the target is inf the package, and if so, see if it is numerous types of program where direct launch would fail
							string path = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(menuItemLnk.Lnkfile.ShellLink.LinkTargetIDList.Path)!;
							// The lookup uses only the file name after the last backslash. For
							// example a target "...\\App\\app.exe" is looked up as "app.exe",
							// which matches a package file of that name in any folder.
							Ingredient? if2 = _Ingredients.FindIngredientByPackageNameNoFolder(path.Substring(path.LastIndexOf('\\') + 1));

							if ((if2 != null) && (if2.SourceName.ToLower().EndsWith(".exe")))
							{
								AnalyzedPeInfo apeinf = new AnalyzedPeInfo(if2.SourceName);
								// An .exe that AnalyzedPeInfo does not read as a PE image is
								// treated as advertised, like an .ico target.
								if ((apeinf != null) && (apeinf.bitwin.exewintype == ExeWinType.NOTPEFORMAT))
								{
									menuItemLnk.Lnkfile.IsAdvertized = true;
								}
							}
						}
					}

					// Only .lnk items go through the duplicate check; .url and website items are
					// always added.
					if (IsShortcutTargetArgsAlreadyPresent(menuItemLnk.Lnkfile.TargetPath, menuItemLnk.Lnkfile.TargetArguments, _Interface.StartMenuItemList) == false)
					{
						_Interface.StartMenuItemList.Add(menuItemLnk);
					}
				}
				else
				{
					_Interface.StartMenuItemList.Add(menuItemLnk);
				}
			}
		}
	}

	private void FindAllDesktopShortcutsHere(string ProcessStartMenuFolder)
	{
		// Same flow as FindAllShortcutsHere, without the subfolder check, and it fills
		// DesktopMenuItemList instead of the Start menu list.
		List<Ingredient> possibleDesktop = _Ingredients.FindIngredientsWithPackageFolderName(ProcessStartMenuFolder);
		foreach (Ingredient iLnk in possibleDesktop)
		{
			if (!iLnk.PackageName.EndsWith("MSIXPackagingToolGeneratedFile.txt") && !iLnk.PackageName.ToLower().EndsWith("desktop.ini"))
			{
				// Make a menu item on the interface
				DesktopMenuItem menuItemLnk = new DesktopMenuItem(iLnk, _Ingredients);

				// Try to fix this up as a manifest application with certain criteria. See if there is already a manifest application that matches this menu item. 
				if (menuItemLnk.IsLnkTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Lnkfile!.TargetPath, menuItemLnk.Lnkfile!.TargetArguments, menuItemLnk.LnkFileTargetIsFolder))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}
				else if (menuItemLnk.IsUrlTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Urlfile!.TargetPath, menuItemLnk.Urlfile!.TargetArguments, false))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}
				else if (menuItemLnk.IsWebsiteTypeItem)
				{
					if (IsTargetInManifestOrJson(menuItemLnk.Websitefile!.TargetPath, null, false))
					{
						menuItemLnk.ManifestHasMatchingApplication = true;
					}
				}

				// See if the link is an icon advertisment... LinkTargetIDList is an .ico file, package the target file.

				if (menuItemLnk.IsLnkTypeItem)
				{
					if ((menuItemLnk.Lnkfile!.ShellLink != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList.Path != null) && (menuItemLnk.Lnkfile!.ShellLink.LinkTargetIDList.Path!.Length > 0))
					{
						if ((menuItemLnk.Lnkfile.IsAdvertized) || (menuItemLnk.Lnkfile.ShellLink.LinkTargetIDList.Path.ToLower().EndsWith(".ico")))
						{
							menuItemLnk.Lnkfile.IsAdvertized = true;
						}
						else
						{
							// Try to see if the target is in the package, and if so, see if it is numerous types of program where direct launch would fail
							string path = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(menuItemLnk.Lnkfile.ShellLink.LinkTargetIDList.Path)!;
							// The lookup uses only the file name after the last backslash, so a
							// file of that name in any package folder matches.
							Ingredient? if2 = _Ingredients.FindIngredientByPackageNameNoFolder(path.Substring(path.LastIndexOf('\\') + 1));

							if ((if2 != null) && (if2.SourceName.ToLower().EndsWith(".exe")))
							{
								AnalyzedPeInfo apeinf = new AnalyzedPeInfo(if2.SourceName);
								if ((apeinf != null) && (apeinf.bitwin.exewintype == ExeWinType.NOTPEFORMAT))
								{
									menuItemLnk.Lnkfile.IsAdvertized = true;
								}
							}
						}
					}

					if (IsDesktopShortcutTargetArgsAlreadyPresent(menuItemLnk.Lnkfile.TargetPath, menuItemLnk.Lnkfile.TargetArguments, _Interface.DesktopMenuItemList) == false)
					{
						_Interface.DesktopMenuItemList.Add(menuItemLnk);
					}
				}
				else
				{
					_Interface.DesktopMenuItemList.Add(menuItemLnk);
				}
			}
		}
	}

	/// <summary>
	/// Paths are compared ignoring case, while arguments use an exact, case-sensitive comparison. A
	/// listed item with null arguments matches only when the new arguments are also null, and one
	/// with non-null arguments never matches null. Items that are not .lnk are never matched.
	/// </summary>
	private Boolean IsShortcutTargetArgsAlreadyPresent(string target, string arguments, List<StartMenuItem> CurrList)
	{
		foreach (StartMenuItem mi in CurrList)
		{
			if (mi.IsLnkTypeItem)
			{
				if (mi.Lnkfile!.TargetPath.Equals(target, StringComparison.InvariantCultureIgnoreCase))
				{
					if (mi.Lnkfile.TargetArguments is not null)
					{
						if(mi.Lnkfile.TargetArguments.Equals(arguments))
						{
							return true;
						}
					}
					else if (arguments == null)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Same matching rules as IsShortcutTargetArgsAlreadyPresent, applied to the desktop item list.
	/// </summary>
	private Boolean IsDesktopShortcutTargetArgsAlreadyPresent(string target, string arguments, List<DesktopMenuItem> CurrList)
	{
		foreach (DesktopMenuItem mi in CurrList)
		{
			if (mi.IsLnkTypeItem)
			{
				if (mi.Lnkfile!.TargetPath.Equals(target, StringComparison.InvariantCultureIgnoreCase))
				{
					if (mi.Lnkfile.TargetArguments is not null)
					{
						if(mi.Lnkfile.TargetArguments.Equals(arguments))
						{
							return true;
						}
					}
					else if (arguments == null)
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	private bool IsTargetInManifestOrJson(string targetPath, string? targetArguments, bool LnkFileTargetIsFolder)
	{
		// It either needs to be a PSF start, or a Manifest/PSF Entry Point with a matching Application

		string path = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(targetPath);

		// Look at the Manifest First
		if (_Current_AppXManifest.IManifestPackage.man_Applications != null)
		{           
			// Both the manifest lookup and the PSF lookup use the package-relative VFS form of the
			// target, not the native path.
			if (_Current_AppXManifest.IManifestPackage.man_Applications.FindApplicationByPath(path) != null)
			{
				return true; // There was a match on the path in the manifest.
			}
		}
		
		// Look at the PSF Start
		if(_Current_PsfJson != null)
		{
			// When the shortcut points to a folder, its arguments are converted and matched
			// against the PSF start arguments. Otherwise the target path is matched against the
			// PSF start targets.
			if (LnkFileTargetIsFolder)
			{
				// Look for explorer in the main configuration / for explorer and check if the arguments match a PSF start path
				string psfArgs = StaticClass.ReplaceNativePathWithPackageRelativeVFSPath(targetArguments);

				if (StaticClass.GetJsonAppUltimateArgument(_Current_PsfJson, psfArgs) != null)
				{
					return true; // There was a match on a PSF start path
				}
			}
			else
			{
				if (StaticClass.GetJsonAppUltimateTarget(_Current_PsfJson, path) != null)
				{
					return true; // There was a match on a PSF start path
				}
			}
		}

		return false;
	}

	public void Clear(bool NoFilesHaveChanged = false)
	{
		// References are dropped, not cleared, so analysis methods that use them cannot run again
		// until new state is assigned.
		_Ingredients = null!; // in theory this means the state of this analysis was valid until virt folder changed.
		_VRegistry = null!;
		_Current_AppXManifest = null!;
		_Current_PsfJson = null!;
		_Interface = null!;
		_ConfigJson = null!;
		_Assets = null!;

		AppVPackageSourceDetected = false;
		AnalyzedPrePsfList.Clear();
		AnalyzedIssueRecommendedList.Clear();
		AnalyzedIssueOptionalList.Clear();
		AnalyzedIssueUnfixedInfoList.Clear();
		AnalyzedFTA_Type_NotSupportedList.Clear();
		AnalyzedPotentialEntryPointsList.Clear();
		AnalyzedPotentialShellExtensionsList.Clear();
		Analyzed_PropertyMetadataHandlerList.Clear();
		Analyzed_DropHandlerList.Clear();
		Analyzed_InfoHandlerList.Clear();
		Analyzed_DataHandlerList.Clear();
		Analyzed_DragAndDropHandlerList.Clear();
		Analyzed_IconHandlerList.Clear();
		Analyzed_CopyhookHandlerList.Clear();
		Analyzed_ColumnHandlerList.Clear();
		Analyzed_PropertySheetHandlerList.Clear();
		AnalyzedPotentialProtocolsList.Clear();
		AnalyzedEnvironmentVariableList.Clear();
		AnalyzedPathToLoaderSearchOrderListFixable.Clear();
		AnalyzedPathToLoaderSearchOrderListUnFixable.Clear();
		AnalyzedReasonsYouNeedThePsf.Clear();
		AnalyzedFilesForRemoval.Clear();
		AnalyzedRegistryForRemoval.Clear();
		AnalyzedServiceList.Clear();
		AnalyzedEventHandlerManFileList.Clear();
		AnalyzedFirewallRegistryRuleList.Clear();
		AnalyzedFirewallManifestRulesList.Clear();
		AnalyzedFtaShellInCorrectlySetDefaultList.Clear();

		// When NoFilesHaveChanged is true, the exe, dll, registration-free COM, VC runtime and
		// active code page results are kept. All other lists are cleared either way.
		if (NoFilesHaveChanged == false)
		{
			AnalyzedExeList.Clear();
			AnalyzedDllList.Clear();
			AnalyzedRegistrationFreeComs = new AnalyzedRegistrationFreeComs();
			AnalyzedVC_RuntimeFileList.Clear();
			Analyzed_ActiveCodePage_IssueList.Clear();
		}
		AnalyzedAppVEmptyFolderList.Clear();
		AnalyzedCOMShortNameList.Clear();
		AnalyzedAll_ComClsid_RegistrationsList.Clear();
		AnalyzedTypelibList.Clear();
		AnalyzedComInterfaceList.Clear();
		AnalyzedComProgIdListInManifest.Clear();
		AnalyzedComProgIdListFixable.Clear();
		AnalyzedComProgIdListUnFixable.Clear();
		Analyzed_AllControlPanelApplets.Clear();
		Analyzed_PkgDefList.Clear();
		Analyzed_AppVScriptList.Clear();
		Analyzed_DotNetDependenciesList.Clear();
		AnalyzedShortcutsMissingButFixableViaPsfList.Clear();
		AnalyzedStartMenuFolderList.Clear();
		AnalyzedShortcutsToMissingTargetList.Clear();
		AnalyzedIncorrectVFSMappingsList.Clear();
		AnalyzedBadOppsInPackageList.Clear();
		AnalyzedUninstallerList.Clear();
		AnalyzedLoaderSearchOrderCandidateList.Clear();
		AnalyzedUnsupportedExecutableList.Clear();
		AnalyzedRunRegistryEntryList.Clear();
		AnalyzedRunOnceRegistryEntryList.Clear();
		AnalyzedExeCandidatesForExecutionAlias.Clear();

		// Suggestion and detection flags return to false so that a new analysis starts from a
		// neutral state.
		Suggest_PlacePsfOnHold = false;
		Suggest_Launcher = false;
		Suggest_FileRedirectionFixup = false;
		Suggest_DynamicLibraryFixup = false;
		Suggest_EnvVarFixup = false;
		MixedBitnessDetected = false;
		LikelyConvertedPortableAppDetection = false;
		LikelyConvertedFromAppV = false;
	}

	private void OrderedAddToPrePsfList(AnalyzedIssue newIssue)
	{
		OrderedAddToThisList(AnalyzedPrePsfList, newIssue);
	}

	private void OrderedAddToRecommendedList(AnalyzedIssue newIssue)
	{
		OrderedAddToThisList(AnalyzedIssueRecommendedList, newIssue);
	}

	private void OrderedAddToOptionalList(AnalyzedIssue newIssue)
	{
		OrderedAddToThisList(AnalyzedIssueOptionalList, newIssue);
	}

	private void OrderedAddToUnfixableList(AnalyzedIssue newIssue)
	{
		OrderedAddToThisList(AnalyzedIssueUnfixedInfoList, newIssue);
	}

	/// <summary>
	/// Resulting order: fixable issues sorted by IssueType, then unfixable issues sorted by
	/// IssueType. Equal types go after the existing ones. Example with [A type 3, B type 7, C type
	/// 5 unfixable]: a fixable type 5 goes before B, at index 1. An unfixable type 2 goes before C,
	/// at index 2.
	/// </summary>
	private void OrderedAddToThisList(List<AnalyzedIssue> issueList, AnalyzedIssue newIssue)
	{
		// Where there are reasons to need a psf, the reason gets inserted after the last reason with a lower order, but above any other type.
		// Where there are other issues, they get inserted after the last issue with a lower order, but above the issues that cannot be fixed.
		int position = issueList.Count;
		if (newIssue.IssueNotFixableAtCurrent == false)
		{
			for (int i = 0; i < issueList.Count; i++)
			{
				// A fixable issue stops at the first entry with a higher type or at the first
				// unfixable entry, whichever comes first. With no such entry it is appended at the
				// end.
				if(((int)issueList[i].IssueType > (int)newIssue.IssueType) || (issueList[i].IssueNotFixableAtCurrent == true))
				{
					position = i;
					break;
				}
			}
		}
		else
		{
			for (int i = 0; i < issueList.Count; i++)
			{
				// An unfixable issue passes over all fixable entries and stops only at an
				// unfixable entry with a higher type. Otherwise it is appended.
				if (issueList[i].IssueNotFixableAtCurrent && ((int)issueList[i].IssueType > (int)newIssue.IssueType))
				{
					position = i;
					break;
				}
			}
		}
		issueList.Insert(position, newIssue);
	}

	/// <summary>
	/// Removes only the first entry of the given type; any later duplicates remain.
	/// </summary>
	private void RemoveFromThisList(List<AnalyzedIssue> issueList, AnalyzedIssueType issueType)
	{
		for (int i = 0; i < issueList.Count; i++)
		{           
			if (issueList[i].IssueType == issueType)
			{
				issueList.RemoveAt(i);
				return;
			}
		}
	}

	/// <summary>
	/// Lists are searched in this order: pre-PSF, recommended, optional, unfixable. The first match
	/// wins, and null is returned when nothing matches.
	/// </summary>
	private AnalyzedIssue FindExistingIssue(AnalyzedIssueType issueType)
	{
		foreach (AnalyzedIssue issue in AnalyzedPrePsfList)
		{
			if (issue.IssueType == issueType)
			{
				return issue;
			}
		}

		foreach (AnalyzedIssue issue in AnalyzedIssueRecommendedList)
		{
			if (issue.IssueType == issueType)
			{
				return issue;
			}
		}

		foreach (AnalyzedIssue issue in AnalyzedIssueOptionalList)
		{
			if (issue.IssueType == issueType)
			{
				return issue;
			}
		}

		foreach (AnalyzedIssue issue in AnalyzedIssueUnfixedInfoList)
		{
			if (issue.IssueType == issueType)
			{
				return issue;
			}
		}

		return null!; 
	}

	private void Analyze_FindJsonFile(Ingredients ingredients)
	{
		try
		{
			// FindJsonConfig returns null when no usable config.json exists, so _ConfigJson is
			// left unchanged in that case.
			String jsonPath = FindJsonConfig(ingredients);
			// If a Config.json file is present in the package it will be processed.
			if (jsonPath != null)
			{
				_ConfigJson = new IConfigJson(jsonPath);
			}
		}
		catch (Exception ex)
		{
			// Load failures are logged against the manifest identity name and do not stop the
			// analysis.
			ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity!.Name, "Analyzing Json File", ex.Message);
		}
	}
	private String FindJsonConfig(Ingredients ingredients)
	{
		// Check if the package has a psfConfig.json file and load it if it does,
		Ingredient? i = ingredients.FindIngredientByPackageNameNoFolder("config.json");
		if (i != null)
		{
			PsfJson.PsfJson fjson = new PsfJson.PsfJson();
			// The file counts only if it parses and declares at least one app. An empty or
			// unreadable config.json is treated as absent.
			if (fjson.ReadFile(i.SourceName) && (fjson.GetAppCount != 0))
			{
				return i.SourceName;
			}
		}

		// if control gets here, there was no psf configuration json file in the input
		return null!;
	}

	private void Analyze_FindPackageSource(Ingredients ingredients)
	{
		if (ingredients != null)
		{
			try
			{
				foreach (Ingredient i in ingredients.IngredientList)
				{
					// A filesystemmetadata.xml file anywhere in the package, in any letter case,
					// sets AppVPackageSourceDetected. The search stops at the first match.
					if (i.PackageName.Equals("filesystemmetadata.xml", StringComparison.OrdinalIgnoreCase))
					{
						AppVPackageSourceDetected = true;
						break;
					}
				}
			}
			catch (Exception ex)
			{
				ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity!.Name, "Analyzing Package Source", ex.Message);
			}
		}
	}

	private void Analyze_ManifestApplications(AppXManifest currentAppXManifest)
	{
		try
		{
			// This will add any manifest entry points to the analyzed potential entry points list so that they aren't later duplicated as
			// potential entry points from the directory search for artifacts remaining in the virtual file and registry systems
			if (currentAppXManifest.IManifestPackage.man_Applications != null)
			{
				foreach (Application app in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
				{
					if (app.Executable != null)
					{
						// An executable already in the list is left as is, and the application is
						// recorded only on a newly created entry. Applications without an
						// Executable are skipped.
						AnalyzedPotentialEntryPoints existingApep = StaticClass.FindExistingAPEP(AnalyzedPotentialEntryPointsList, app.Executable);
						if (existingApep == null)
						{
							existingApep = new AnalyzedPotentialEntryPoints(app.Executable);
							AnalyzedPotentialEntryPointsList.Add(existingApep);
							existingApep.RelevantManifestApplicationList.Add(app);
						}
					}
				}
			}
		}
		catch (Exception ex)
		{
			// Exceptions are logged with the package identity name and leave any entries already
			// added in place.
			ZalsaTia.ZalsaTia_PROVIDER.EventWriteAnalysisGeneralException(_Current_AppXManifest.IManifestPackage.man_Identity.Name, "Analyzing Manifest Applications", ex.Message);
		}
	}

}
}
