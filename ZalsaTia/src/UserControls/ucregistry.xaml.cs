/*
 * Shows a virtual registry model as a WPF tree and lets the user add, rename, edit and remove keys
 * and values, add paths to the configuration's registry filter list, and search with highlighting.
 * The constructor builds the whole tree once from VReg.TopKey. Each TreeViewItem's DataContext
 * holds the VRegKey or VRegItem it displays, and edits find nodes again by matching full paths
 * against those objects. Every edit goes to the model through VReg's M_ methods and also patches
 * the tree nodes directly, so the two stay in step without a full rebuild. The header builders
 * check the Highlight_* fields while drawing; the search counts highlighted headers in pre-order,
 * and stepping between matches walks the tree in that same order.
 */
#pragma warning disable 1591
using RepackageMsix.Statics;

namespace ZalsaTia.UserControls
{
    public partial class UCRegistry : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        /// <summary>
        /// Supplies RegistryFilters, which decide whether the cleanup-list menu entries appear, and
        /// is written back when a path is added to that list.
        /// </summary>
        private MainConfiguration MainConfiguration;
        /// <summary>
        /// Model that every add, rename, edit and delete goes through; its TopKey becomes the root
        /// of the tree built in the constructor.
        /// </summary>
        private RepackageMsix.VRegClass VReg;
        /// <summary>
        /// Root tree node bound to VReg.TopKey. Path lookups, expand/collapse and search all start
        /// from it.
        /// </summary>
        private System.Windows.Controls.TreeViewItem Tvi_Registry;
        /// <summary>
        /// These four images are loaded once in the constructor and shared by every header that
        /// UpdateTviGraphicsForKey and UpdateTviGraphicsForItem build.
        /// </summary>
        private System.Windows.Media.ImageSource ImageSourceContainerMerge;
        private System.Windows.Media.ImageSource ImageSourceValueItemBinary;
        private System.Windows.Media.ImageSource ImageSourceValueItemDword;
        private System.Windows.Media.ImageSource ImageSourceValueItemString;
        /// <summary>
        /// Set as the Background of matched header text. TestThisTVIForHighlight later treats any
        /// TextBlock background that is neither null nor Transparent as a match, so search results
        /// are read back from the headers.
        /// </summary>
        private System.Windows.Media.SolidColorBrush ColorHighlight = System.Windows.Application.Current.Resources["FinderResultBrush"] as System.Windows.Media.SolidColorBrush;
        /// <summary>
        /// Foreground for the smaller DACL note shown after a key name.
        /// </summary>
        private System.Windows.Media.SolidColorBrush ColorForegroundExtraInformational = System.Windows.Application.Current.Resources["UnSelectedTabBackgroundBrush"] as System.Windows.Media.SolidColorBrush;
        private System.Windows.Media.FontFamily UseFontFamily = new System.Windows.Media.FontFamily("Microsoft Sans Serif");
        private double UseFontSize = 10;
        private double ItemFontSize = 12;
        /// <summary>
        /// Keys whose KeyDepth is below this value are expanded every time their header is rebuilt.
        /// A key at depth 5 is expanded, while one at depth 6 keeps whatever state it had.
        /// </summary>
        private int DefaultExpandLevel = 6;
        /// <summary>
        /// An empty string turns highlighting off in both header builders. FindNow copies the
        /// string and the flags below from the filter controls.
        /// </summary>
        private string Highlight_String = "";
        private bool Highlight_FullPath = false;
        private bool Highlight_KeyNames = true;
        private bool Highlight_ValueNames = true;
        private bool Highlight_Values = true;
        private bool Highlight_MatchCase = false;
        /// <summary>
        /// NumFound is the number of highlighted nodes found by the last full search. JumpedToNum
        /// is the 1-based position of the selected match, or -1 before any jump.
        /// </summary>
        private int Highlight_NumFound = 0;
        private int Highlight_JumpedToNum = -1;

        public UCRegistry(MainConfiguration mainConfiguration, RepackageMsix.VRegClass vreg)
        {
            // InitializeComponent has to run first, because it creates TV_ViewVirtualRegistry,
            // which receives the root node below.
            InitializeComponent();
            MainConfiguration = mainConfiguration;
            VReg = vreg;

            System.Reflection.Assembly MyAssembly = System.Reflection.Assembly.GetExecutingAssembly();
            // Each icon is tried as an embedded PNG first. The .ico resource is loaded only when
            // that call returns null.
            ImageSourceContainerMerge = MainWindow.GetSourceFromEmbeddedPng(MyAssembly, "ZalsaTia.icons.IconContainerMerge16x12.png");
            if (ImageSourceContainerMerge == null)
            {
                ImageSourceContainerMerge = MainWindow.ImageSourceFromEmbeddedIcon(MyAssembly, "ZalsaTia.icons.IconContainerMerge.ico");
            }
            ImageSourceValueItemBinary = MainWindow.GetSourceFromEmbeddedPng(MyAssembly, "ZalsaTia.icons.IconValueBinary.png");
            if (ImageSourceValueItemBinary == null)
            {
                ImageSourceValueItemBinary = MainWindow.ImageSourceFromEmbeddedIcon(MyAssembly, "ZalsaTia.icons.IconValueBinary.ico");
            }
            ImageSourceValueItemDword = MainWindow.GetSourceFromEmbeddedPng(MyAssembly, "ZalsaTia.icons.IconValueDword.png");
            if (ImageSourceValueItemDword == null)
            {
                ImageSourceValueItemDword = MainWindow.ImageSourceFromEmbeddedIcon(MyAssembly, "ZalsaTia.icons.IconValueDword.ico");
            }
            ImageSourceValueItemString = MainWindow.GetSourceFromEmbeddedPng(MyAssembly, "ZalsaTia.icons.IconValueString.png");
            if (ImageSourceValueItemString == null)
            {
                ImageSourceValueItemString = MainWindow.ImageSourceFromEmbeddedIcon(MyAssembly, "ZalsaTia.icons.IconValueString.ico");
            }

            int level = 0;
            // KeyUp is hooked only on the root. KeyUp bubbles up from the focused descendant node,
            // so pressing Delete on any node still reaches OnKeyUp.
            Tvi_Registry = new System.Windows.Controls.TreeViewItem();
            Tvi_Registry.DataContext = VReg.TopKey;
            Tvi_Registry.Selected += OnItemSelected;
            Tvi_Registry.Unselected += OnItemUnselected;
            Tvi_Registry.KeyUp += OnKeyUp;
            // The root's header is built before its subtree exists. RecursiveCreateTreeItems does
            // the reverse for child keys and builds their headers after their children.
            _ = UpdateTviGraphicsForKey(Tvi_Registry);
            Tvi_Registry.PreviewMouseRightButtonDown += PreviewRightMouseDownContainer;
            _ = TV_ViewVirtualRegistry.Items.Add(Tvi_Registry);
            // Direct children of the root start at level 1.
            RecursiveCreateTreeItems(Tvi_Registry, VReg.TopKey, level + 1);
        }

        private void PreviewRightMouseDownContainer(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // The key menu is rebuilt on every right-click, so whether "Add Key to Cleanup List"
            // appears reflects the current filter list. The preview event fires before the menu
            // opens.
            System.Windows.Controls.TreeViewItem tvi = sender as System.Windows.Controls.TreeViewItem;
            tvi.ContextMenu = CreateTviContainerContextMenu(tvi.DataContext as RepackageMsix.VRegKey);
        }

