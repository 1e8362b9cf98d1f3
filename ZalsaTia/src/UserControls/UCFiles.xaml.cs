/*
 * Shows the files of a package being repackaged as a tree built from its ingredients list, and
 * lets the user add, rename, replace, edit and remove files and folders through right-click menus,
 * keeping the ingredients, the unpacked folder on disk and the tree nodes in step. CreateDisplay
 * must run before anything else, because it sets the root node that every path lookup starts from.
 * Each node carries its package-relative path in a FilesSystemItemToDisplay data context, and
 * nodes are found again by walking the tree for that path rather than through a separate index.
 * Node headers are rebuilt from that data context whenever an item changes or a search runs, and
 * search hits are read back from header backgrounds to count, expand and step through them.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Win32;
using ZalsaTia.Windows;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCFiles.xaml
    /// </summary>
    public partial class UCFiles : UserControl
    {
        /// <summary>
        /// Supplies the cleanup filter list, which is read when folder and file menus are built and
        /// extended by MI_AddExc_Click.
        /// </summary>
        private readonly MainConfiguration MainConfiguration;
        /// <summary>
        /// The package being edited; every add, rename, remove and loader-search-order change goes
        /// through it or its ingredients.
        /// </summary>
        private readonly RepackageMsix.RepackageMsix Current_RepackageMsix = null;

        /// <summary>
        /// Brush painted behind the header of a search hit; the as-cast leaves it null if the
        /// resource is missing or is not a SolidColorBrush.
        /// </summary>
        SolidColorBrush ColorHighlight = System.Windows.Application.Current.Resources["FinderResultBrush"] as SolidColorBrush;
        /// <summary>
        /// Root of the tree, set by CreateDisplay; FindTreeViewItem, search, expand and collapse
        /// all start here, so they need CreateDisplay to have run.
        /// </summary>
        TreeViewItem tviPackageNode = null;
        /// <summary>
        /// Label shown on the root node; RecursiveApplySearch compares folder names to it to leave
        /// the root out of the hit count.
        /// </summary>
        readonly string PackageRootString = "MSIX_PackageRoot";
        /// <summary>
        /// Header icons, each loaded once in the constructor from an embedded PNG with an embedded
        /// ICO as fallback.
        /// </summary>
        private ImageSource ImageSourceContainerPvad = null;
        private ImageSource ImageSourceContainerMerge = null;
        private ImageSource ImageSourceFileNormal = null;
        /// <summary>
        /// Font used for the right-click menus, not for the tree nodes.
        /// </summary>
        private FontFamily UseFontFamily = new FontFamily("Microsoft Sans Serif");
        private double UseFontSize = 10;
        /// <summary>
        /// Normal size of node text; a selected node is shown two points larger and bold.
        /// </summary>
        private double ItemFontSize = 12;

        /// <summary>
        /// Search text in force; an empty string turns highlighting off in both header builders.
        /// </summary>
        private string Highlight_String = "";
        private bool Highlight_FullPath = false;
        private bool Highlight_FileNames = true;
        private bool Highlight_FolderNames = true;
        private bool Highlight_FileContents = false;
        private bool Highlight_MatchCase = false;
        /// <summary>
        /// Number of hits from the last search, counted by RecursiveApplySearch.
        /// </summary>
        private int Highlight_NumFound = 0;
        /// <summary>
        /// 1-based position of the hit last jumped to; -1 means no jump has happened since the
        /// search text changed.
        /// </summary>
        private int Highlight_JumpedToNum = -1;



        /// <summary>
        /// Stores the configuration and package, then loads the three header icons, so the tree can
        /// be built by CreateDisplay afterwards.
        /// </summary>
        public UCFiles(MainConfiguration mainConfiguration, RepackageMsix.RepackageMsix currentpkg)
        {
            this.InitializeComponent();
            this.Current_RepackageMsix = currentpkg;
            this.MainConfiguration = mainConfiguration;
            // The icons are embedded resources of this assembly, looked up by their resource
            // names.
            Assembly assembly = Assembly.GetExecutingAssembly();
            this.ImageSourceContainerPvad = MainWindow.GetSourceFromEmbeddedPng(assembly, "ZalsaTia.icons.PVAD.png");
            // A null result means the PNG could not be loaded, so the ICO version of the same icon
            // is tried next.
            if (this.ImageSourceContainerPvad == null)
            {
                this.ImageSourceContainerPvad = MainWindow.ImageSourceFromEmbeddedIcon(assembly, "ZalsaTia.icons.PVAD.ico");
            }
            this.ImageSourceContainerMerge = MainWindow.GetSourceFromEmbeddedPng(assembly, "ZalsaTia.icons.IconContainerMerge16x12.png");
            if (this.ImageSourceContainerMerge == null)
            {
                this.ImageSourceContainerMerge = MainWindow.ImageSourceFromEmbeddedIcon(assembly, "ZalsaTia.icons.IconContainerMerge.ico");
            }
            this.ImageSourceFileNormal = MainWindow.GetSourceFromEmbeddedPng(assembly, "ZalsaTia.icons.FileGeneric16x12.png");
            if (this.ImageSourceFileNormal == null)
            {
                this.ImageSourceFileNormal = MainWindow.ImageSourceFromEmbeddedIcon(assembly, "ZalsaTia.icons.FileGeneric.ico");
            }
        }

        /// <summary>
        /// Builds the tree from the ingredient list: one root node for the package, then one node
        /// per ingredient, with folder nodes created on demand from the backslash-separated package
        /// names.
        /// </summary>
        public void CreateDisplay(RepackageMsix.Ingredients ingredients)
        {
            // The root's header shows where the package contents are unpacked locally.
            this.tviPackageNode = this.CreateTviPackageEntry(this.PackageRootString, ingredients.BaseLocalTempFolder);
            this.tviPackageNode.IsExpanded = true;
            // Selected and Unselected are routed events that bubble, so handlers on every node
            // fire for a descendant too; OnItemSelected filters on the event source.
            this.tviPackageNode.Selected += new RoutedEventHandler(this.OnItemSelected);
            this.tviPackageNode.Unselected += new RoutedEventHandler(this.OnItemUnselected);
            // Delete is handled only here; key events from any node bubble up to the root.
            this.tviPackageNode.KeyUp += new KeyEventHandler(this.OnKeyUp);
            this.TV_ViewVirtualFolders.Items.Add(this.tviPackageNode);

            // Ingredients are processed in list order, so a folder node is created when its first
            // file appears and reused for later files in it.
            foreach (RepackageMsix.Ingredient item in ingredients.IngredientList)
            {
                TreeViewItem currnode = this.tviPackageNode;
                // A name with no backslash is a file at package root and goes straight under the
                // root node.
                if (item.PackageName.Contains("\\"))
                {
                    // Example: "VFS\ProgramFilesX64\App\app.exe" splits into four parts; the first
                    // three become folder nodes and the last a file node.
                    string[] subpath = item.PackageName.Split('\\');
                    string innerpath = "";
                    // Walks the folder parts only; innerpath grows to "VFS", then
                    // "VFS\ProgramFilesX64", then "VFS\ProgramFilesX64\App", which become the
                    // FullName of each folder node.
                    for (int i = 0; i < subpath.Length - 1; i++)
                    {
                        bool OverrideFolder = false;
                        if (innerpath.Length > 0)
                        {
                            innerpath += "\\";
                        }
                        innerpath += subpath[i];
                        // A new folder node is built for every part, but it is attached only when
                        // no child of the current node has that name; otherwise it is dropped and
                        // the existing node is used.
                        TreeViewItem vvfn = this.CreateTviFolderEntry(innerpath, subpath[i], OverrideFolder, false);
                        vvfn.Selected += new RoutedEventHandler(this.OnItemSelected);
                        vvfn.Unselected += new RoutedEventHandler(this.OnItemUnselected);
                        // Looks only among the direct children of the current node, matching on
                        // the displayed name rather than the full path.
                        TreeViewItem fintvi = this.FindInTVI(i, currnode, subpath[i]);
                        if (fintvi == null)
                        {
                            if (i < 4) // Expand first 4 levels...
                            {
                                vvfn.IsExpanded = true;
                            }
                            currnode.Items.Add(vvfn);
                            currnode = vvfn;
                        }
                        else
                        {
                            currnode = fintvi;
                        }
                    }
                    // After the loop innerpath holds the folder path, so appending the last part
                    // gives the full package name of the file.
                    if (innerpath.Length > 0)
                    {
                        innerpath += "\\";
                    }
                    innerpath += subpath[subpath.Length - 1];
                    // The file node gets the full package name as its path, which is how later
                    // lookups by ingredient PackageName find it.
                    TreeViewItem tviItem = this.CreateTviFileEntry(innerpath, subpath[subpath.Length - 1], item.UncompressedSize, false, item.ShortName);
                    tviItem.Selected += new RoutedEventHandler(this.OnItemSelected);
                    tviItem.Unselected += new RoutedEventHandler(this.OnItemUnselected);
                    currnode.Items.Add(tviItem);
                }
                else
                {
                    // For a top-level file, path and display name are the same string.
                    TreeViewItem vvfn = this.CreateTviFileEntry(item.PackageName, item.PackageName, item.UncompressedSize, false, item.ShortName);
                    vvfn.Selected += new RoutedEventHandler(this.OnItemSelected);
                    vvfn.Unselected += new RoutedEventHandler(this.OnItemUnselected);
                    this.tviPackageNode.Items.Add(vvfn);
                }

            }
        }

        /// <summary>
        /// Returns the direct child of currnode whose displayed name equals name, or null; the name
        /// is read from the second header element, which the header builders always add after the
        /// icon.
        /// </summary>
        private TreeViewItem FindInTVI(int i, TreeViewItem currnode, string name)
        {
            if ((currnode != null) && (currnode.Items.Count > 0))
            {
                foreach (TreeViewItem item in currnode.Items)
                {
                    // Index 1 depends on each header builder adding the icon first and the name
                    // TextBlock second; changing that order breaks this lookup.
                    object aitem = ((StackPanel)item.Header).Children[1];
                    if (aitem.GetType() == typeof(TextBlock))
                    {
                        // The comparison is case-sensitive, so "App" and "app" produce two sibling
                        // folder nodes.
                        if (name.Equals(((TextBlock)aitem).Text))
                        {
                            return item;
                        }
                    }
                    else if ((aitem.GetType() == typeof(Label)) && (name.Equals((string)((Label)aitem).Content)))
                    {
                        return item;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Builds the root node; its data context has an empty path, which FindTreeViewItem maps
        /// back to this node.
        /// </summary>
        private TreeViewItem CreateTviPackageEntry(string name, string localbase)
        {
            TreeViewItem tvi = new TreeViewItem
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            // Uses the folder-style six-argument constructor with an empty path, so search and
            // expand code walk the root like a folder.
            FilesSystemItemToDisplay fsid = new FilesSystemItemToDisplay("", name, true, false, false, "");
            tvi.DataContext = fsid;
            StackPanel stackPanel = this.CreatePackageStackPanel(name, localbase);
            tvi.Header = stackPanel;
            // The root's menu offers only adding a sub-folder and adding files.
            tvi.PreviewMouseRightButtonDown += new MouseButtonEventHandler(this.PreviewRightMouseDownPackage);
            return tvi;
        }

        /// <summary>
        /// Makes the selected node's text bold and two points larger; failures are ignored because
        /// this only affects display.
        /// </summary>
        private void OnItemSelected(object sender, RoutedEventArgs e)
        {
            try
            {
                TreeViewItem item = sender as TreeViewItem;

                // The bubbling Selected event also reaches every ancestor; comparing the source
                // with the sender limits the change to the node actually selected.
                if (e.Source != null && ((TreeViewItem)e.Source).Equals(item))
                {
                    foreach (UIElement child in ((StackPanel)item.Header).Children)
                    {
                        if (child.GetType() == typeof(TextBlock))
                        {
                            ((TextBlock)child).FontWeight = FontWeights.Bold;
                            ((TextBlock)child).FontSize = this.ItemFontSize + 2;
                        }
                    }
                }
            }
            catch
            {
            }

        }

        /// <summary>
        /// Restores normal weight and size on each TextBlock of the node's header, undoing
        /// OnItemSelected.
        /// </summary>
        private void OnItemUnselected(object sender, RoutedEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            foreach (UIElement child in ((StackPanel)item.Header).Children)
            {
                if (child.GetType() == typeof(TextBlock))
                {
                    ((TextBlock)child).FontWeight = FontWeights.Normal;
                    ((TextBlock)child).FontSize = this.ItemFontSize;
                }
            }
        }

        /// <summary>
        /// Header for the root: icon, the package label, then a "Mounted at:" line with the local
        /// unpack folder.
        /// </summary>
        internal StackPanel CreatePackageStackPanel(string name, string localbase)
        {
            Image image = new Image() { Source = ImageSourceContainerPvad };
            StackPanel stackPanel = new StackPanel() { Orientation = Orientation.Horizontal };
            string desc = "Mounted at: " + localbase;
            stackPanel.Children.Add(image);
            TextBlock textBlock = new TextBlock
            {
                Text = name,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Named_Field"]
            };
            stackPanel.Children.Add(textBlock);
            TextBlock textBlock2 = new TextBlock
            {
                Text = desc,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Att_Field"]
            };
            stackPanel.Children.Add(textBlock2);
            return stackPanel;
        }

        /// <summary>
        /// Builds a folder node whose data context holds its path, name, empty flag and override
        /// flag, then creates its header through UpdateFolderStackPanel.
        /// </summary>
        private TreeViewItem CreateTviFolderEntry(string fullname, string name, bool OverrideLocal, bool IsEmpty)
        {
            TreeViewItem tvi = new TreeViewItem
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            FilesSystemItemToDisplay fsid = new FilesSystemItemToDisplay(fullname, name, true, IsEmpty, OverrideLocal, "");
            tvi.DataContext = fsid;
            this.UpdateFolderStackPanel(tvi);
            // The folder menu is rebuilt on every right click, so it reflects the current loader
            // search order and cleanup filters.
            tvi.PreviewMouseRightButtonDown += new MouseButtonEventHandler(this.PreviewRightMouseDownFolder);
            return tvi;
        }
        /// <summary>
        /// Replaces the folder node's header with icon, name and description, highlighting it when
        /// the current search matches; returns whether it was highlighted so search can count it.
        /// </summary>
        internal bool UpdateFolderStackPanel(TreeViewItem tvi)
        {
            bool highlight = false;
            // The data context is the only source for the header, so callers update it before
            // calling this method.
            FilesSystemItemToDisplay fsid = tvi.DataContext as FilesSystemItemToDisplay;

            StackPanel stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            Image image = new Image();
            string desc = "";
            desc += "MERGEWITHLOCAL";
            image.Source = this.ImageSourceContainerMerge;
            stackPanel.Children.Add(image);
            TextBlock textBlock = new TextBlock
            {
                Text = fsid.Name,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Named_Field"]
            };
            // With an empty search string nothing is highlighted, which is how clearing the search
            // text removes earlier highlights.
            if (this.Highlight_String.Length > 0)
            {
                // Matches the search text inside the folder's own name when folder names are
                // searched.
                if (this.Highlight_FolderNames && this.CompareStrings4Contains(textBlock.Text, this.Highlight_String, this.Highlight_MatchCase))
                {
                    highlight = true;
                }
                // Matches anywhere in the package path when path search is on, so "App" hits every
                // node under "VFS\App".
                if (this.Highlight_FullPath && this.CompareStrings4Contains(fsid.FullName, this.Highlight_String, this.Highlight_MatchCase))
                {
                    highlight = true;
                }
            }
            // Both the TextBlock and the panel get the brush; TestThisTVIForHighlight later
            // detects hits through the TextBlock background.
            if (highlight)
            {
                textBlock.Background = this.ColorHighlight;
                stackPanel.Background = this.ColorHighlight;
            }
            // The name TextBlock must stay the second child, because FindInTVI reads Children[1].
            stackPanel.Children.Add(textBlock);

            TextBlock textBlock2 = new TextBlock
            {
                Text = desc,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Att_Field"]
            };
            stackPanel.Children.Add(textBlock2);
            // Assigning a new header drops any bold formatting a previous selection added to the
            // old header.
            tvi.Header = stackPanel;
            return highlight;
        }

        /// <summary>
        /// Builds a file node from the ingredient's path, display name, size and short name, then
        /// creates its header through UpdateFileStackPanel.
        /// </summary>
        private TreeViewItem CreateTviFileEntry(string fullname, string name, long size, bool isDeletion, string shortName)
        {
            TreeViewItem tvi = new TreeViewItem
            {
                HorizontalContentAlignment = System.Windows.HorizontalAlignment.Left,
                HorizontalAlignment = System.Windows.HorizontalAlignment.Left
            };
            FilesSystemItemToDisplay fsid = new FilesSystemItemToDisplay(fullname, name, size, isDeletion, shortName);
            tvi.DataContext = fsid;
            this.UpdateFileStackPanel(tvi);
            // The file menu is rebuilt on each right click, so the cleanup entry follows the
            // current filter list.
            tvi.PreviewMouseRightButtonDown += new MouseButtonEventHandler(this.PreviewRightMouseDownItem);
            return tvi;
        }
        /// <summary>
        /// Same as UpdateFolderStackPanel but for files: the description holds the short name if
        /// any and the size, and file names are matched when file-name search is on.
        /// </summary>
        internal bool UpdateFileStackPanel(TreeViewItem tvi)
        {
            bool highlight = false;
            FilesSystemItemToDisplay fsid = tvi.DataContext as FilesSystemItemToDisplay;

            StackPanel stackPanel = new StackPanel
            {
                Orientation = Orientation.Horizontal
            };
            Image image = new Image();
            string desc = "";
            image.Source = this.ImageSourceFileNormal;
            stackPanel.Children.Add(image);
            // Example: short name "SETUP~1.EXE" and size 2048 give "SETUP~1.EXE  2048 bytes"; with
            // no short name the text is " 2048 bytes".
            if (fsid.ShortName != null && fsid.ShortName.Length > 0)
            {
                desc += fsid.ShortName + " ";
            }
            desc += " " + fsid.Size.ToString() + " bytes";
            TextBlock textBlock = new TextBlock
            {
                Text = fsid.Name,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Named_Field"]
            };
            // The file-name and path checks are independent; either one alone is enough to
            // highlight the node.
            if (this.Highlight_String.Length > 0)
            {
                if (this.Highlight_FileNames && this.CompareStrings4Contains(textBlock.Text, this.Highlight_String, this.Highlight_MatchCase))
                {
                    highlight = true;
                }
                if (this.Highlight_FullPath && this.CompareStrings4Contains(fsid.FullName, this.Highlight_String, this.Highlight_MatchCase))
                {
                    highlight = true;
                }
            }
            if (highlight)
            {
                textBlock.Background = this.ColorHighlight;
                stackPanel.Background = this.ColorHighlight;
            }
            stackPanel.Children.Add(textBlock);
            TextBlock textBlock2 = new TextBlock
            {
                Text = desc,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_Att_Field"]
            };
            stackPanel.Children.Add(textBlock2);
            tvi.Header = stackPanel;
            return highlight;
        }

        /// <summary>
        /// Builds the root's menu only on the first right click and keeps it afterwards.
        /// </summary>
        private void PreviewRightMouseDownPackage(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            // The root menu has no state-dependent entries, so one instance is reused.
            if (item.ContextMenu == null)
            {
                item.ContextMenu = this.CreatePackageContextMenu(item.DataContext as FilesSystemItemToDisplay);
            }
        }
        /// <summary>
        /// Replaces the folder node's menu on every right click, before the menu opens, so its
        /// entries match the current state.
        /// </summary>
        private void PreviewRightMouseDownFolder(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ContextMenu = this.CreateFolderContextMenu(item.DataContext as FilesSystemItemToDisplay);
        }

        /// <summary>
        /// Replaces the file node's menu on every right click, for the same reason as folders.
        /// </summary>
        private void PreviewRightMouseDownItem(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            item.ContextMenu = this.CreateFileContextMenu(item.DataContext as FilesSystemItemToDisplay);
        }

        /// <summary>
        /// Root menu: add a sub-folder, whose default name differs from other folders, and add
        /// files; both items carry the root's data context.
        /// </summary>
        internal ContextMenu CreatePackageContextMenu(FilesSystemItemToDisplay fsid)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.FontFamily = this.UseFontFamily;
            contextMenu.FontSize = this.UseFontSize;
            MenuItem subfolder = new MenuItem();
            subfolder.DataContext = fsid;
            subfolder.Header = "Add Sub-Folder";
            subfolder.Click += new RoutedEventHandler(this.MI_Add_SubPackageLevelFolder_Click);
            contextMenu.Items.Add(subfolder);
            MenuItem addfile = new MenuItem();
            addfile.DataContext = fsid;
            addfile.Header = "Add File(s) to Folder";
            addfile.Click += new RoutedEventHandler(this.MI_Add_File_Click);
            contextMenu.Items.Add(addfile);
            return contextMenu;
        }
        /// <summary>
        /// Folder menu; each item carries the folder's data context, which the click handlers read
        /// to know the target.
        /// </summary>
        internal ContextMenu CreateFolderContextMenu(FilesSystemItemToDisplay fsid)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.FontFamily = this.UseFontFamily;
            contextMenu.FontSize = this.UseFontSize;
            MenuItem subfolder = new MenuItem();
            subfolder.DataContext = fsid;
            subfolder.Header = "Add Sub-Folder";
            subfolder.Click += new RoutedEventHandler(this.MI_Add_SubFolder_Click);
            contextMenu.Items.Add(subfolder);
            MenuItem addfile = new MenuItem();
            addfile.DataContext = fsid;
            addfile.Header = "Add File(s) to Folder";
            addfile.Click += new RoutedEventHandler(this.MI_Add_File_Click);
            contextMenu.Items.Add(addfile);
            // The loader search order entry appears only for a folder that is not already in the
            // package's loader search order.
            if (fsid.IsFolder)
            {
                if (!Current_RepackageMsix.FindLoaderSearchOrder(fsid.FullName))
                {
                    MenuItem addLSO = new MenuItem();
                    addLSO.DataContext = fsid;
                    addLSO.Header = "Add Folder to package LoaderSearchOrder";
                    addLSO.Click += new RoutedEventHandler(this.MI_Add_LSO_Click);
                    contextMenu.Items.Add(addLSO);
                }
            }
            // The cleanup entry is hidden when the path already starts with a configured filter,
            // compared case-insensitively; filter "VFS\Temp" hides it for "vfs\temp\logs".
            bool Filtered = false;
            foreach (string filter in MainConfiguration.FileFilters)
            {
                if (fsid.FullName.ToUpper().StartsWith(filter.ToUpper()))
                {
                        Filtered = true;
                    break;
                }
            }
            if (!Filtered)
            {
                MenuItem addexc3 = new MenuItem();
                addexc3.DataContext = fsid;
                addexc3.Header = "Add Folder to Cleanup List";
                addexc3.Click += new RoutedEventHandler(this.MI_AddExc_Click);
                contextMenu.Items.Add(addexc3);
            }
            MenuItem remove = new MenuItem();
            remove.DataContext = fsid;
            remove.Header = "Remove Folder";
            remove.Click += new RoutedEventHandler(this.MI_Remove_Click);
            contextMenu.Items.Add(remove);
            MenuItem rename = new MenuItem();
            rename.DataContext = fsid;
            rename.Header = "Rename Folder";
            rename.Click += new RoutedEventHandler(this.MI_Rename_Click);
            contextMenu.Items.Add(rename);
            return contextMenu;
        }

        /// <summary>
        /// File menu: edit, rename, replace, the cleanup entry when the path is not yet filtered,
        /// and remove.
        /// </summary>
        internal ContextMenu CreateFileContextMenu(FilesSystemItemToDisplay fsid)
        {
            ContextMenu contextMenu = new ContextMenu();
            contextMenu.FontFamily = this.UseFontFamily;
            contextMenu.FontSize = this.UseFontSize;
            MenuItem edit = new MenuItem();
            edit.DataContext = fsid;
            edit.Header = "Edit File";
            edit.Click += new RoutedEventHandler(this.MI_Edit_Click);
            contextMenu.Items.Add(edit);
            MenuItem rename = new MenuItem();
            rename.DataContext = fsid;
            rename.Header = "Rename File";
            rename.Click += new RoutedEventHandler(this.MI_Rename_Click);
            contextMenu.Items.Add(rename);
            MenuItem replace = new MenuItem();
            replace.DataContext = fsid;
            replace.Header = "Replace File";
            replace.Click += new RoutedEventHandler(this.MI_Replace_Click);
            contextMenu.Items.Add(replace);

            // Same case-insensitive prefix test as the folder menu, against the file's full
            // package path.
            bool Filtered = false;
            foreach (string filter in MainConfiguration.FileFilters)
            {
                if (fsid.FullName.ToUpper().StartsWith(filter.ToUpper()))
                {
                    Filtered = true;
                    break;
                }
            }
            if (!Filtered)
            {
                MenuItem addexc3 = new MenuItem();
                addexc3.DataContext = fsid;
                addexc3.Header = "Add File to Cleanup List";
                addexc3.Click += new RoutedEventHandler(this.MI_AddExc_Click);
                contextMenu.Items.Add(addexc3);
            }
            MenuItem remove = new MenuItem();
            remove.DataContext = fsid;
            remove.Header = "Remove File";
            remove.Click += new RoutedEventHandler(this.MI_Remove_Click);
            contextMenu.Items.Add(remove);
            return contextMenu;
        }

        /// <summary>
        /// Attached only to the root node and reached by bubbling. It acts on the tree's current
        /// selection rather than the sender. The root itself, whose FullName is empty and which
        /// stands for the whole package, is not removed.
        /// </summary>
        private void OnKeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                try
                {
                   TreeViewItem item = this.TV_ViewVirtualFolders.SelectedItem as TreeViewItem;
                   FilesSystemItemToDisplay fsid = item.DataContext as FilesSystemItemToDisplay;
                    if ((fsid != null) && (fsid.FullName.Length > 0))
                    {
                        if (this.RecursiveRemoval(fsid))
                        {
                            this.Files_Info.Text = "Remove successful.";
                        }
                    }
                    e.Handled = true;
                }
                catch (Exception err)
                {
                    ZalsaTia_PROVIDER.EventWriteOtherError("Error in File/Folder removal: ", err.Message);
                }

            }
        }

        public void SaveChanges(RepackageMsix.Ingredients ingredients)
        {
            Debug.Write("UCFiles Save");
        }
        /// <summary>
        /// The root's "Add Sub-Folder" proposes "Scripts" as the name instead of "New Folder".
        /// </summary>
        private void MI_Add_SubPackageLevelFolder_Click(object sender, RoutedEventArgs e)
        {
            this.MI_Add_SubFolder(sender, "Scripts",false,"");
        }

        private void MI_Add_SubFolder_Click(object sender, RoutedEventArgs e)
        {
            this.MI_Add_SubFolder(sender, "New Folder", false , "");
        }

        /// <summary>
        /// Asks for a name and creates the sub-folder both on disk, under the local unpack folder,
        /// and as an empty node under the clicked folder; no ingredient is added for it.
        /// </summary>
        internal void MI_Add_SubFolder(object sender, string defaultLongName, bool prompt4shortname, string defaultShortName)
        {
            MenuItem mi = sender as MenuItem;
            FilesSystemItemToDisplay fsid  = (FilesSystemItemToDisplay)mi.DataContext;
            // The clicked item's path is looked up again to get the live tree node to attach the
            // new folder to.
            TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
            if (fsid != null)
            {
                if (tvi != null)
                {
                    RenameFilePopup dialog;
                    // The names of the item's siblings are handed to the rename dialog together
                    // with the proposed name.
                    List<string> siblingnames = Current_RepackageMsix.ingredients.GetListOfSiblings(fsid.FullName , false);
                    if (prompt4shortname)
                    {
                        dialog = new RenameFilePopup("Create Subfolder for " + fsid.FullName, defaultLongName, true, defaultShortName , siblingnames);
                    }
                    else
                    {
                        dialog = new RenameFilePopup("Create Subfolder for " + fsid.FullName, defaultLongName, false, defaultShortName, siblingnames);
                    }
                    dialog.ShowInTaskbar = true;
                    dialog.ShowDialog();

                    // Nothing is created when the dialog is cancelled or the name entered is
                    // empty.
                    if (dialog.DidRequestChange)
                    {
                        string NewLongName = dialog.GetLongName;
                        if (NewLongName.Length > 0)
                        {
                            string newFullName;
                            // At the root the path is empty, so the new folder's path is just its
                            // name; otherwise "VFS" plus "New Folder" gives "VFS\New Folder".
                            if (fsid.FullName.Length > 0)
                            {
                                newFullName = fsid.FullName + "\\" + NewLongName;
                            }
                            else
                            {
                                newFullName = NewLongName;
                            }
                            // The disk location mirrors the package path under the unpack folder;
                            // an existing directory is reused without error.
                            string newname = this.Current_RepackageMsix.ingredients.BaseLocalTempFolder + "\\" + newFullName;
                            if (!Directory.Exists(newname))
                            {
                                Directory.CreateDirectory(newname);
                            }
                            // The new node is marked empty and takes the parent's override flag.
                            TreeViewItem newtvi = this.CreateTviFolderEntry(newFullName, NewLongName, fsid.IsOpaque, true);
                            tvi.Items.Add(newtvi);
                            // The parent now holds a folder, so RecursiveRemoval walks into it.
                            fsid.IsEmpty = false;
                            this.Files_Info.Text = "Subfolder " + newFullName + " created.";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Lets the user pick one or more files and adds each to the package under the clicked
        /// folder, adding a node for each returned ingredient; errors are logged.
        /// </summary>
        private void MI_Add_File_Click(object sender, RoutedEventArgs e)
        { try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = (FilesSystemItemToDisplay)mi.DataContext;
                TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
                if (fsid != null)
                {
                    if (tvi != null)
                    {
                        // Files can only be added under a folder; for a file node only a message
                        // is shown.
                        if (fsid.IsFolder)
                        {
                            int okcount = 0;
                            int okincount = 0;
                            var OFD = new OpenFileDialog();
                            OFD.Title = "Select the file(s) to be added.";
                            OFD.Filter = "All Files|*.*";
                            OFD.Multiselect = true;
                            bool? result = OFD.ShowDialog();
                            if (result == true)
                            {
                                foreach (string filename in OFD.FileNames)
                                {
                                    // The display name is the part after the last backslash, so
                                    // "C:\src\tool.cfg" gives "tool.cfg".
                                    string shortfilename = filename.Substring(filename.LastIndexOf('\\') + 1);
                                    RepackageMsix.Ingredient newIngredient = this.Current_RepackageMsix.AddAFileToPackage2(filename, fsid.FullName, shortfilename);
                                    // The node path is the ingredient's package name: FullName +
                                    // "\" + name, or the name alone at the root, as in CreateDisplay.
                                    TreeViewItem newtvi = this.CreateTviFileEntry(newIngredient.PackageName, shortfilename, newIngredient.UncompressedSize, false,"");
                                    if (newtvi != null)
                                    {
                                        tvi.Items.Add(newtvi);
                                        okincount++;
                                    }
                                    okcount++;
                                }
                                // Once a file has been added the folder is no longer empty, so
                                // RecursiveRemoval will walk its children.
                                if ((okincount > 0) && (fsid.IsEmpty))
                                {
                                    fsid.IsEmpty = false;
                                }
                                // The message counts every file selected in the dialog.
                                this.Files_Info.Text = OFD.FileNames.Count().ToString() + " Added to the ingredients list.";
                            }
                        }
                        else
                        {
                            this.Files_Info.Text = "You must pick a folder in order to add files.";
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in File Add: ", err.Message);
            }


        }
        /// <summary>
        /// Adds the clicked folder's package path to the package's loader search order; after that
        /// the folder menu no longer offers this entry.
        /// </summary>
        private void MI_Add_LSO_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = (FilesSystemItemToDisplay)mi.DataContext;
                TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
                if ((fsid != null) && (tvi != null) && (fsid.IsFolder))
                {
                    Current_RepackageMsix.AddLoaderSearchOrderPath(fsid.FullName);
                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in Folder Add_LSO: ", err.Message);

            }

        }
        /// <summary>
        /// Opens the file's local copy, at the ingredient's SourceName, in Notepad; folders and
        /// paths with no matching ingredient are ignored.
        /// </summary>
        private void MI_Edit_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = mi.DataContext as FilesSystemItemToDisplay;
                if ((fsid != null) && (!fsid.IsFolder))
                {
                    string systemPath = "C:\\Windows\\System32\\notepad.exe";
                    // The ingredient is found by package path, which must match the node's
                    // FullName exactly.
                    RepackageMsix.Ingredient ingredient = this.Current_RepackageMsix.FindIngredient_ByPackageName(fsid.FullName);
                    if (ingredient != null)
                    {
                        // The editor works on the file in the unpack folder, so saved edits change
                        // the content that is packed.
                        Process.Start(new ProcessStartInfo(systemPath, ingredient.SourceName)
                        {
                            UseShellExecute = false,
                            Verb = "open",
                            RedirectStandardError = false,
                            RedirectStandardOutput = false,
                            CreateNoWindow = false
                        });
                    }

                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in File Edit: ", err.Message);
            }
        }

        /// <summary>
        /// Renames the file or folder in the unpacked folder, which Pack packs from disk, and keeps
        /// the PackageName and SourceName of each ingredient and the FullName of each node in step.
        /// </summary>
        private void MI_Rename_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = (FilesSystemItemToDisplay)mi.DataContext;
                if (fsid != null)
                {
                    if (fsid.IsFolder)
                    {
                        List<string> siblingnames = Current_RepackageMsix.ingredients.GetListOfSiblings(fsid.FullName , false);
                        RenameFilePopup dialog = new RenameFilePopup("Rename for " + fsid.FullName, fsid.Name , false ,  "" , siblingnames);
                        dialog.ShowInTaskbar = false;
                        dialog.ShowDialog();
                        if (dialog.DidRequestChange)
                        {
                            string newLongName = dialog.GetLongName;
                            TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
                            if (tvi != null)
                            {
                                string oldFullName = fsid.FullName;
                                // The new path keeps the parent part and swaps the last segment:
                                // "VFS\App" renamed to "Tool" becomes "VFS\Tool"; a top-level
                                // "App" becomes "Tool".
                                int lastSlash = fsid.FullName.LastIndexOf('\\');
                                string newFullName = (lastSlash >= 0 ? fsid.FullName.Substring(0, lastSlash) + "\\" : "") + newLongName;
                                // The folder is moved on disk first; if that fails nothing is renamed.
                                string oldFolder = this.Current_RepackageMsix.ingredients.BaseLocalTempFolder + "\\" + oldFullName;
                                string newFolder = this.Current_RepackageMsix.ingredients.BaseLocalTempFolder + "\\" + newFullName;
                                Directory.Move(oldFolder, newFolder);
                                foreach (RepackageMsix.Ingredient ingredient in this.Current_RepackageMsix.ingredients.IngredientList)
                                {
                                    // Matches the folder followed by a separator, so a folder
                                    // "App" does not catch ingredients under "App2". The child
                                    // node is looked up before its PackageName is changed, because
                                    // the lookup depends on the old path.
                                    if (ingredient.PackageName.StartsWith(oldFullName + "\\"))
                                    {

                                        TreeViewItem childtvi = this.FindTreeViewItem(ingredient.PackageName);
                                        if (childtvi != null)
                                        {
                                            FilesSystemItemToDisplay childfsid = (FilesSystemItemToDisplay)childtvi.DataContext;
                                            if (childfsid != null)
                                            {
                                                // Replaces the old folder prefix:
                                                // "VFS\App\bin\a.dll" becomes "VFS\Tool" plus
                                                // "\bin\a.dll".
                                                ingredient.PackageName = newFullName + ingredient.PackageName.Substring(oldFullName.Length);
                                                // This assumes the ingredient's SourceName starts
                                                // with the old folder path under the unpack folder,
                                                // mirroring its package path, as the disk move above
                                                // does.
                                                ingredient.SourceName = newFolder + ingredient.SourceName.Substring(oldFolder.Length);
                                                childfsid.FullName = ingredient.PackageName;
                                                childtvi.DataContext = childfsid;
                                            }
                                            else
                                            {
                                                this.Files_Info.Text = "Internal error on folder rename.";
                                            }
                                        }
                                        else
                                        {
                                            this.Files_Info.Text = "Internal error on folder rename.";
                                        }
                                    }
                                }
                                // The folder's own node is updated last and its header rebuilt to
                                // show the new name.
                                fsid.Name = newLongName;
                                fsid.FullName = newFullName;
                                tvi.DataContext = fsid;
                                UpdateFolderStackPanel(tvi);
                                tvi.UpdateLayout();
                                this.Files_Info.Text = "Folder renamed to " + newLongName;
                            }
                            else
                            {
                                this.Files_Info.Text = "Internal error on folder rename.";
                            }
                        }
                        else
                        {
                            this.Files_Info.Text = "Folder rename canceled.";
                        }
                    }
                    else
                    {
                        List<string> siblingnames = Current_RepackageMsix.ingredients.GetListOfSiblings(fsid.FullName , true);
                        RenameFilePopup dialog = new RenameFilePopup("Rename for " + fsid.FullName, fsid.Name , true , fsid.ShortName , siblingnames);
                        dialog.ShowInTaskbar = false;
                        dialog.ShowDialog();
                        if (dialog.DidRequestChange)
                        {
                            string newLongName = dialog.GetLongName;
                            string newShortName = dialog.GetShortName;
                            RepackageMsix.Ingredient ingredient = this.Current_RepackageMsix.FindIngredient_ByPackageName(fsid.FullName);
                            TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
                            if ((ingredient != null) && (tvi != null))
                            {
                                // The file is moved on disk first; if that fails nothing is renamed.
                                string newSourceName = Path.GetDirectoryName(ingredient.SourceName) + "\\" + newLongName;
                                File.Move(ingredient.SourceName, newSourceName);
                                ingredient.SourceName = newSourceName;
                                fsid.Name = newLongName;
                                // Only the last path segment changes: "VFS\App\a.txt" renamed to
                                // "b.txt" becomes "VFS\App\b.txt".
                                int lastSlash = fsid.FullName.LastIndexOf('\\');
                                fsid.FullName = (lastSlash >= 0 ? fsid.FullName.Substring(0, lastSlash) + "\\" : "") + newLongName;
                                fsid.ShortName = newShortName;

                                // PackageName and FullName are kept equal, because later lookups
                                // match nodes to ingredients by this path.
                                ingredient.PackageName = fsid.FullName;
                                ingredient.ShortName = newShortName;

                                tvi.DataContext = fsid;
                                UpdateFileStackPanel(tvi);
                                tvi.UpdateLayout();
                                this.Files_Info.Text = "File renamed to " + newLongName;
                            }
                            else
                            {
                                this.Files_Info.Text = "Internal error on file rename.";
                            }
                        }
                        else
                        {
                            this.Files_Info.Text = "File rename canceled.";
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in File/Folder Rename: ", err.Message);
            }

        }

        /// <summary>
        /// Copies a chosen file over the local copy of the clicked file and updates the stored and
        /// displayed size; the package path and name stay the same.
        /// </summary>
        private void MI_Replace_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = mi.DataContext as FilesSystemItemToDisplay;
                if (fsid != null)
                {
                    var OFD = new OpenFileDialog();
                    OFD.Title = "Select the replacement file.";
                    OFD.Filter = "All Files|*.*";
                    OFD.Multiselect = false;
                    bool? result = OFD.ShowDialog();
                    if (result == true)
                    {
                        // Every ingredient whose package path equals the node's path is
                        // overwritten with the chosen file.
                        foreach (RepackageMsix.Ingredient ingredient in this.Current_RepackageMsix.ingredients.IngredientList)
                        {
                            if (ingredient.PackageName.Equals(fsid.FullName))
                            {
                                FileInfo fileinfo = new FileInfo(OFD.FileName);
                                // CopyTo with overwrite true replaces the existing local copy at
                                // SourceName.
                                fileinfo.CopyTo(ingredient.SourceName, true);
                                ingredient.UncompressedSize = fileinfo.Length;
                                fsid.Size = fileinfo.Length;
                                TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
                                if (tvi != null)
                                {
                                    UpdateFileStackPanel(tvi);
                                    tvi.UpdateLayout();
                                }
                                this.Files_Info.Text = ingredient.PackageName + " replaced with " + OFD.FileName;
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in File replace: ", err.Message);
            }

        }

        /// <summary>
        /// Adds the clicked item's path to the configured cleanup filters and saves the
        /// configuration at once; errors are ignored.
        /// </summary>
        private void MI_AddExc_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = mi.DataContext as FilesSystemItemToDisplay;
                if (fsid != null)
                {
                    // Because menus test filters by prefix, the new entry also hides the cleanup
                    // entry for everything below a folder.
                    MainConfiguration.FileFilters.Add(fsid.FullName);
                    // The configuration is written immediately, so the main window's unsaved flag
                    // is cleared and only applying the changes is flagged as pending.
                    MainConfiguration.WriteToolConfigurationToRegistry();
                    (Application.Current.MainWindow as MainWindow).ConfigurationNeedsSaving = false;
                    MainConfiguration.NeedToApplyChanges = true;
                    (Application.Current.MainWindow as MainWindow).FileFiltersListListView.Items.Refresh();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Removes the clicked file or folder from the package and the tree; errors are logged.
        /// </summary>
        private void MI_Remove_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = mi.DataContext as FilesSystemItemToDisplay;
                if (fsid != null)
                {
                    if (this.RecursiveRemoval(fsid))
                    {
                        this.Files_Info.Text = "Remove successful.";
                    }
                }
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in File/Folder removal: ", err.Message);
            }
        }
        /// <summary>
        /// Removes the ingredients under fsid and then detaches its node from the parent node. The
        /// parent is found by the path up to the last backslash; a top-level item, which has no
        /// such backslash, is detached from the root node.
        /// </summary>
        internal bool RecursiveRemoval(FilesSystemItemToDisplay fsid)
        {
            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: RecursiveRemoval", fsid.FullName );
            bool status = false;
            TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName);
            if (tvi != null)
            {
                status = RecursiveRemoval(fsid, tvi);
                if (status)
                {
                    // LastIndexOf greater than zero means a parent path exists: for "VFS\App" the
                    // parent lookup uses "VFS".
                    if (fsid.FullName.LastIndexOf('\\') > 0)
                    {
                        TreeViewItem parenttvi = this.FindTreeViewItem(fsid.FullName.Substring(0, fsid.FullName.LastIndexOf('\\')));
                        if (parenttvi != null)
                        {
                            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: Removing displayitem", tvi.Header+" from "+parenttvi.Header);
                            parenttvi.Items.Remove( tvi );
                            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: Removing displayitem", "returned.");
                            parenttvi.UpdateLayout();
                        }
                    }
                    else if (fsid.FullName.Length > 0)
                    {
                        // A top-level item sits directly under the root node.
                        this.tviPackageNode.Items.Remove(tvi);
                        this.tviPackageNode.UpdateLayout();
                    }
                    else
                    {
                        // Reached only for the root, whose path is empty; it is not detached.
                        ZalsaTia_PROVIDER.EventWriteOtherError("Debug: Attempting Removing parent displayitem", tvi.Header + " but no parent???");
                    }
                }
            }
            return status;
        }

        /// <summary>
        /// Removes the subtree below tvi depth-first, children before the item itself, and returns
        /// false if any removal failed; it keeps going after a failure.
        /// </summary>
        internal bool RecursiveRemoval(FilesSystemItemToDisplay fsid, TreeViewItem tvi)
        {
            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: RecursiveRemoval", fsid.FullName+", with tvi");
            bool status = true;
            // Empty folders and files skip the child walk; only tvi's own item is removed.
            if ((fsid.IsFolder) && (!fsid.IsEmpty))
            {
                foreach (TreeViewItem childtvi in tvi.Items)
                {
                    FilesSystemItemToDisplay childfsid = childtvi.DataContext as FilesSystemItemToDisplay;
                    if (childfsid != null)
                    {
                        if (!this.RecursiveRemoval(childfsid, childtvi))
                        {
                            status = false;
                        }
                    }
                }
            }
            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: Removing ingredient" , fsid.FullName);
            // This lookup is only written to the event log; folders usually have no ingredient of
            // their own.
            RepackageMsix.Ingredient ingtest = this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(fsid.FullName);
            if (ingtest != null)
            {
                ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: ing", ingtest.PackageName);
            }
            else
            {
                ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: ing", "null, possibly a folder?");
            }
            // Called for folders and files alike with the package path; its result decides the
            // returned status.
            bool s = this.Current_RepackageMsix.EditorAction_RemoveItem(fsid.FullName);
            ZalsaTia_PROVIDER.EventWriteOtherInfo("Debug: Removing ingredient returns", s.ToString());
            if (!s)
            {
                status = false;
            }
            return status;
        }

        /// <summary>
        /// Finds the node for a package path; an empty path returns the root node itself.
        /// </summary>
        internal TreeViewItem FindTreeViewItem(string FullName)
        {
            if (FullName.Length > 0)
            {
                return this.FindTreeViewItem(FullName, this.tviPackageNode);
            }
            else
            {
                return this.tviPackageNode;
            }
        }
        /// <summary>
        /// Searches depth-first below FromHere, descending only into children whose path is a
        /// prefix of the one sought; for "VFS\App\a.txt" it goes root, "VFS", "VFS\App", then the
        /// file.
        /// </summary>
        internal TreeViewItem FindTreeViewItem(string FullName, TreeViewItem FromHere)
        {
            TreeViewItem fintvi = null;
            {
                foreach (TreeViewItem tvi in FromHere.Items)
                {
                    FilesSystemItemToDisplay fsid = tvi.DataContext as FilesSystemItemToDisplay;
                    if (fsid != null)
                    {
                        if (FullName.Equals(fsid.FullName))
                        {
                            return tvi;
                        }
                        else if (FullName.StartsWith(fsid.FullName))
                        {
                            // A prefix that is not a true ancestor, such as "VFS\Ap" for
                            // "VFS\App\a.txt", only costs a fruitless descent, since a null result
                            // lets the loop try the next sibling.
                            fintvi = this.FindTreeViewItem(FullName, tvi);
                            if (fintvi != null)
                            {
                                return fintvi;
                            }
                        }
                    }
                }
            }
            return fintvi;
        }


        /// <summary>
        /// Switches a non-empty folder between merge-with-local and override-local, refusing any
        /// switch that would break the rule that a merge folder's parent is also merge.
        /// </summary>
        private void MI_ToggleMergeOverride_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                MenuItem mi = sender as MenuItem;
                FilesSystemItemToDisplay fsid = (FilesSystemItemToDisplay)mi.DataContext;
                bool somethingChanged = false;
                if ((fsid != null) && (fsid.IsFolder))
                {
                    if (!fsid.IsEmpty)
                    {
                        // Going from override to merge is only allowed when the parent folder is
                        // not set to override.
                        if (fsid.IsOpaque)
                        {
                            // The parent node is found by cutting the path at its last backslash,
                            // so "VFS\App" looks up "VFS".
                            TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName.Substring(0, fsid.FullName.LastIndexOf('\\')));
                            if (tvi != null)
                            {
                                FilesSystemItemToDisplay partfsid = (FilesSystemItemToDisplay)tvi.DataContext;
                                if ((partfsid != null) && (!partfsid.IsOpaque))
                                {
                                    fsid.IsOpaque = false;
                                    this.Files_Info.Text = "Folder " + fsid.FullName + " marked Merge with Local.";
                                }
                                else
                                {
                                    this.Files_Info.Text = "Note: You cannot modify the Merge/Override of a folder to Merge if the parent is also not marked Merge.";
                                }
                            }
                        }
                        else
                        {
                            // Going from merge to override is allowed only when no direct child
                            // folder is set to merge.
                            bool okOverride = true;
                            TreeViewItem mytvi = this.FindTreeViewItem(fsid.FullName, tviPackageNode);
                            if (mytvi != null)
                            {
                                foreach (TreeViewItem childtvi in mytvi.Items)
                                {
                                    FilesSystemItemToDisplay childfsid = (FilesSystemItemToDisplay)childtvi.DataContext;
                                    if (childfsid != null)
                                    {
                                        if ((childfsid.IsFolder) && (!childfsid.IsOpaque))
                                        {
                                            okOverride = false;
                                            break;
                                        }
                                    }
                                }
                            }
                            if (okOverride)
                            {
                                fsid.IsOpaque = true;
                                somethingChanged = true;
                                this.Files_Info.Text = "Folder " + fsid.FullName + " marked Override Local.";
                            }
                            else
                            {
                                this.Files_Info.Text = "Note: You cannot modify the Merge/Override of a mid-level folder to Override if any child folder is marked Merge.";
                            }
                        }
                    }
                    else
                    {
                        this.Files_Info.Text = "Note: You cannot modify the Merge/Override of an empty folder. It either acts as override or you delete the folder.";
                    }
                }
                // The header is rebuilt so the node shows its new state.
                if (somethingChanged)
                {
                    TreeViewItem tvi = this.FindTreeViewItem(fsid.FullName, tviPackageNode);
                    if (tvi != null)
                    {
                        UpdateFolderStackPanel(tvi);
                        tvi.UpdateLayout();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Collapses every node below the root that has children, with a wait cursor during the
        /// walk; the root node itself is left as it is.
        /// </summary>
        private void Button_CollapseAll_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if ((this.tviPackageNode != null) && (this.tviPackageNode.HasItems))
                {
                    foreach (TreeViewItem tvi in this.tviPackageNode.Items)
                    {
                        this.ExpandOrCollapseAll(tvi, false);
                    }
                }
                this.Files_Info.Text = "";
            }
            catch (Exception err)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("Error in Button_CollapseAll_Click: ", err.Message);
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Expands every node below the root that has children; the root is left as it is and
        /// errors are ignored.
        /// </summary>
        private void Button_ExpandAll_Click(object sender, RoutedEventArgs e)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                if ((this.tviPackageNode != null) && (this.tviPackageNode.HasItems))
                {
                    foreach (TreeViewItem tvi in this.tviPackageNode.Items)
                    {
                        this.ExpandOrCollapseAll(tvi, true);
                    }
                }
                this.Files_Info.Text = "";
            }
            catch
            {
            }

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Sets IsExpanded to action on tvi and, recursively, on every descendant that has
        /// children; leaves are skipped because they have nothing to show.
        /// </summary>
        internal void ExpandOrCollapseAll(TreeViewItem tvi, bool action)
        {
            if (tvi.HasItems)
            {
                tvi.IsExpanded = action;
                tvi.UpdateLayout();
                foreach (TreeViewItem childtvi in tvi.Items)
                {
                    this.ExpandOrCollapseAll(childtvi, action);
                }
            }
        }

        /// <summary>
        /// A size change of the control or of its left grid resizes the tree through the same
        /// method.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.Grid_Left_SizeChanged(sender, e);
        }
        private void Grid_Left_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.TV_ViewVirtualFolders_SizeChanged(sender, e);
        }
        /// <summary>
        /// Sizes the tree from its container grid: a 300-high, 400-wide grid gives a 239 by 392
        /// tree, while sizes at or below the subtracted amounts are used as they are.
        /// </summary>
        private void TV_ViewVirtualFolders_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                double displayHeight = this.TV_Files_SubGrid.ActualHeight;
                double displayWidth = this.TV_Files_SubGrid.ActualWidth;
                if (displayHeight > 61)
                {
                    displayHeight -= 61;
                }
                if (displayWidth > 8)
                {
                    displayWidth -= 8;
                }
                this.TV_ViewVirtualFolders.Height = displayHeight;
                this.TV_ViewVirtualFolders.Width = displayWidth;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Enter searches forward and Shift+Enter backward through the hits.
        /// </summary>
        private void FilterInput_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
                {
                    this.FindNow(-1);
                }
                else
                {
                    this.FindNow(1);
                }
            }
        }
        /// <summary>
        /// The button follows the same rule as the Enter key: Shift held steps backward.
        /// </summary>
        private void FilterFindButton_Click(object sender, RoutedEventArgs e)
        {
            if ((Keyboard.Modifiers & ModifierKeys.Shift) == ModifierKeys.Shift)
            {
                this.FindNow(-1);
            }
            else
            {
                this.FindNow(1);
            }
        }

        /// <summary>
        /// When the search text has changed, hits are re-marked and counted, their ancestors are
        /// expanded, and the view jumps to the first hit (forward) or the last hit (backward). With
        /// unchanged text it steps by one and wraps. Example with 5 hits: at 5 forward gives 1, and
        /// at 1 backward gives 5. The options are read only when the text changes, so toggling an
        /// option alone does not refresh.
        /// </summary>
        private void FindNow(int PlusMinus)
        {
            Mouse.OverrideCursor = Cursors.Wait;
            try
            {
                // A changed search text starts a fresh search; otherwise this is a step to the
                // next or previous hit.
                if (!this.Highlight_String.Equals(this.FilterInput.Text))
                {
                    this.Highlight_String = this.FilterInput.Text;
                    this.Highlight_FullPath = this.CM_Path.IsChecked;
                    this.Highlight_MatchCase = this.CM_MatchCase.IsChecked;
                    this.Highlight_FolderNames = this.CM_FolderName.IsChecked;
                    this.Highlight_FileNames = this.CM_FileName.IsChecked;
                    this.Highlight_FileContents = this.CM_FileContents.IsChecked;
                    // Rebuilds every header below the root with the new highlighting and counts
                    // the hits.
                    this.Highlight_NumFound = this.RecursiveApplySearch(this.tviPackageNode);
                    // Expands the ancestors of every hit so each one is visible.
                    this.ExpandFoundItems(this.tviPackageNode);
                    // Reset before jumping so a fresh search never continues from the old
                    // position.
                    this.Highlight_JumpedToNum = -1;
                    if (PlusMinus > 0)
                    {
                        this.JumpToFoundItem(1);
                    }
                    else
                    {
                        this.JumpToFoundItem(this.Highlight_NumFound);
                    }
                }
                else
                {
                    // With no hits the step arithmetic yields a number JumpToFoundItem never
                    // matches, so nothing is selected.
                    int dest = this.Highlight_JumpedToNum;
                    if (PlusMinus > 0)
                    {
                        if (this.Highlight_NumFound >= this.Highlight_JumpedToNum + PlusMinus)
                        {
                            dest = this.Highlight_JumpedToNum + PlusMinus;
                        }
                        else
                        {
                            dest = this.Highlight_JumpedToNum + PlusMinus - this.Highlight_NumFound;
                        }
                    }
                    else if (PlusMinus < 0)
                    {
                        if (this.Highlight_JumpedToNum + PlusMinus > 0)
                        {
                            dest = this.Highlight_JumpedToNum + PlusMinus;
                        }
                        else
                        {
                            dest = this.Highlight_NumFound + PlusMinus + this.Highlight_JumpedToNum;
                        }
                    }
                    this.Highlight_JumpedToNum = dest;
                    this.JumpToFoundItem(dest);
                }
                // The result line shows position and count; it is hidden whenever the input box is
                // empty.
                if (this.Highlight_NumFound == 1)
                {
                    this.FilterResults.Text = "1 of 1 matched items.";
                } 
                else if (this.Highlight_NumFound > 0)
                {
                    this.FilterResults.Text = this.Highlight_JumpedToNum.ToString() + " of " + this.Highlight_NumFound.ToString() + " matched items.";
                }
                else if (this.Highlight_String.Length > 0)
                {
                    this.FilterResults.Text = "0 matched items.";
                }
                else
                {
                    this.FilterResults.Text = "";
                }
                if (this.FilterInput.Text.Length > 0)
                {
                    this.FilterResults.Visibility = Visibility.Visible;
                }
                else
                {
                    this.FilterResults.Visibility = Visibility.Hidden;
                }
            }
            catch
            {
            }
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Rebuilds the header of tvi and of every node below it with the current search and
        /// returns how many were highlighted.
        /// </summary>
        internal int RecursiveApplySearch(TreeViewItem tvi)
        {
            int numFound = 0;
            FilesSystemItemToDisplay fsid = tvi.DataContext as FilesSystemItemToDisplay;
            if (fsid.IsFolder)
            {
                // The root has no header rebuild and is never counted.
                if (!fsid.Name.Equals(PackageRootString))
                {
                    if (this.UpdateFolderStackPanel(tvi))
                    {
                        numFound++;
                    };
                }
                // Children are counted after their folder, in the same depth-first order
                // JumpToFind uses, so hit numbers agree.
                foreach (TreeViewItem childitem in tvi.Items)
                {
                    numFound += this.RecursiveApplySearch(childitem);
                }
            }
            else
            {
                if (this.UpdateFileStackPanel(tvi))
                {
                    numFound++;
                }
            }
            return numFound;
        }
        /// <summary>
        /// Walks the tree below tvi and expands the ancestors of every highlighted node; only
        /// folders are descended into.
        /// </summary>
        internal void ExpandFoundItems(TreeViewItem tvi)
        {
            if (tvi != null)
            {
                if (this.TestThisTVIForHighlight(tvi))
                {
                    this.ExpandAncestors(tvi);
                }
                // The data context type is checked before the cast so a node without a
                // FilesSystemItemToDisplay is not descended into.
                if ((tvi.DataContext != null) && (tvi.DataContext.GetType() == typeof(FilesSystemItemToDisplay)) && (((FilesSystemItemToDisplay)tvi.DataContext).IsFolder))
                {
                    foreach (TreeViewItem childitem in tvi.Items)
                    {
                        this.ExpandFoundItems(childitem);
                    }
                }
            }
        }
        /// <summary>
        /// Reports whether a node is a search hit by looking at its header rather than any stored
        /// flag: a TextBlock with a background other than the Transparent brush counts.
        /// </summary>
        internal bool TestThisTVIForHighlight(TreeViewItem tvi)
        {
            foreach (UIElement element in ((StackPanel)tvi.Header).Children)
            {
                if (element.GetType() == typeof(TextBlock))
                {
                    TextBlock tb = element as TextBlock;
                    if ((tb.Background != null) && (!tb.Background.Equals(Brushes.Transparent)))
                    {
                        return true;
                    };
                }
            }
            return false;
        }
        /// <summary>
        /// Expands each parent node up the logical tree, stopping at the first parent that is not a
        /// TreeViewItem, such as the tree itself.
        /// </summary>
        internal void ExpandAncestors(TreeViewItem tvi)
        {
            if ((tvi != null) && (tvi.Parent != null) && (tvi.Parent.GetType() == typeof(TreeViewItem)))
            {
                TreeViewItem partvi = (TreeViewItem)tvi.Parent;
                if (!partvi.IsExpanded)
                {
                    partvi.IsExpanded = true;
                }
                this.ExpandAncestors(partvi);
            }
        }
        /// <summary>
        /// Selects the hit with the given 1-based number and records it as the current position.
        /// </summary>
        internal void JumpToFoundItem(int founditem)
        {
            // A number past the last hit starts again at the first.
            if (founditem > this.Highlight_NumFound)
            {
                founditem = 1;
            }
            // With zero hits the number has just become 1, which fails this test, so nothing is
            // selected and the position stays unchanged.
            if (founditem <= this.Highlight_NumFound)
            {
                this.JumpToFind(this.tviPackageNode, founditem, 0);
                this.Highlight_JumpedToNum = founditem;
            };
        }
        /// <summary>
        /// Counts highlighted nodes in depth-first order, passing the running count in on and
        /// returning it, and selects and scrolls to the node whose count equals jumpto.
        /// </summary>
        internal int JumpToFind(TreeViewItem tvi, int jumpto, int on)
        {
            if (this.TestThisTVIForHighlight(tvi))
            {
                // Example: with jumpto 3, the third highlighted node met in tree order is
                // selected.
                on++;
                if (jumpto == on)
                {
                    tvi.IsSelected = true;
                    tvi.BringIntoView();
                    return on;
                }
            }
            // After the target is found the walk of siblings still continues, but the count
            // already equals jumpto, so later hits only raise it and are never selected.
            if ((tvi.DataContext.GetType() == typeof(FilesSystemItemToDisplay)) && (((FilesSystemItemToDisplay)tvi.DataContext).IsFolder))
            {
                foreach (TreeViewItem childitem in tvi.Items)
                {
                    on = this.JumpToFind(childitem, jumpto, on);
                }
            }
            return on;
        }
        /// <summary>
        /// True when s2 occurs inside s1; with MatchCase false both are upper-cased first, so
        /// "Setup.EXE" contains "exe". A null or empty s1 is never a match.
        /// </summary>
        private bool CompareStrings4Contains(string s1, string s2, bool MatchCase)
        {
            if ((s1 != null) && (s1.Length > 0))
            {
                if (MatchCase)
                {
                    return s1.Contains(s2);
                }
                else
                {
                    return s1.ToUpper().Contains(s2.ToUpper());
                }
            }
            return false;
        }
    }
}
