/*
 * Builds an AnalyzedIssue from one analyzer's findings, with one constructor per finding type,
 * picked by the compiler from the static type of the second argument. Each constructor sets
 * IssueType and places its input in the matching list or field. Some use the type argument as
 * given, while others assign a fixed IssueType and never read it. Several drop findings already
 * marked fixed, and a few use the type value to route findings into a fixable or unfixable list.
 * Inputs copied element by element go into the class's own lists, while inputs assigned directly
 * are shared with the caller.
 */
using RepackageMsix.IPackage.Desktop6;
using RepackageMsix.IPackage.Foundation;
using System.Collections.Generic;

namespace RepackageMsix.Analysis
{
    public partial class AnalyzedIssue
    {
        /// <summary>
        /// The type argument is not read, so IssueType is always the squirrel value. An empty list
        /// marks the issue unfixable with a reason text, and a null list throws on the Count check
        /// before anything is stored.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedSquirrel_Data> squirrel_Data_List)
        {
            IssueType = AnalyzedIssueType.IssueType_Squirrel;
            if (squirrel_Data_List.Count == 0)
            {
                IssueNotFixableAtCurrent = true;
                WhyIssueNotFixable = "They are too fast to catch.";
            }
            else
            {
                IssueNotFixableAtCurrent = false;
            }
            // Copies every entry and sets IssueFixed once any entry reports Fixed. For entries
            // whose Fixed values are false then true, IssueFixed ends true, and nothing here sets
            // it back to false.
            foreach (var e in squirrel_Data_List)
            {
                Analyzed_Squirrel_Data_IssueList.Add( e );
                if (e.Fixed)
                {
                    IssueFixed = true;
                }
            }
        }

        /// <summary>
        /// Entries are copied only when type is the missing-file value. With any other type,
        /// IssueType takes that value and the missing-file list gets nothing from AMFList.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedMissingFile> AMFList)
        {
            IssueType = type;
            if (type == AnalyzedIssueType.IssueType_MissingFile)
            {
                foreach (var e in AMFList)
                {
                    Analyzed_MissingFiles.Add(e);
                }
            }
        }

        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedShortcutNeedingStartupExtension item)
        {
            IssueType = type;
            Analyzed_ShortcutNeedingStartupExtension.Add(item);
        }