        internal bool UpdateTviGraphicsForKey(System.Windows.Controls.TreeViewItem tvi)
        {
            bool HighlightThisOne = false;
            RepackageMsix.VRegKey vKey = tvi.DataContext as RepackageMsix.VRegKey;
            // Rebuilding a header re-expands shallow keys. This means a search, which rebuilds
            // every header, undoes a collapse for keys above DefaultExpandLevel.
            if (vKey.KeyDepth < DefaultExpandLevel)
            {
                tvi.IsExpanded = true;
            }
            System.Windows.Controls.Image source = new System.Windows.Controls.Image
            {
                Source = ImageSourceContainerMerge
            };
            System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            _ = sp.Children.Add(source);
            System.Windows.Controls.TextBlock tx = new System.Windows.Controls.TextBlock
            {
                Text = vKey.KeyName,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_RegKey_Field"],
            };
            // Matching runs only when a search string is set. A key can match on its name or its
            // full path, depending on the flags; the value-related flags do not apply to keys.
            if (Highlight_String.Length > 0)
            {
                if (Highlight_KeyNames && CompareStrings4Contains(tx.Text, Highlight_String, Highlight_MatchCase))
                {
                    HighlightThisOne = true;
                }
                if (Highlight_FullPath && CompareStrings4Contains(vKey.FullKeyPath, Highlight_String, Highlight_MatchCase))
                {
                    HighlightThisOne = true;
                }
            }
            // The key name and the whole header panel are both highlighted.
            // TestThisTVIForHighlight looks only at the TextBlock, so the name's background is
            // what marks the match.
            if (HighlightThisOne)
            {
                tx.Background = ColorHighlight;
                sp.Background = ColorHighlight;
            }
            _ = sp.Children.Add(tx);
            // When a security descriptor is present, "Has DACL" is shown. The SDDL of the Access
            // section is appended only when the discretionary ACL has at least one entry.
            if (vKey.SecurityDescriptor != null)
            {
                System.Windows.Controls.TextBlock tx_acl = new System.Windows.Controls.TextBlock();
                tx_acl.Text = "Has DACL";
                if (vKey.SecurityDescriptor.DiscretionaryAcl.Count > 0)
                {
                    tx_acl.Text += "  " + vKey.SecurityDescriptor.GetSddlForm(System.Security.AccessControl.AccessControlSections.Access);
                }
                tx_acl.Margin = new System.Windows.Thickness(10, 0, 0, 0);
                tx_acl.FontSize = UseFontSize;
                tx_acl.FontFamily = UseFontFamily;
                tx_acl.Foreground = ColorForegroundExtraInformational;
                _ = sp.Children.Add(tx_acl);
            }
            // The header is replaced as a whole. The return value tells RecursiveApplySearch
            // whether this node counts as a match.
            tvi.Header = sp;
            return HighlightThisOne;
        }

        internal System.Windows.Controls.ContextMenu CreateTviContainerContextMenu(RepackageMsix.VRegKey vKey)
        {
            // KeyDepth decides which entries the menu offers. A key at depth 2 gets only the two
            // Add entries; depth 3 and deeper also get cleanup, remove and rename; depth 0 or 1
            // gets an empty menu.
            int level = vKey.KeyDepth;
            System.Windows.Controls.ContextMenu ctxm = new System.Windows.Controls.ContextMenu
            {
                FontFamily = UseFontFamily,
                FontSize = UseFontSize
            };

            if (level >= 2)
            {
                System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
                {
                    DataContext = vKey,
                    Header = "Add Key"
                };
                mi.Click += MI_Add_SubKey_Click;
                _ = ctxm.Items.Add(mi);
            }
            if (level >= 2)
            {
                System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
                {
                    DataContext = vKey,
                    Header = "Add sub-Item"
                };
                mi.Click += MI_Add_SubItem_Click;
                _ = ctxm.Items.Add(mi);
            }
            if (level > 2)
            {
                bool FoundFilter = false;
                // Filters are compared as case-insensitive prefixes of the full path. A filter
                // "A\B" hides the entry for "a\b\C", and also for "A\BC", because the match is a
                // plain string prefix.
                foreach (string FilterEntry in MainConfiguration.RegistryFilters)
                {
                    if (vKey.FullKeyPath.ToUpper().StartsWith(FilterEntry.ToUpper()))
                    {
                        FoundFilter = true;
                        break;
                    }
                }
                if (!FoundFilter)
                {
                    System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
                    {
                        DataContext = vKey,
                        Header = "Add Key to Cleanup List"
                    };
                    mi.Click += MI_AddExcKey_Click;
                    _ = ctxm.Items.Add(mi);
                }
            }
            // Removing and renaming use the same depth limit as the cleanup entry. OnKeyUp applies
            // the same limit with KeyDepth > 2 for the Delete key.
            if (level > 2)
            {
                System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
                {
                    DataContext = vKey,
                    Header = "Remove Key"
                };
                mi.Click += MI_RemoveKey_Click;
                _ = ctxm.Items.Add(mi);
            }
            if (level > 2)
            {
                System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
                {
                    DataContext = vKey,
                    Header = "Rename Key"
                };
                mi.Click += MI_RenameKey_Click;
                _ = ctxm.Items.Add(mi);
            }
            return ctxm;
        }

        internal System.Windows.Controls.TreeViewItem CreateTviChild(RepackageMsix.VRegItem child_item)
        {
            // Value nodes get their header, a lazily built context menu and double-click editing.
            // Bold-on-select is not hooked here; callers that want it add Selected and Unselected
            // themselves, as RecursiveCreateTreeItems does.
            System.Windows.Controls.TreeViewItem tvi = new System.Windows.Controls.TreeViewItem
            {
                DataContext = child_item
            };
            _ = UpdateTviGraphicsForItem(tvi);
            tvi.PreviewMouseRightButtonDown += PreviewRightMouseDownItem;
            tvi.MouseDoubleClick += DC_EditItem;
            return tvi;
        }

        private void PreviewRightMouseDownItem(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            System.Windows.Controls.TreeViewItem tvi = sender as System.Windows.Controls.TreeViewItem;
            // Unlike the key menu, the value menu is built once per node and then reused. Its
            // cleanup entry therefore reflects the filters as they were at the first right-click.
            if (tvi.ContextMenu == null)
            {
                tvi.ContextMenu = CreateTviItemContextMenu(tvi.DataContext as RepackageMsix.VRegItem);
            }
        }

        internal bool UpdateTviGraphicsForItem(System.Windows.Controls.TreeViewItem tvi)
        {
            bool HighlightThisOne = false;
            System.Windows.Controls.Image source = new System.Windows.Controls.Image();
            string dataext = "";
            RepackageMsix.VRegItem vItem = tvi.DataContext as RepackageMsix.VRegItem;
            // Only the low byte selects how the value is displayed. Higher flag bits are ignored
            // here; for example, 0x40001 displays as type 1.
            uint valuetype = vItem.DataType & 0xFF;
            switch (valuetype)
            {
                // Type 0 gets the string icon and no data text.
                case 0:
                    source.Source = ImageSourceValueItemString;
                    break;
                case 3:
                    source.Source = ImageSourceValueItemBinary;
                    // Shows the length and at most the first 40 bytes in hex. Three bytes 01 AB FF
                    // give "Binary[3]  01 AB FF", with a double space because the prefix ends in a
                    // space and every byte adds one before it.
                    dataext = "Binary[" + vItem.DataLen.ToString() + "] ";
                    uint i;
                    for (i = 0; i < vItem.DataLen && i < 40; i++)
                    {
                        dataext += " " + vItem.Data[i].ToString("X2");
                    }
                    if (vItem.DataLen > 40)
                    {
                        dataext += "...";
                    }
                    break;

                case 4:
                    source.Source = ImageSourceValueItemDword;
                    dataext = "DWORD ";
                    // If the conversion throws, the exception is swallowed and the text stays just
                    // "DWORD ".
                    try
                    {
                        dataext += "0x" + StaticClass.Reg_DataArrayToDword(vItem.Data).ToString("X");
                    }
                    catch
                    {
                    }

                    break;

                // Type 11 is converted as a 64-bit value but uses the same icon and "DWORD " label
                // as type 4. Conversion errors are swallowed the same way.
                case 11:
                    source.Source = ImageSourceValueItemDword;
                    dataext = "DWORD ";
                    try
                    {
                        dataext += "0x" + StaticClass.Reg_DataArrayToQword(vItem.Data).ToString("X");
                    }
                    catch
                    {
                    }

                    break;

                case 1:
                    source.Source = ImageSourceValueItemString;
                    dataext = "SZ ";
                    dataext += StaticClass.Reg_DataArrayToString(vItem.Data);
                    break;

                case 2:
                    source.Source = ImageSourceValueItemString;
                    dataext = "EXPAND_SZ ";
                    _ = StaticClass.Reg_DataArrayToMultiString(vItem.Data);
                    dataext += StaticClass.Reg_DataArrayToString(vItem.Data);
                    break;

                case 7:
                    source.Source = ImageSourceValueItemString;
                    dataext = "MULTI_SZ ";
                    // When the converted text contains a line feed, only the part before the first
                    // one is shown, followed by "...".
                    string ms = StaticClass.Reg_DataArrayToMultiString(vItem.Data);
                    if(ms.Contains("\n"))
                    {
                        dataext += ms.Substring(0, ms.IndexOf('\n')) + "...";
                    }
                    else
                    {
                        dataext += ms;
                    }
                    break;

                default:
                    source.Source = ImageSourceValueItemBinary;
                    // Any other type shows its low byte in hex, then the length and up to 40
                    // bytes. For example, type 5 with 2 bytes gives "5 Other[2]  " followed by the
                    // bytes.
                    dataext = (vItem.DataType & 0xFF).ToString("X") + " Other[" + vItem.DataLen.ToString() + "] ";
                    for (int j = 0; j < vItem.DataLen && j < 40; j++)
                    {
                        dataext += " " + vItem.Data[j].ToString("X2");
                    }
                    if (vItem.DataLen > 40)
                    {
                        dataext += "...";
                    }
                    break;
            }

            System.Windows.Controls.StackPanel sp = new System.Windows.Controls.StackPanel
            {
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };
            _ = sp.Children.Add(source);

            System.Windows.Controls.TextBlock tx1 = new System.Windows.Controls.TextBlock
            {
                Text = vItem.Name,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_RegItem_Field"],
            };
            // Value names and full value paths are matched under their own flags. Only the name
            // TextBlock is coloured for these matches.
            if (Highlight_String.Length > 0)
            {
                if (Highlight_ValueNames && CompareStrings4Contains(tx1.Text, Highlight_String, Highlight_MatchCase))
                {
                    HighlightThisOne = true;
                }
                if (Highlight_FullPath && CompareStrings4Contains(vItem.FullValueName, Highlight_String, Highlight_MatchCase))
                {
                    HighlightThisOne = true;
                }
            }
            if (HighlightThisOne)
            {
                tx1.Background = ColorHighlight;
            }

            _ = sp.Children.Add(tx1);

            System.Windows.Controls.TextBlock tx2 = new System.Windows.Controls.TextBlock
            {
                Text = dataext,
                Style = (System.Windows.Style)System.Windows.Application.Current.Resources["TVI_RegItem2_Field"],
            };
            // Value matching runs against the composed display text, not the raw data. That text
            // includes the type label and truncated bytes, so searching "SZ" matches every string
            // value, and binary bytes beyond the first 40 are never searched.
            if (Highlight_Values && Highlight_String.Length > 0)
            {
                if (CompareStrings4Contains(tx2.Text, Highlight_String, Highlight_MatchCase))
                {
                    tx2.Background = ColorHighlight;
                    HighlightThisOne = true;
                }
            }
            _ = sp.Children.Add(tx2);

            // Returns true if the name, the path or the data text matched, so the value counts
            // once however many of its fields hit.
            tvi.Header = sp;
            return HighlightThisOne;
        }

