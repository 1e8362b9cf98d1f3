/*
 * Builds a list of display entry points from the applications declared in an AppX manifest,
 * reporting progress to an optional BackgroundWorker. IDisplay's constructor walks the manifest
 * applications and asks DisplayEntryPointList whether an entry already targets the same
 * executable. For each new application that has visual elements, it creates a DisplayEntryPoint
 * holding a DisplayShortcut filled from those elements. DisplayEntryPointList is the shared
 * collection: it is searched by target path and appended to in manifest order.
 */
using System;
using System.Collections.Generic;

namespace RepackageMsix.IDisplay
{
    public class DisplayEntryPointList
    {
        public List<DisplayEntryPoint> DisplayEntryPoints { get; set; } = new List<DisplayEntryPoint>();

        public DisplayEntryPointList()
        {
            Clear();
        }
        public void Clear()
        {
            DisplayEntryPoints.Clear();
        }

        public void AddToList(DisplayEntryPoint dep )
        {
            this.DisplayEntryPoints.Add(dep);
        }

        /// <summary>
        /// Scans in insertion order and returns the first entry whose shortcut target equals
        /// target, ignoring case under the invariant culture. Entries without a shortcut are
        /// skipped, and null comes back when nothing matches.
        /// </summary>
        public DisplayEntryPoint FindDisplayEntryPoint_ByTarget( string target)
        {
            foreach(DisplayEntryPoint dep in DisplayEntryPoints)
            {
                if( dep.DisplayShortcut != null)
                {
                    if( dep.DisplayShortcut.TargetPath.Equals(target,StringComparison.InvariantCultureIgnoreCase))
                    {
                        return dep;
                    }
                }
            }
            return null;
        }
    }
    /// <summary>
    /// Wraps one shortcut; after Clear drops it, FindDisplayEntryPoint_ByTarget skips this entry.
    /// </summary>
    public class DisplayEntryPoint
    {
        public DisplayShortcut DisplayShortcut { get; set; }

        public DisplayEntryPoint()
        {
        }
        public void Clear()
        {
            this.DisplayShortcut = null;
        }

    }
    public class DisplayShortcut
    {
        public string DisplayName { get; set; }
        public bool IsInManifest { get; set; }
        public bool IsShortcutInIngredients { get; set; }
        public bool IsTargetInIngredients { get; set; }
        public bool IsTargetOnLocalSystem { get; set; }
        public string TargetPath { get; set; }
        public string Arguments { get; set; }
        public bool IsTargetPsfLauncher { get; set; }
        public PeInfo.AnalyzedPeInfo AnalyzedTargetPe { get; set; }

        public string Description { get; set; }
        public string IconFile { get; set; } // icon id's or not is not important

        public string VisualBackground { get; set; }

        public string VisualSquare44x44 { get; set; }

        public string VisualSquare150x150 { get; set; }

        public string VisualSquare71x71 {  get; set; }
        public string VisualSquare310x310 { get; set; }

        public string VisualWide310x150 { get; set; }

        public DisplayShortcut()
        {
            this.AnalyzedTargetPe = null;
        }
    }
    public class IDisplay
    {
        public DisplayEntryPointList DisplayEntryPoint_List { get; set; } = new DisplayEntryPointList();
        private Ingredients _Ingredients { get; set; }
        private VRegClass _VRegistry { get; set; }
        private AppXManifest _Current_AppXManifest { get; set; }

        /// <summary>
        /// start and end are multiplied by 100 to give progress percentages, so with start 0 and
        /// end 1 the worker receives 0, then 100 after the manifest pass, then 100 again at the
        /// end.
        /// </summary>
        public IDisplay(Ingredients ingredients, VRegClass reg, AppXManifest currentAppXManifest, System.ComponentModel.BackgroundWorker bgw, int start, int end)
        {
            Clear();
            double startP = start * 100;
            double endP = end * 100;
            double diff = endP - startP;
            double divpercentages = diff / 1;

            // Progress is reported only when a worker is passed; with a null bgw the same work
            // runs without reports.
            if (bgw != null)
            {
                bgw.ReportProgress((int)startP);
            }

            // When the manifest has no Applications element the list stays empty, but the progress
            // reports below still run.
            if (currentAppXManifest.IManifestPackage.man_Applications != null)
            {
                // Let us get entry points from Manifest
                foreach (var manapp in currentAppXManifest.IManifestPackage.man_Applications.ApplicationsList)
                {
                    // if not already treated
                    DisplayEntryPoint dep = DisplayEntryPoint_List.FindDisplayEntryPoint_ByTarget(manapp.Executable);
                    // An executable already claimed by an earlier application is not added again,
                    // so for each target the first application with visual elements wins.
                    if (dep == null)
                    {
                        dep = new DisplayEntryPoint();
                        // okay add it
                        if (manapp.Uap_VisualElementsChoice != null)
                        {
                            // Applications without visual elements get no entry and the new
                            // DisplayEntryPoint is discarded, which leaves that executable free
                            // for a later application.
                            DisplayShortcut dn = new DisplayShortcut()
                            {
                                DisplayName = manapp.Uap_VisualElementsChoice.DisplayName,
                                IsInManifest = true,
                                TargetPath = manapp.Executable,
                                Description = manapp.Uap_VisualElementsChoice.Description,
                                VisualBackground = manapp.Uap_VisualElementsChoice.BackgroundColor,
                                VisualSquare44x44 = manapp.Uap_VisualElementsChoice.Square44x44Logo,
                                VisualSquare150x150 = manapp.Uap_VisualElementsChoice.Square150x150Logo,
                            };
                            // Tile logos come from DefaultTile only when it exists; otherwise the
                            // three tile fields remain null.
                            if (manapp.Uap_VisualElementsChoice.DefaultTile != null)
                            {
                                dn.VisualSquare71x71 = manapp.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo;
                                dn.VisualSquare310x310 = manapp.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo;
                                dn.VisualWide310x150 = manapp.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo;
                            }
                            dep.DisplayShortcut = dn;
                            this.DisplayEntryPoint_List.AddToList(dep);
                        }

                    }
                }
            }
            if (bgw != null)
            {
                bgw.ReportProgress((int)(startP + (divpercentages * (1))));
            }


            if (bgw != null)
            {
                bgw.ReportProgress((int)endP);
            }

        }




        /// <summary>
        /// Empties the entry list; the constructor calls it first, so each IDisplay begins its
        /// manifest pass from an empty list.
        /// </summary>
        public void Clear()
        {
            DisplayEntryPoint_List.Clear();
        }
    }
}