        /// <summary>
        /// IssueType is fixed to the registration-free COM value whatever type is passed.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedRegistrationFreeComs arfc)
        {
            IssueType = AnalyzedIssueType.IssueType_RegistrationFreeCom_NeedingManifestSupport;
            Analyzed_RegistrationFreeComs_IssueList.Add(arfc);
        }

        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedInternalAppInstaller aiai)
        {
            IssueNotFixableAtCurrent = false;
            IssueType = type;
            Analyzed_InternalAppInstaller_Issue = aiai;
        }

        /// <summary>
        /// IssueType is fixed to the service-argument value, type is not read, and the service is
        /// appended to the Desktop6 service list.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, Service d6serv)
        {
            IssueNotFixableAtCurrent = false;
            IssueType = AnalyzedIssueType.IssueType_HasServiceWithFilePathBasedArgument_NeedingAdjustment;
            this.Analyzed_d6Service.Add(d6serv);
        }

        /// <summary>
        /// Marks the issue unfixable but sets no WhyIssueNotFixable text here; the finding object
        /// is stored as passed.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedAppXMsixFilesInPackage aamfip)
        {
            IssueNotFixableAtCurrent = true;
            IssueType = type;
            AnalyzedAppXMsixFilesInPackageLists = aamfip;
        }

        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedElectron anElectron)
        {
            IssueNotFixableAtCurrent = false;
            IssueType = type;
            this.Analyzed_Electrons.Add( anElectron );
        }

        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedDesktop7Shortcut d7sc)
        {
            IssueType = type;
            Analyzed_Desktop7Shortcut_IssueList.Add( d7sc );
        }

        /// <summary>
        /// Keeps a reference to applist rather than a copy, so later changes the caller makes to
        /// that list show through this issue.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<Application> applist)
        {
            IssueType = type;
            AnalyzedMultipleStartMenuShortcutsNeedFolderOrganizationList = applist;
        }

        /// <summary>
        /// A null d7scList is accepted and leaves the duplicate-shortcut list untouched.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedDesktop7Shortcut> d7scList)
        {
            IssueType = type;
            if (d7scList != null)
            {
                foreach (var e in d7scList)
                {
                    Analyzed_DuplicateShortcut_IssueList.Add( e );
                }
            }
        }

        /// <summary>
        /// IssueType is fixed to the AppV empty folder value, and only folders with IsFixed false
        /// are kept; a list of three with one fixed yields two entries.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedAppVEmptyFolder> efList)
        {
            IssueType = AnalyzedIssueType.IssueType_MissingAppVEmptyFolders;
            foreach (var e in efList)
            {
                if (!e.IsFixed)
                {
                    AnalyzedAppVEmptyFolders_IssueList.Add(e);
                }
            }
        }

        /// <summary>
        /// Shares the caller's list object, as the ProgId, control panel applet and active code
        /// page constructors also do.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedComTypelib> tllist)
        {
            IssueType = type;
            AnalyzedTypeLibList = tllist;
        }

        /// <summary>
        /// An interface is kept only when it is both absent from the manifest and not yet fixed.
        /// One that is in the manifest or already fixed is dropped.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedComInterface> inputlist)
        {
            IssueType = type;
            foreach (AnalyzedComInterface aci in inputlist)
            {
                if ((aci.IsPresentInManifest == false)
                    &&
                    (aci.IsFixed == false)
                   )
                {
                        AnalyzedComInterfaceList.Add(aci);
                }
            }
        }

        /// <summary>
        /// Fixed CLSIDs are skipped. The rest go to the list chosen by type: three type values name
        /// fixable lists, and every other value sends them to the nonfixable list.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type,  List<AnalyzedClsid> inputlist)
        {
            IssueType = type;
            foreach( AnalyzedClsid e in inputlist)
            {
                if (e.IsFixed)
                    continue;
                if (type == AnalyzedIssueType.IssueType_ComClsidNeedingManifestRegistration)
                {
                    AnalyzedFixable_Com_Registrations_IssueList.Add(e);
                }
                else if (type == AnalyzedIssueType.IssueType_ComClsidTypeLibNeedingAntiDisregardation)
                {
                    AnalyzedFixable_Com_And_ProgId_AntiDisRegardation_IssueList.Add(e);
                }
                else if (type == AnalyzedIssueType.IssueType_ComClsidExeRegisteredViaInprocServer)
                {
                    AnalyzedFixable_Com_InProcServerWith_Exe_IssueList.Add(e);
                }
                else
                {
                    AnalyzedNonfixable_Com_Registrations_IssueList.Add(e);
                }
            }
        }


        /// <summary>
        /// Only the fixable ProgId type fills the fixable list, and any other type stores the same
        /// list object as the nonfixable list. Exactly one of the two fields is set.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedComProgId> inputlist)
        {
            IssueType = type;
            if( type == AnalyzedIssueType.IssueType_ComProgIdNeedingManifestRegistrationFixable)
            {
                this.AnalyzedFixable_Com_ProgIdRegistrations_IssueList = inputlist;
            }
            else
            {
                this.AnalyzedNonfixable_Com_ProgIdRegistrations_IssueList = inputlist;
            }
        }


        /// <summary>
        /// Same split as the ProgId constructor: the fixable applet type fills the fixable list,
        /// and every other type fills the unfixable one.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedControlPanelApplet> inputlist)
        {
            IssueType = type;
            if( type == AnalyzedIssueType.IssueType_ControlPanelApplet_NeedingManifestSupportFixable)
            {
                AnalyzedControlPanelApplet_IssueListFixable = inputlist;
            }
            else
            {
                AnalyzedControlPanelApplet_IssueListUnFixable = inputlist;
            }
        }
  
        /// <summary>
        /// IssueType is fixed to the package-definition value, and entries with IsFixed true are
        /// left out.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedPkgDef> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypePkgDef;
            foreach (var element in inputlist)
            {
                if (!element.IsFixed)
                {
                    AnalyzedPkgDefList.Add(element);
                }
            }
        }

        /// <summary>
        /// From here through the RunOnce constructor, type is not read. Each one sets its own fixed
        /// IssueType, and list inputs are copied whole with no fixed-state filter.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedVC_RuntimeFile> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypeVCRuntime;
            foreach (var element in inputlist)
            {
                AnalyzedVCRuntimeFileList.Add(element);
            }
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedAppVScript> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypeAppVScriptDetected;
            foreach (var element in inputlist)
            {
                this.AnalyzedAppVScriptList.Add(element);
            }
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedDotNetDependency> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueType_DotNetDepedenciesDetected;
            foreach (var element in inputlist)
            {
                AnalyzedDotNetDepedenciesDetectedList.Add(element);
            }
        }


        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedJavaVersion jver)
        {
            IssueType = AnalyzedIssueType.IssueType_HasJava;
            this.AnalyzedJavaVersion = jver;
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedVFSMapping> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueType_IncorrectVFSMappings;
            foreach (var element in inputlist)
            {
                AnalyzedVFSMappingsList.Add(element );
            }
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedUnsupportedExecutable> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypeUnsupportedExecutable;
            foreach (var element in inputlist)
            {
                AnalyzedUnsupportedExecutableList.Add(element);
            }
        }

        /// <summary>
        /// Run entries are marked fixable, while the RunOnce constructor below always marks its
        /// issue unfixable and gives a reason.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedRunRegistryEntry> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypeRunRegistryEntryNotFixed;
            IssueNotFixableAtCurrent = false;
            foreach (var element in inputlist)
            {
                AnalyzedRunRegistryEntryList.Add( element );
            }
        }

        public AnalyzedIssue(AnalyzedIssueType type, List<AnalyzedRunOnceRegistryEntry> inputlist)
        {
            IssueType = AnalyzedIssueType.IssueTypeRunOnceRegistryEntryNotSupportable;
            IssueNotFixableAtCurrent = true;
            WhyIssueNotFixable = "RunOnce must be performed during the capture operation.";
            foreach (var element in inputlist)
            {
                AnalyzedRunOnceRegistryEntryList.Add(element);
            }
        }

        /// <summary>
        /// Stores the candidate set object as passed; IssueNotFixableAtCurrent is not touched here.
        /// </summary>
        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedExeCandidatesForExecutionAlias candidates)
        {
            IssueType = type;
            this.AnalyzedExeCandidatesForExecutionAlias = candidates;
        }

        public AnalyzedIssue( AnalyzedIssueType type, List<AnalyzedActiveCodePage> analyzed_ActiveCodePage_IssueList)
        {
            IssueType = type;
            AnalyzedActiveCodePage_IssueList = analyzed_ActiveCodePage_IssueList;
        }

        public AnalyzedIssue(AnalyzedIssueType type, AnalyzedWriteVirtualization state)
        {
            IssueType = type;
            IssueNotFixableAtCurrent = false;
            AnalyzedWriteVirtualizationState = state;
        }

        /// <summary>
        /// MemberwiseClone copies fields only, so the clone shares every list and finding object
        /// with this issue. Adding to a list through either one changes both.
        /// </summary>
        public AnalyzedIssue DeepClone()
        {
            return (AnalyzedIssue)this.MemberwiseClone();
        }

        /// <summary>
        /// A string used to populate the "Ingredient Count" column.
        /// </summary>
        public string GetIngredientCount
        {
            // Reads IngredientList on each access, so a list of four entries gives "4".
            get
            {
                return IngredientList.Count.ToString();
            }
        }
    }
}