        internal System.Windows.Controls.ContextMenu CreateTviItemContextMenu(RepackageMsix.VRegItem vItem)
        {
            System.Windows.Controls.ContextMenu ctxm = new System.Windows.Controls.ContextMenu
            {
                FontFamily = UseFontFamily,
                FontSize = UseFontSize
            };
            System.Windows.Controls.MenuItem mi3 = new System.Windows.Controls.MenuItem
            {
                DataContext = vItem,
                Header = "Edit Item"
            };
            mi3.Click += MI_EditItem_Click;
            _ = ctxm.Items.Add(mi3);
            System.Windows.Controls.MenuItem mi = new System.Windows.Controls.MenuItem
            {
                DataContext = vItem,
                Header = "Rename Item"
            };
            mi.Click += MI_RenameItem_Click;
            _ = ctxm.Items.Add(mi);
            // An empty name or "@" means the key's default value. Such values get only Edit and
            // Rename, never cleanup or remove.
            if (vItem.Name.Length > 0 && !vItem.Name.Equals("@"))
            {
                bool FoundFilter = false;
                foreach (string FilterEntry in MainConfiguration.RegistryFilters)
                {
                    if (vItem.FullValueName.ToUpper().StartsWith(FilterEntry.ToUpper()))
                    {
                        FoundFilter = true;
                        break;
                    }
                }
                if (!FoundFilter)
                {
                    System.Windows.Controls.MenuItem mi2 = new System.Windows.Controls.MenuItem
                    {
                        DataContext = vItem,
                        Header = "Add Item to Cleanup List"
                    };
                    mi2.Click += MI_AddExcItem_Click;
                    _ = ctxm.Items.Add(mi2);
                }
            }
            if (vItem.Name.Length > 0 && !vItem.Name.Equals("@"))
            {
                System.Windows.Controls.MenuItem mi4 = new System.Windows.Controls.MenuItem
                {
                    DataContext = vItem,
                    Header = "Remove Item"
                };

                mi4.Click += MI_RemoveItem_Click;
                _ = ctxm.Items.Add(mi4);
            }
            return ctxm;
        }

        /// <summary>
        /// Selected is a bubbling routed event, so ancestor nodes receive it as well. The e.Source
        /// check keeps bolding to the node that was actually selected. Any exception is swallowed.
        /// </summary>
        private void OnItemSelected(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                System.Windows.Controls.TreeViewItem item = sender as System.Windows.Controls.TreeViewItem;
                if (e.Source != null && (e.Source as System.Windows.Controls.TreeViewItem).Equals(item))
                {
                    // Every TextBlock in the header is made bold at ItemFontSize + 2 (14),
                    // including the value text and the DACL note.
                    foreach (System.Windows.UIElement element in (item.Header as System.Windows.Controls.StackPanel).Children)
                    {
                        if (element.GetType() == typeof(System.Windows.Controls.TextBlock))
                        {
                            (element as System.Windows.Controls.TextBlock).FontWeight = System.Windows.FontWeights.Bold;
                            (element as System.Windows.Controls.TextBlock).FontSize = ItemFontSize + 2;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// There is no source check here, so the bubbling Unselected event also resets the
        /// ancestors' header text to normal weight at ItemFontSize (12).
        /// </summary>
        private void OnItemUnselected(object sender, System.Windows.RoutedEventArgs e)
        {
            foreach (System.Windows.UIElement element in ((sender as System.Windows.Controls.TreeViewItem).Header as System.Windows.Controls.StackPanel).Children)
            {
                if (element.GetType() == typeof(System.Windows.Controls.TextBlock))
                {
                    (element as System.Windows.Controls.TextBlock).FontWeight = System.Windows.FontWeights.Normal;
                    (element as System.Windows.Controls.TextBlock).FontSize = ItemFontSize;
                }
            }
        }

        /// <summary>
        /// Values are added before subkeys, and the two sorted inserts keep all values ahead of all
        /// keys, each group in name order. A key's header is built only after its subtree has been
        /// filled.
        /// </summary>
        internal void RecursiveCreateTreeItems(System.Windows.Controls.TreeViewItem parent_tvi, RepackageMsix.VRegKey parent_key, int level)
        {
            foreach (RepackageMsix.VRegItem subitem in parent_key.SubItems)
            {
                System.Windows.Controls.TreeViewItem childtvi = CreateTviChild(subitem);
                childtvi.Selected += OnItemSelected;
                childtvi.Unselected += OnItemUnselected;
                AddToTviItemsSorted(parent_tvi, childtvi, subitem.Name);
            }
            foreach (RepackageMsix.VRegKey subkey in parent_key.SubKeys)
            {
                System.Windows.Controls.TreeViewItem childtvi = new System.Windows.Controls.TreeViewItem();
                childtvi.DataContext = subkey;

                childtvi.Selected += OnItemSelected;
                childtvi.Unselected += OnItemUnselected;
                AddToTviKeysSorted(parent_tvi, childtvi, subkey.KeyName);

                // Recursion comes before UpdateTviGraphicsForKey, so the expand state from
                // DefaultExpandLevel is set on a node that already has children.
                RecursiveCreateTreeItems(childtvi, subkey, level + 1);
                _ = UpdateTviGraphicsForKey(childtvi);
                childtvi.PreviewMouseRightButtonDown += PreviewRightMouseDownContainer;
            }
        }

        /// <summary>
        /// Walks the leading value nodes and stops at the first key node or at the first value
        /// whose upper-cased name sorts after the new one; the child is then inserted just after
        /// the last value counted. With values [A, C] and new value B, thisindex ends at 0, so B
        /// goes to index 1.
        /// </summary>
        internal void AddToTviItemsSorted(System.Windows.Controls.TreeViewItem parent_tvi, System.Windows.Controls.TreeViewItem child_item, string childname)
        {
            int thisindex = -1;
            foreach (System.Windows.Controls.TreeViewItem tvi in parent_tvi.Items)
            {
                if (tvi.DataContext.GetType() != typeof(RepackageMsix.VRegItem))
                {
                    break;
                }

                string CurrentTviName = (tvi.DataContext as RepackageMsix.VRegItem).Name;
                if (Name.Equals("@"))
                {
                    thisindex++;
                    continue;
                }

                if (string.Compare(CurrentTviName.ToUpper(), childname.ToUpper()) > 0)
                {
                    break;
                }

                thisindex++;
            }
            if (thisindex == -1)
            {
                _ = parent_tvi.Items.Add(child_item);
            }
            else
            {
                parent_tvi.Items.Insert(thisindex + 1, child_item);
            }
        }

        /// <summary>
        /// Value nodes are skipped and counted, then keys are counted until one sorts after the new
        /// name. With values [a, b], keys [C, E] and new key D, thisindex reaches 2, so D is
        /// inserted at index 3.
        /// </summary>
        internal void AddToTviKeysSorted(System.Windows.Controls.TreeViewItem parent_tvi, System.Windows.Controls.TreeViewItem child_item, string childname)
        {
            int thisindex = -1;
            foreach (System.Windows.Controls.TreeViewItem tvi in parent_tvi.Items)
            {
                if (tvi.DataContext.GetType() == typeof(RepackageMsix.VRegItem))
                {
                    thisindex++;
                    continue;
                }

                string CurrentTviName = (tvi.DataContext as RepackageMsix.VRegKey).KeyName;
                // string.Compare on upper-cased names is culture-sensitive. The order follows the
                // current culture's rules for those strings.
                if (string.Compare(CurrentTviName.ToUpper(), childname.ToUpper()) > 0)
                {
                    break;
                }

                thisindex++;
            }
            if (thisindex == -1)
            {
                _ = parent_tvi.Items.Add(child_item);
            }
            else
            {
                parent_tvi.Items.Insert(thisindex + 1, child_item);
            }
        }

        /// <summary>
        /// The root's own expansion is left as it is; only its children and their descendants
        /// collapse. The cursor is reset after the try block, and that reset still runs when an
        /// exception is logged.
        /// </summary>
        private void Button_CollapseAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                if (Tvi_Registry != null && Tvi_Registry.HasItems)
                {
                    foreach (System.Windows.Controls.TreeViewItem atvi in Tvi_Registry.Items)
                    {
                        ExpandOrCollapseAll(atvi, false);
                    }
                }
                Registry_Info.Text = "";
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry Processing", ex.Message);
            }

            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        private void Button_ExpandAll_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                if (Tvi_Registry != null && Tvi_Registry.HasItems)
                {
                    foreach (System.Windows.Controls.TreeViewItem atvi in Tvi_Registry.Items)
                    {
                        ExpandOrCollapseAll(atvi, true);
                    }
                }
                Registry_Info.Text = "";
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry Button_ExpandAll_Click", ex.Message);
            }

            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Only nodes that have children change state; leaf nodes are skipped. Each node is laid
        /// out before its children are visited.
        /// </summary>
        internal void ExpandOrCollapseAll(System.Windows.Controls.TreeViewItem tvi, bool action)
        {
            if (tvi.HasItems)
            {
                tvi.IsExpanded = action;
                tvi.UpdateLayout();
                foreach (System.Windows.Controls.TreeViewItem atvi in tvi.Items)
                {
                    ExpandOrCollapseAll(atvi, action);
                }
            }
        }

        /// <summary>
        /// Creates a subkey through a dialog, adds the new key to VReg, gives it a default "@"
        /// value, and adds a matching node under the parent's tree node.
        /// </summary>
        private void MI_Add_SubKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegKey ParentKey = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey;
                System.Windows.Controls.TreeViewItem ParentTVI = FindTreeViewKeyTvi(ParentKey);
                if (ParentTVI != null)
                {
                    System.Collections.Generic.List<string> Siblings = GetListOfSiblings(ParentKey, "");
                    // Names already used under the parent key, both subkeys and values, are passed
                    // to the dialog.
                    ZalsaTia.Windows.RegItem ri = new Windows.RegItem("NewKey", true, !ParentKey.IsOverride, ParentKey.IsOverride, Siblings)
                    {
                        ShowInTaskbar = true
                    };
                    _ = ri.ShowDialog();
                    if (ri.IsFinalActionIsOK)
                    {
                        // The new key's path is the parent path plus "\" plus the entered name. It
                        // is an override key if either the parent is one or the dialog selected
                        // override.
                        RepackageMsix.VRegKey NewKey = VReg.M_AddOrReturnKey(ParentKey.FullKeyPath + @"\" + ri.GetName, ParentKey.IsOverride || ri.GetOverride, false);
                        uint datatype = 0;
                        if (ParentKey.IsOverride || ri.GetOverride)
                        {
                            // The override state is also stored as the ParentKeyIsOverrideLocal
                            // flag on the key's default value. MI_ToggleMergeOverride_Click reads
                            // and writes the same flag.
                            datatype |= (uint)RepackageMsix.VREG_VALUETYPES.ParentKeyIsOverrideLocal;
                        }

                        RepackageMsix.VRegItem NewItem = VReg.M_AddOrUpdateItem(NewKey, "@", datatype, StaticClass.Reg_StringToDataArray(""), 4);
                        System.Windows.Controls.TreeViewItem ntvi = new System.Windows.Controls.TreeViewItem
                        {
                            DataContext = NewKey
                        };
                        _ = UpdateTviGraphicsForKey(ntvi);
                        ntvi.PreviewMouseRightButtonDown += PreviewRightMouseDownContainer;
                        // The new key node is appended at the end rather than sorted. It gets a
                        // default-value child so it looks like the nodes built at load time.
                        // Selected and Unselected are not hooked on these new nodes.
                        _ = ParentTVI.Items.Add(ntvi);
                        System.Windows.Controls.TreeViewItem childtvi = CreateTviChild(NewItem);
                        _ = ntvi.Items.Add(childtvi);
                        ParentTVI.UpdateLayout();
                        Registry_Info.Text = "Key " + ri.GetName + " added.";
                    }
                }
            }

            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_Add_Subkey", ex.Message);
            }
        }

        /// <summary>
        /// The dialog starts with value type 1, shown as "SZ" by UpdateTviGraphicsForItem, and
        /// empty string data. The new value node is appended at the end of the parent's items,
        /// after any key nodes.
        /// </summary>
        private void MI_Add_SubItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegKey ParentKey = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey;
                System.Windows.Controls.TreeViewItem ParentTVI = FindTreeViewKeyTvi(ParentKey);
                if (ParentTVI != null)
                {
                    System.Collections.Generic.List<string> Siblings = GetListOfSiblings(ParentKey, "");
                    ZalsaTia.Windows.RegItem ri = new ZalsaTia.Windows.RegItem("NewItem", true, 1, StaticClass.Reg_StringToDataArray(""), Siblings, ParentKey.FullKeyPath)
                    {
                        ShowInTaskbar = true
                    };
                    _ = ri.ShowDialog();
                    if (ri.IsFinalActionIsOK)
                    {
                        // The stored length is taken from the length of the byte array the dialog
                        // returns.
                        RepackageMsix.VRegItem NewItem = VReg.M_AddOrUpdateItem(ParentKey, ri.GetName, ri.GetValueType, ri.Data, (uint)ri.Data.Length);
                        System.Windows.Controls.TreeViewItem childtvi = CreateTviChild(NewItem);
                        _ = ParentTVI.Items.Add(childtvi);
                        ParentTVI.UpdateLayout();
                        Registry_Info.Text = "Item " + ri.GetName + " added.";
                    }
                }
            }

            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_Add_SubItem", ex.Message);
            }
        }

        private void MI_RenameKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegKey Key = ((sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey);
                System.Windows.Controls.TreeViewItem KeyTvi = FindTreeViewKeyTvi(Key);
                RepackageMsix.VRegKey ParentKey = Key.ParentKey;
                // A key without a parent cannot be renamed; in that case nothing happens.
                if (ParentKey != null)
                {
                    System.Collections.Generic.List<string> Siblings = GetListOfSiblings(ParentKey, "");
                    ZalsaTia.Windows.RegItem ri = new ZalsaTia.Windows.RegItem(Key.KeyName, false, false, Key.IsOverride, Siblings)
                    {
                        ShowInTaskbar = true
                    };
                    _ = ri.ShowDialog();
                    if (ri.IsFinalActionIsOK)
                    {
                        // After VReg renames the key, the old key object is taken out of the
                        // parent's SubKeys list. Then all of the parent node's children are
                        // rebuilt from the model.
                        RepackageMsix.VRegKey NewKey = VReg.M_RenameKey(Key, ri.GetName);
                        _ = NewKey.ParentKey.SubKeys.Remove(Key);
                        System.Windows.Controls.TreeViewItem ParentTVI = KeyTvi.Parent as System.Windows.Controls.TreeViewItem;
                        // Clearing and rebuilding discards KeyTvi and its siblings' old nodes.
                        // That is why the new node is looked up again by path before it is
                        // selected.
                        ParentTVI.Items.Clear();
                        RecursiveCreateTreeItems(ParentTVI, NewKey.ParentKey, NewKey.KeyDepth);
                        _ = UpdateTviGraphicsForKey(ParentTVI);
                        ParentTVI.UpdateLayout();
                        _ = FindTreeViewKeyTvi(NewKey).IsSelected = true;
                        Registry_Info.Text = "Key renamed to " + ri.GetName + ".";
                    }
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_RenameKey", ex.Message);
            }
        }

        private void MI_AddExcKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Adds the key's full path to the filter list, writes the configuration, and
                // refreshes the main window's filter list. Any exception is swallowed without
                // logging.
                RepackageMsix.VRegKey KeyToAdd = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey;
                if (KeyToAdd != null)
                {
                    MainConfiguration.RegistryFilters.Add(KeyToAdd.FullKeyPath);
                    // The configuration has just been written, so ConfigurationNeedsSaving is
                    // cleared; NeedToApplyChanges is set so the change is applied later.
                    MainConfiguration.WriteToolConfigurationToRegistry();
                    (System.Windows.Application.Current.MainWindow as MainWindow).ConfigurationNeedsSaving = false;
                    MainConfiguration.NeedToApplyChanges = true;
                    (System.Windows.Application.Current.MainWindow as MainWindow).RegistryFiltersListListView.Items.Refresh();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The tree node is detached before the model is changed. VReg deletes the key with its
        /// subkeys and items from the hive first, while the model still lists them, and the model
        /// is emptied after. The same sequence is repeated for the Delete key in OnKeyUp.
        /// </summary>
        private void MI_RemoveKey_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                // Both tree nodes are looked up before the model changes, because the lookup
                // compares FullKeyPath values stored in the tree.
                RepackageMsix.VRegKey ThisKey = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey;
                System.Windows.Controls.TreeViewItem ThisTVI = FindTreeViewKeyTvi(ThisKey);
                RepackageMsix.VRegKey ParentKey = ThisKey.ParentKey;
                System.Windows.Controls.TreeViewItem ParentTVI = FindTreeViewKeyTvi(ParentKey);
                if (ParentKey != null)
                {
                    ParentTVI.Items.Remove(ThisTVI);
                    RecursiveDeleteTvi(ThisTVI);
                    ThisTVI = null;
                    _ = ParentKey.SubKeys.Remove(ThisKey);
                    VReg.M_DeleteKey(ThisKey);
                    RecursiveDeleteKey(ThisKey);
                    ParentTVI.UpdateLayout();
                    // KeyName can still be read here, because RecursiveDeleteKey only empties the
                    // key's collections.
                    Registry_Info.Text = "Key " + ThisKey.KeyName + " removed.";
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_RemoveKey", ex.Message);
            }
        }

        /// <summary>
        /// Clears the node's descendants post-order, deepest first, so no cleared node still holds
        /// children.
        /// </summary>
        internal void RecursiveDeleteTvi(System.Windows.Controls.TreeViewItem tvi)
        {
            foreach (System.Windows.Controls.TreeViewItem subtvi in tvi.Items)
            {
                RecursiveDeleteTvi(subtvi);
            }
            tvi.Items.Clear();
            tvi = null;
        }

        /// <summary>
        /// Empties subkeys post-order and then clears the key's own SubKeys and SubItems. The key
        /// object itself stays valid but holds nothing.
        /// </summary>
        internal void RecursiveDeleteKey(RepackageMsix.VRegKey key)
        {
            foreach (RepackageMsix.VRegKey subkey in key.SubKeys)
            {
                RecursiveDeleteKey(subkey);
            }
            key.SubKeys.Clear();
            key.SubItems.Clear();
            key = null;
        }

        /// <summary>
        /// Switches a key between override and merge by flipping the ParentKeyIsOverrideLocal flag
        /// on its default value, and refuses switches that would break the nesting rules.
        /// </summary>
        private void MI_ToggleMergeOverride_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegKey ThisKey = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegKey;
                System.Windows.Controls.TreeViewItem ThisTVI = FindTreeViewKeyTvi(ThisKey);
                RepackageMsix.VRegItem DefaultItem = null;
                // An override key may become merge only if its parent is not an override key. A
                // merge key may become override only if every child key is already an override
                // key.
                if (ThisKey.IsOverride)
                {
                    if (ThisKey.ParentKey.IsOverride)
                    {
                        Registry_Info.Text = "Cannot change key from override to merge if parent key is override.";
                        _ = System.Windows.MessageBox.Show(Registry_Info.Text, "SellaLor Registry Editing", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return;
                    }
                }
                else
                {
                    foreach (RepackageMsix.VRegKey child in ThisKey.SubKeys)
                    {
                        if (!child.IsOverride)
                        {
                            Registry_Info.Text = "Cannot change key from merge to override if any child keys are merge.";
                            _ = System.Windows.MessageBox.Show(Registry_Info.Text, "SellaLor Registry Editing", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            return;
                        }
                    }
                }
                // The first value with an empty name or "@" is taken as the key's default value.
                foreach (RepackageMsix.VRegItem item in ThisKey.SubItems)
                {
                    if (item.Name.Length == 0 || item.Name.Equals("@"))
                    {
                        DefaultItem = item;
                        break;
                    }
                }
                if (DefaultItem != null)
                {
                    // The complement of ParentKeyIsOverrideLocal (0x40000) clears only that bit. The
                    // message below reads IsOverride afterwards and so depends on the model
                    // updating it.
                    DefaultItem.DataType = ThisKey.IsOverride ? DefaultItem.DataType & ~(uint)RepackageMsix.VREG_VALUETYPES.ParentKeyIsOverrideLocal : DefaultItem.DataType | (uint)RepackageMsix.VREG_VALUETYPES.ParentKeyIsOverrideLocal;
                    _ = VReg.M_AddOrUpdateItem(ThisKey, "@", DefaultItem.DataType, DefaultItem.Data, DefaultItem.DataLen);
                    _ = UpdateTviGraphicsForKey(ThisTVI);
                    ThisTVI.UpdateLayout();
                    Registry_Info.Text = ThisKey.IsOverride ? "Key " + ThisKey.KeyName + " changed to Override Local." : "Key " + ThisKey.KeyName + " changed to Merge with Local.";
                }
                else
                {
                    // With no default value present, one is created that carries only the override
                    // flag. In this branch the key therefore always ends up as override. The
                    // VRegItem is built locally and only its fields are passed to
                    // M_AddOrUpdateItem.
                    byte[] Data = StaticClass.Reg_StringToDataArray("");
                    RepackageMsix.VRegItem NewItem = new RepackageMsix.VRegItem("@", (uint)RepackageMsix.VREG_VALUETYPES.ParentKeyIsOverrideLocal, Data, (uint)Data.Length, ThisKey);
                    _ = VReg.M_AddOrUpdateItem(ThisKey, "@", NewItem.DataType, NewItem.Data, NewItem.DataLen);
                    _ = UpdateTviGraphicsForKey(ThisTVI);
                    ThisTVI.UpdateLayout();
                    Registry_Info.Text = "Key " + ThisKey.KeyName + " changed to Override Local.";
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_Pelucidity", ex.Message);
            }
        }

        /// <summary>
        /// The parent key's path is the value's full name cut at the last backslash, so "A\B\Val"
        /// gives "A\B". The parent node is then found by that path.
        /// </summary>
        private void MI_EditItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegItem ThisItem = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegItem;
                System.Windows.Controls.TreeViewItem ItemTvi = FindTreeViewItemTvi(ThisItem);
                System.Windows.Controls.TreeViewItem ParentTvi = FindTreeViewKeyTvi(ThisItem.FullValueName.Substring(0, ThisItem.FullValueName.LastIndexOf(@"\")), Tvi_Registry);
                RepackageMsix.VRegKey ParentKey = ParentTvi.DataContext as RepackageMsix.VRegKey;
                if (ItemTvi != null && ParentKey != null)
                {
                    EditItemUtility(ItemTvi, ThisItem, ParentTvi, ParentKey);
                    Registry_Info.Text = "Item " + ThisItem.Name + " Edited.";
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_EditItem", ex.Message);
            }
        }

        /// <summary>
        /// Runs the same edit path as the Edit menu entry, but only when the event's ClickCount is
        /// 1. The parent is found the same way as in MI_EditItem_Click.
        /// </summary>
        private void DC_EditItem(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                if (e.ClickCount == 1)
                {
                    System.Windows.Controls.TreeViewItem ItemTvi = sender as System.Windows.Controls.TreeViewItem;
                    RepackageMsix.VRegItem ThisItem = ItemTvi.DataContext as RepackageMsix.VRegItem;
                    System.Windows.Controls.TreeViewItem ParentTvi = FindTreeViewKeyTvi(ThisItem.FullValueName.Substring(0, ThisItem.FullValueName.LastIndexOf(@"\")), Tvi_Registry);
                    RepackageMsix.VRegKey ParentKey = ParentTvi.DataContext as RepackageMsix.VRegKey;
                    if (ItemTvi != null && ParentKey != null)
                    {
                        EditItemUtility(ItemTvi, ThisItem, ParentTvi, ParentKey);
                        Registry_Info.Text = "Item " + ThisItem.Name + " Edited.";
                    }
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry DC_EditItem", ex.Message);
            }
        }

        /// <summary>
        /// The value's own name is left out of the sibling list. The dialog receives only the low
        /// byte of the type, together with the current data.
        /// </summary>
        private void EditItemUtility(System.Windows.Controls.TreeViewItem tvi_item, RepackageMsix.VRegItem vreg_item, System.Windows.Controls.TreeViewItem tvi_parent, RepackageMsix.VRegKey vregkey_parent)
        {
            System.Collections.Generic.List<string> Siblings = GetListOfSiblings(vregkey_parent, vreg_item.Name);
            ZalsaTia.Windows.RegItem ri = new ZalsaTia.Windows.RegItem(vreg_item.Name, false, vreg_item.DataType & 0xFF, vreg_item.Data, Siblings, vreg_item.FullValueName)
            {
                ShowInTaskbar = true
            };
            _ = ri.ShowDialog();
            if (ri.IsFinalActionIsOK)
            {
                // If the name changed, VReg renames the value and returns a new object. That
                // object then takes the edited type and data, is written back, and is bound to the
                // existing node.
                if (!vreg_item.Name.Equals(ri.GetName))
                {
                    RepackageMsix.VRegItem NewItem = VReg.M_RenameItem(vreg_item, ri.GetName);
                    // The high 16 bits, which hold flags such as ParentKeyIsOverrideLocal, are
                    // kept and the low part comes from the dialog. For example, 0x00040001 edited
                    // to type 4 becomes 0x00040004; bits 8 to 15 are dropped.
                    NewItem.DataType = ri.GetValueType | (vreg_item.DataType & 0xFFFF0000);
                    NewItem.Data = ri.Data;
                    NewItem.DataLen = (uint)ri.Data.Length;
                    _ = VReg.M_AddOrUpdateItem(vregkey_parent, ri.GetName, NewItem.DataType, NewItem.Data, NewItem.DataLen);
                    tvi_item.DataContext = NewItem;
                    _ = UpdateTviGraphicsForItem(tvi_item);
                    tvi_item.UpdateLayout();
                    // The parent key's header is rebuilt as well, so its highlight and DACL text
                    // reflect the current state.
                    _ = UpdateTviGraphicsForKey(tvi_parent);
                    tvi_parent.UpdateLayout();
                    tvi_item.IsSelected = true;
                }
                else
                {
                    // If the name is unchanged, the value is updated in place and only its own
                    // header is rebuilt.
                    vreg_item.Name = ri.GetName;
                    vreg_item.DataType = ri.GetValueType | (vreg_item.DataType & 0xFFFF0000);
                    vreg_item.Data = ri.Data;
                    vreg_item.DataLen = (uint)ri.Data.Length;
                    _ = VReg.M_AddOrUpdateItem(vregkey_parent, ri.GetName, vreg_item.DataType, vreg_item.Data, vreg_item.DataLen);
                    _ = UpdateTviGraphicsForItem(tvi_item);
                    tvi_item.UpdateLayout();
                }
            }
        }

        private void MI_RenameItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegItem Item = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegItem;
                System.Windows.Controls.TreeViewItem ItemTvi = FindTreeViewItemTvi(Item);
                System.Windows.Controls.TreeViewItem ParentTvi = FindTreeViewKeyTvi(Item.FullValueName.Substring(0, Item.FullValueName.LastIndexOf(@"\")), Tvi_Registry);
                RepackageMsix.VRegKey ParentKey = ParentTvi.DataContext as RepackageMsix.VRegKey;
                if (ItemTvi != null && ParentKey != null)
                {
                    System.Collections.Generic.List<string> Siblings = GetListOfSiblings(ParentKey, ItemTvi.Name);
                    // Here the full DataType is passed to the dialog, not only its low byte as in
                    // EditItemUtility.
                    ZalsaTia.Windows.RegItem ri = new ZalsaTia.Windows.RegItem(Item.Name, false, Item.DataType, Item.Data, Siblings, Item.FullValueName)
                    {
                        ShowInTaskbar = true
                    };
                    _ = ri.ShowDialog();
                    if (ri.IsFinalActionIsOK)
                    {
                        // Only the name changes here. The type and data remain as M_RenameItem
                        // returns them.
                        RepackageMsix.VRegItem NewItem = VReg.M_RenameItem(Item, ri.GetName);
                        ItemTvi.DataContext = NewItem;
                        _ = UpdateTviGraphicsForItem(ItemTvi);
                        ItemTvi.UpdateLayout();
                        _ = UpdateTviGraphicsForKey(ParentTvi);
                        ParentTvi.UpdateLayout();
                        _ = FindTreeViewItemTvi(NewItem).IsSelected = true;
                    }
                    Registry_Info.Text = "Item renamed to " + ri.GetName + ".";
                }
            }

            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_RenameItem", ex.Message);
            }
        }

        /// <summary>
        /// Adds the value's full name to the filter list, then saves and refreshes exactly as
        /// MI_AddExcKey_Click does. Default and unnamed values are rejected again here even though
        /// the menu already hides the entry for them.
        /// </summary>
        private void MI_AddExcItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegItem ThisItem = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegItem;
                if (ThisItem.Name.Length > 0 && !ThisItem.Name.Equals("@"))
                {
                    MainConfiguration.RegistryFilters.Add(ThisItem.FullValueName);
                    MainConfiguration.WriteToolConfigurationToRegistry();
                    (System.Windows.Application.Current.MainWindow as MainWindow).ConfigurationNeedsSaving = false;
                    MainConfiguration.NeedToApplyChanges = true;
                    (System.Windows.Application.Current.MainWindow as MainWindow).RegistryFiltersListListView.Items.Refresh();
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// The value is removed from the tree, then from the parent's SubItems, then deleted
        /// through VReg. The default value is never removed.
        /// </summary>
        private void MI_RemoveItem_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            try
            {
                RepackageMsix.VRegItem ThisItem = (sender as System.Windows.Controls.MenuItem).DataContext as RepackageMsix.VRegItem;
                if (ThisItem.Name.Length > 0 && !ThisItem.Name.Equals("@"))
                {
                    System.Windows.Controls.TreeViewItem ItemTvi = FindTreeViewItemTvi(ThisItem);
                    System.Windows.Controls.TreeViewItem ParentTvi = FindTreeViewKeyTvi(ThisItem.FullValueName.Substring(0, ThisItem.FullValueName.LastIndexOf(@"\")), Tvi_Registry);
                    RepackageMsix.VRegKey ParentKey = ParentTvi.DataContext as RepackageMsix.VRegKey;
                    if (ItemTvi != null && ParentKey != null)
                    {
                        ParentTvi.Items.Remove(ItemTvi);
                        _ = ParentKey.SubItems.Remove(ThisItem);
                        VReg.M_DeleteItem(ThisItem);
                        ParentTvi.UpdateLayout();
                        Registry_Info.Text = "Item " + ThisItem.Name + " removed.";
                    }
                }
                else
                {
                    Registry_Info.Text = "Note: You cannot remove the default value of a registry key.";
                }
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry MI_RemoveItem", ex.Message);
            }
        }

        /// <summary>
        /// Handles Delete for whichever node is selected, using the same rules and order of steps
        /// as the Remove menu entries. e.Handled is set only when something was removed.
        /// </summary>
        private void OnKeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Delete)
            {
                try
                {
                    // The tree's items are TreeViewItems themselves, so SelectedItem is the node
                    // and not its data.
                    System.Windows.Controls.TreeViewItem ThisTVI = TV_ViewVirtualRegistry.SelectedItem as System.Windows.Controls.TreeViewItem;
                    object thisobject = ThisTVI.DataContext;
                    if (thisobject.GetType() == typeof(RepackageMsix.VRegKey))
                    {
                        RepackageMsix.VRegKey ThisKey = thisobject as RepackageMsix.VRegKey;
                        RepackageMsix.VRegKey ParentKey = ThisKey.ParentKey;
                        System.Windows.Controls.TreeViewItem ParentTVI = FindTreeViewKeyTvi(ParentKey);
                        // The depth limit matches the context menu, so keys at depth 2 or less
                        // cannot be deleted with the keyboard either.
                        if (ParentKey != null && ThisKey.KeyDepth > 2)
                        {
                            ParentTVI.Items.Remove(ThisTVI);
                            RecursiveDeleteTvi(ThisTVI);
                            ThisTVI = null;
                            _ = ParentKey.SubKeys.Remove(ThisKey);
                            VReg.M_DeleteKey(ThisKey);
                            RecursiveDeleteKey(ThisKey);
                            e.Handled = true;
                            ParentTVI.UpdateLayout();
                            Registry_Info.Text = "Key " + ThisKey.KeyName + " removed.";
                        }
                    }
                    if (thisobject.GetType() == typeof(RepackageMsix.VRegItem))
                    {
                        RepackageMsix.VRegItem ThisItem = thisobject as RepackageMsix.VRegItem;
                        if (ThisItem.Name.Length > 0 && !ThisItem.Name.Equals("@"))
                        {
                            System.Windows.Controls.TreeViewItem ItemTvi = FindTreeViewItemTvi(ThisItem);
                            System.Windows.Controls.TreeViewItem ParentTvi = FindTreeViewKeyTvi(ThisItem.FullValueName.Substring(0, ThisItem.FullValueName.LastIndexOf(@"\")), Tvi_Registry);
                            RepackageMsix.VRegKey ParentKey = ParentTvi.DataContext as RepackageMsix.VRegKey;
                            if (ItemTvi != null && ParentKey != null)
                            {
                                ParentTvi.Items.Remove(ItemTvi);
                                _ = ParentKey.SubItems.Remove(ThisItem);
                                VReg.M_DeleteItem(ThisItem);
                                ParentTvi.UpdateLayout();
                                Registry_Info.Text = "Item " + ThisItem.Name + " removed.";
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            Registry_Info.Text = "Note: You cannot remove the default value of a registry key.";
                        }
                    }
                }

                catch (System.Exception ex)
                {
                    ZalsaTia_PROVIDER.EventWriteOtherError("Error in File/Folder removal: ", ex.Message);
                }
            }
        }

        /// <summary>
        /// Name comparison is exact and case-sensitive, and duplicates are kept. Passing "" leaves
        /// out only entries whose name is empty.
        /// </summary>
        internal System.Collections.Generic.List<string> GetListOfSiblings(RepackageMsix.VRegKey key, string DontIncludeMe)
        {
            System.Collections.Generic.List<string> Returns = new System.Collections.Generic.List<string>();
            foreach (RepackageMsix.VRegKey skey in key.SubKeys)
            {
                if (!skey.KeyName.Equals(DontIncludeMe))
                {
                    Returns.Add(skey.KeyName);
                }
            }
            foreach (RepackageMsix.VRegItem sitem in key.SubItems)
            {
                if (!sitem.Name.Equals(DontIncludeMe))
                {
                    Returns.Add(sitem.Name);
                }
            }
            return Returns;
        }

        internal System.Windows.Controls.TreeViewItem FindTreeViewKeyTvi(RepackageMsix.VRegKey key)
        {
            return FindTreeViewKeyTvi(key.FullKeyPath, Tvi_Registry);
        }

        /// <summary>
        /// Descends only into keys whose FullKeyPath is a prefix of the target, returning as soon
        /// as the path matches exactly. FromHere itself is never compared, so the root's own key is
        /// not found. A prefix like "A\B" also enters "A\BC"; when that branch returns null, the
        /// scan continues with the next siblings.
        /// </summary>
        internal System.Windows.Controls.TreeViewItem FindTreeViewKeyTvi(string FullName, System.Windows.Controls.TreeViewItem FromHere)
        {
            System.Windows.Controls.TreeViewItem ReturnTvi = null;
            foreach (System.Windows.Controls.TreeViewItem tvi in FromHere.Items)
            {
                if (tvi.DataContext is RepackageMsix.VRegKey key)
                {
                    if (FullName.Equals(key.FullKeyPath))
                    {
                        return tvi;
                    }

                    if (FullName.StartsWith(key.FullKeyPath))
                    {
                        ReturnTvi = FindTreeViewKeyTvi(FullName, tvi);
                        if (ReturnTvi != null)
                        {
                            return ReturnTvi;
                        }
                    }
                }
            }
            return ReturnTvi;
        }

        internal System.Windows.Controls.TreeViewItem FindTreeViewItemTvi(RepackageMsix.VRegItem item)
        {
            return FindTreeViewItemTvi(item.FullValueName, Tvi_Registry);
        }

        /// <summary>
        /// Value nodes are compared by exact full name, and key nodes are entered when their path
        /// is a prefix of the value's name. The root itself is skipped, just as in the key lookup.
        /// </summary>
        internal System.Windows.Controls.TreeViewItem FindTreeViewItemTvi(string FullValueName, System.Windows.Controls.TreeViewItem FromHere)
        {
            System.Windows.Controls.TreeViewItem ReturnTvi = null;
            foreach (System.Windows.Controls.TreeViewItem tvi in FromHere.Items)
            {
                if (tvi.DataContext.GetType() == typeof(RepackageMsix.VRegItem))
                {
                    RepackageMsix.VRegItem item = tvi.DataContext as RepackageMsix.VRegItem;
                    if (item != null)
                    {
                        if (item.FullValueName.Equals(FullValueName))
                        {
                            return tvi;
                        }
                    }
                }
                else if (tvi.DataContext.GetType() == typeof(RepackageMsix.VRegKey))
                {
                    RepackageMsix.VRegKey key = tvi.DataContext as RepackageMsix.VRegKey;
                    if (key != null)
                    {
                        if (FullValueName.StartsWith(key.FullKeyPath))
                        {
                            ReturnTvi = FindTreeViewItemTvi(FullValueName, tvi);
                            if (ReturnTvi != null)
                            {
                                return ReturnTvi;
                            }
                        }
                    }
                }
            }
            return ReturnTvi;
        }

        /// <summary>
        /// All three size handlers end up in TV_ViewVirtualRegistry_SizeChanged.
        /// </summary>
        private void UserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            Grid_Left_SizeChanged(sender, e);
        }

        private void Grid_Left_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            TV_ViewVirtualRegistry_SizeChanged(sender, e);
        }

        private void TV_ViewVirtualRegistry_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            try
            {
                // The tree is sized from its grandparent grid. 61 and 8 are subtracted only when
                // the size is larger than them, so a 300 by 500 grid gives 239 by 492 and a height
                // of 40 stays 40. A parent that is not a Grid makes the cast null, and the
                // resulting exception is logged.
                double h = ((TV_ViewVirtualRegistry.Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).ActualHeight;
                double w = ((TV_ViewVirtualRegistry.Parent as System.Windows.Controls.Grid).Parent as System.Windows.Controls.Grid).ActualWidth;
                if (h > 61)
                {
                    h -= 61;
                }

                if (w > 8)
                {
                    w -= 8;
                }

                TV_ViewVirtualRegistry.Height = h;
                TV_ViewVirtualRegistry.Width = w;
            }
            catch (System.Exception ex)
            {
                ZalsaTia_PROVIDER.EventWriteOtherError("SellaLor Registry SizeChanged", ex.Message);
            }
        }

        /// <summary>
        /// Enter searches forward; Shift+Enter searches backward.
        /// </summary>
        private void FilterInput_KeyUp(object sender, System.Windows.Input.KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
                {
                    FindNow(-1);
                }
                else
                {
                    FindNow(1);
                }
            }
        }

        private void FilterFindButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if ((System.Windows.Input.Keyboard.Modifiers & System.Windows.Input.ModifierKeys.Shift) == System.Windows.Input.ModifierKeys.Shift)
            {
                FindNow(-1);
            }
            else
            {
                FindNow(1);
            }
        }

        /// <summary>
        /// A changed search text starts a new search that rebuilds and counts every header. The
        /// same text only steps to the next or previous match.
        /// </summary>
        private void FindNow(int PlusMinus)
        {
            System.Windows.Input.Mouse.OverrideCursor = System.Windows.Input.Cursors.Wait;
            try
            {
                if (!Highlight_String.Equals(FilterInput.Text))
                {
                    Highlight_String = FilterInput.Text;
                    // The checkbox states are read only here. Changing an option while keeping the
                    // same text steps through the old results instead of searching again.
                    Highlight_FullPath = (bool)CM_Path.IsChecked;
                    Highlight_KeyNames = (bool)CM_KeyName.IsChecked;
                    Highlight_ValueNames = (bool)CM_ValName.IsChecked;
                    Highlight_Values = (bool)CM_ValData.IsChecked;
                    Highlight_MatchCase = (bool)CM_MatchCase.IsChecked;
                    Highlight_NumFound = RecursiveApplySearch(Tvi_Registry);
                    ExpandFoundItems(Tvi_Registry);
                    Highlight_JumpedToNum = -1;
                    if (PlusMinus > 0)
                    {
                        JumpToFoundItem(1);
                    }
                    else
                    {
                        // A new backward search starts at the last match.
                        JumpToFoundItem(Highlight_NumFound);
                    }
                }
                else
                {
                    // Stepping wraps at both ends. With 5 matches, stepping forward from 5 gives 5
                    // + 1 - 5 = 1, and stepping back from 1 gives 5 - 1 + 1 = 5.
                    int jump = Highlight_JumpedToNum;
                    if (PlusMinus > 0)
                    {
                        if (Highlight_NumFound >= Highlight_JumpedToNum + PlusMinus)
                        {
                            jump = Highlight_JumpedToNum + PlusMinus;
                        }
                        else
                        {
                            jump = Highlight_JumpedToNum + PlusMinus - Highlight_NumFound;
                        }
                    }
                    else if (PlusMinus < 0)
                    {
                        if (Highlight_JumpedToNum + PlusMinus > 0)
                        {
                            jump = Highlight_JumpedToNum + PlusMinus;
                        }
                        else
                        {
                            jump = Highlight_NumFound + PlusMinus + Highlight_JumpedToNum;
                        }
                    }
                    Highlight_JumpedToNum = jump;
                    JumpToFoundItem(jump);
                }
                // With one match the text is fixed; otherwise it shows the position and the total.
                // The results line is visible only while the input has text.
                if (Highlight_NumFound == 1)
                {
                    FilterResults.Text = "1 of 1 matched items.";
                }
                else if (Highlight_NumFound > 0)
                {
                    FilterResults.Text = Highlight_JumpedToNum.ToString() + " of " + Highlight_NumFound.ToString() + " matched items.";
                }
                else if (Highlight_String.Length > 0)
                {
                    FilterResults.Text = "0 matched items.";
                }
                else
                {
                    FilterResults.Text = "";
                }
                if (FilterInput.Text.Length > 0)
                {
                    FilterResults.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    FilterResults.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch
            {
            }

            System.Windows.Input.Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Rebuilds every header below tvi in pre-order and counts those that report a match. Each
        /// node counts once, however many of its fields matched.
        /// </summary>
        internal int RecursiveApplySearch(System.Windows.Controls.TreeViewItem tvi)
        {
            int FoundCount = 0;
            if (tvi.DataContext.GetType() == typeof(RepackageMsix.VRegKey))
            {
                if (UpdateTviGraphicsForKey(tvi))
                {
                    FoundCount++;
                }

                foreach (System.Windows.Controls.TreeViewItem subtvi in tvi.Items)
                {
                    FoundCount += RecursiveApplySearch(subtvi);
                }
            }
            else
            {
                if (UpdateTviGraphicsForItem(tvi))
                {
                    FoundCount++;
                }
            }

            return FoundCount;
        }

        /// <summary>
        /// Expands the ancestors of every highlighted node, so that each match can be seen.
        /// </summary>
        internal void ExpandFoundItems(System.Windows.Controls.TreeViewItem tvi)
        {
            if (tvi != null)
            {
                if (TestThisTVIForHighlight(tvi))
                {
                    ExpandAncestors(tvi);
                }

                if (tvi.DataContext != null && tvi.DataContext.GetType() == typeof(RepackageMsix.VRegKey))
                {
                    foreach (System.Windows.Controls.TreeViewItem subtvi in tvi.Items)
                    {
                        ExpandFoundItems(subtvi);
                    }
                }
            }
        }

        /// <summary>
        /// A node is a match when any TextBlock in its header has a background that is neither null
        /// nor Transparent. This reads back the result of the last header build.
        /// </summary>
        internal bool TestThisTVIForHighlight(System.Windows.Controls.TreeViewItem tvi)
        {
            foreach (System.Windows.UIElement element in (tvi.Header as System.Windows.Controls.StackPanel).Children)
            {
                if (element.GetType() == typeof(System.Windows.Controls.TextBlock))
                {
                    System.Windows.Controls.TextBlock etb = element as System.Windows.Controls.TextBlock;
                    if (etb.Background != null)
                    {
                        if (etb.Background.Equals(System.Windows.Media.Brushes.Transparent))
                        {
                            ;
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Climbs the Parent chain and stops at the first parent that is not a TreeViewItem, which
        /// is the TreeView itself.
        /// </summary>
        internal void ExpandAncestors(System.Windows.Controls.TreeViewItem tvi)
        {
            if (tvi != null)
            {
                if ((tvi.Parent != null) && (tvi.Parent.GetType() == typeof(System.Windows.Controls.TreeViewItem)))
                {
                    System.Windows.Controls.TreeViewItem pitem = (System.Windows.Controls.TreeViewItem)tvi.Parent;
                    if (!pitem.IsExpanded)
                    {
                        pitem.IsExpanded = true;
                    }

                    ExpandAncestors(pitem);
                }
            }
        }

        /// <summary>
        /// A position past the end wraps to 1. With no matches, nothing is selected and JumpedToNum
        /// keeps its value. A request for 0 walks the tree without selecting anything and sets
        /// JumpedToNum to 0.
        /// </summary>
        internal void JumpToFoundItem(int founditem)
        {
            if (founditem > Highlight_NumFound)
            {
                founditem = 1;
            }

            if (founditem <= Highlight_NumFound)
            {
                _ = JumpToFind(Tvi_Registry, founditem, 0);
                Highlight_JumpedToNum = founditem;
            }
        }

        /// <summary>
        /// Walks in the same pre-order as RecursiveApplySearch, so position n is the n-th match
        /// counted there. After the selection it keeps counting through the remaining nodes but
        /// selects nothing more.
        /// </summary>
        internal int JumpToFind(System.Windows.Controls.TreeViewItem tvi, int jumpto, int on)
        {
            if (TestThisTVIForHighlight(tvi))
            {
                on++;
                if (jumpto == on)
                {
                    tvi.IsSelected = true;
                    tvi.BringIntoView();
                    return on;
                }
            }
            if (tvi.DataContext.GetType() == typeof(RepackageMsix.VRegKey))
            {
                foreach (System.Windows.Controls.TreeViewItem subtvi in tvi.Items)
                {
                    on = JumpToFind(subtvi, jumpto, on);
                }
            }
            return on;
        }

        /// <summary>
        /// A null or empty s1 never matches. Without MatchCase, both strings are upper-cased before
        /// the Contains test.
        /// </summary>
        private bool CompareStrings4Contains(string s1, string s2, bool MatchCase)
        {
            if (s1 != null && s1.Length > 0)
            {
                if (MatchCase)
                {
                    if (s1.Contains(s2))
                    {
                        return true;
                    }
                }
                else if (s1.ToUpper().Contains(s2.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }
    }
}

#pragma warning restore 1591
