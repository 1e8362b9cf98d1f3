/*
 * Edits a list of legacy registry fixup entries and an optional Java blocker version. Each
 * RegLegacyItem holds a type, hive, pattern and access, along with caption dictionaries that list
 * the choices a view can offer. The control binds FilterList to ConfigItems, which is a plain
 * list, so adding or clearing items is followed by resetting ItemsSource and refreshing the
 * default collection view before the list shows the change. The major, minor and update version
 * strings are parsed into integers and echoed into their text boxes, and text that doesn't convert
 * is ignored. Outside callers use SetEnablements and SetJavablockVisibility to switch parts of the
 * control on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Documents;
using PsfJson;
using RepackageMsix;
using RepackageMsix.Statics;
using SWC = System.Windows.Controls;
using SWCD = System.Windows.Controls.Primitives;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// One fixup entry as edited in a list row. The constructor's defaults are ModifyKeyAccess,
    /// HKCU, pattern ".*" and Full2MaxAllowed.
    /// </summary>
    public class RegLegacyItem
    {
        private JConfig_FixupConfig_RegLegacyFixups_Types _type;
        public JConfig_FixupConfig_RegLegacyFixups_Types type
        {
            get => _type;
            set
            {
                _type = value;
                // Only the type setter applies this rule; setting access later can still move a
                // FakeDelete item away from NotAllowed.
                if (_type == JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete)
                {
                    // Choosing FakeDelete forces access to NotAllowed through the backing field, so
                    // the access setter is bypassed. Other types leave access as it was.
                    _access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.NotAllowed;
                }
            }
        }
        /// <summary>
        /// Maps each type to the caption shown for it, so HKLM2HKCU is captioned "Hklm2Hkcu". Every
        /// instance builds its own copy of this dictionary.
        /// </summary>
        public Dictionary<JConfig_FixupConfig_RegLegacyFixups_Types, String> TypeEnumsWithCaptions { get; } = new Dictionary<JConfig_FixupConfig_RegLegacyFixups_Types, String>
        {
            { JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess, "ModifyKeyAccess" },
            { JConfig_FixupConfig_RegLegacyFixups_Types.FakeDelete, "FakeDelete" },
            { JConfig_FixupConfig_RegLegacyFixups_Types.DeletionMarker, "DeletionMarker" },
            { JConfig_FixupConfig_RegLegacyFixups_Types.HKLM2HKCU, "Hklm2Hkcu" },
        };

        private JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives _hive;
        public JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives hive { get => _hive; set => _hive = value; }
        public Dictionary<JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives, String> HiveEnumsWithCaptions { get; } = new Dictionary<JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives, String>
        {
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU, "HKCU" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM, "HKLM" },
        };


        public String pattern { get; set; }

        private JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses _access;
        public JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses access { get => _access; set => _access = value; }
        /// <summary>
        /// NotAllowed is captioned "Not applicable"; it is the access that FakeDelete forces and
        /// that new filter rows start with.
        /// </summary>
        public Dictionary<JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses, String> AccessEnumsWithCaptions { get; } = new Dictionary<JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses, String>
        {
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2RW, "Full2RW" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2R, "Full2R" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2MaxAllowed, "Full2MaxAllowed" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.RW2R, "RW2R" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.RW2MaxAllowed, "RW2MaxAllowed" },
            { JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.NotAllowed, "Not applicable" },
        };

        public RegLegacyItem()
        {
            // Type is set before access. ModifyKeyAccess forces nothing, so access ends as
            // Full2MaxAllowed.
            this.type = JConfig_FixupConfig_RegLegacyFixups_Types.ModifyKeyAccess;
            this.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKCU;
            this.pattern = ".*";
            this.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.Full2MaxAllowed;
        }
    }
    /// <summary>
    /// Interaction logic for UCForRegLegacy.xaml
    /// </summary>
    public partial class UCForRegLegacy : UserControl
    {
        private List<RegLegacyItem> _ConfigItems = new List<RegLegacyItem>();
        public List<RegLegacyItem> ConfigItems { get => _ConfigItems; set => _ConfigItems = value; }

        /// <summary>
        /// These public fields hold the parsed numbers that the string properties below read and
        /// write. Writing a field directly does not update the text boxes.
        /// </summary>
        public Int32 _MajorVersion = 0;
        public Int32 _MinorVersion = 0;
        public Int32 _UpdateVersion = 0;

        public String MajorVersion
        {
            get => _MajorVersion.ToString();
            set
            {
                try
                {
                    // Convert.ToInt32 throws on text such as "1.5" or "abc", or on values outside
                    // the Int32 range; the catch then keeps the previous number and box text. A
                    // null value converts to 0.
                    Int32 x = System.Convert.ToInt32(value);
                    _MajorVersion = x;
                    JavaBlock_MajorVersion.Text = x.ToString();
                }
                catch
                {

                }
            }
        }

        public String MinorVersion
        {
            get => _MinorVersion.ToString();
            set
            {
                try
                {
                    // Same parse-and-echo as MajorVersion, so text that fails to convert leaves
                    // the minor number unchanged.
                    Int32 x = System.Convert.ToInt32(value);
                    _MinorVersion = x;
                    JavaBlock_MinorVersion.Text = x.ToString();
                }
                catch
                {

                }
            }
        }

        public String UpdateVersion
        {
            get => _UpdateVersion.ToString();
            set
            {
                try
                {
                    // Same parse-and-echo as MajorVersion, so text that fails to convert leaves
                    // the update number unchanged.
                    Int32 x = System.Convert.ToInt32(value);
                    _UpdateVersion = x;
                    JavaBlock_UpdateVersion.Text = x.ToString();
                }
                catch
                {

                }
            }
        }


        public UCForRegLegacy()
        {
            InitializeComponent();

            // Binds the list instance itself. List<T> raises no change notifications, so later Add
            // or Clear calls need the refresh steps used by the button handlers.
            this.FilterList.ItemsSource = ConfigItems;

            // The Java blocker area starts collapsed and its checkbox unchecked, so the two agree.
            SetJavablockVisibility(false);

            this.EnableJavaBlocker.IsChecked = new Nullable<bool>(false);




        }

        public void SetEnablements(Boolean endis) // External
        {
            // true enables and shows the add button, the clear button and the list. false disables
            // them and collapses the list so it takes no space.
            if (endis == true)
            {
                this.AddFilterButton.IsEnabled = true;
                this.ClearAllFiltersButton.IsEnabled = true;
                this.FilterList.IsEnabled = true;
                this.FilterList.Visibility = Visibility.Visible;
            }
            else
            {
                this.AddFilterButton.IsEnabled = false;
                this.ClearAllFiltersButton.IsEnabled = false;
                this.FilterList.IsEnabled = false;
                this.FilterList.Visibility = Visibility.Collapsed;
            }
        }


        public void SetJavablockVisibility(Boolean endis) // External
        {
            if (endis == true)
            {
                this.JavaBlockerGrid.Visibility = Visibility.Visible;

            }
            else
            {
                this.JavaBlockerGrid.Visibility = Visibility.Collapsed;
            }
        }


        public void ViewRefresh()
        {
            // Refreshing the default view makes the bound list re-read ConfigItems. The null check
            // skips the refresh when no view is returned.
            System.ComponentModel.ICollectionView view = System.Windows.Data.CollectionViewSource.GetDefaultView(ConfigItems);
            view?.Refresh();
        }

        // Add item button
        private void AddFilterButton_Click(object sender, RoutedEventArgs e)
        {
            RegLegacyItem ri = new RegLegacyItem();
            // New rows start as HKLM2HKCU from HKLM with access NotAllowed and an empty pattern.
            // Access is set explicitly here because only FakeDelete would force it.
            ri.type = JConfig_FixupConfig_RegLegacyFixups_Types.HKLM2HKCU;
            ri.hive = JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives.HKLM;
            ri.access = JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses.NotAllowed;
            ri.pattern = "";
            ConfigItems.Add(ri);
            FilterList.ItemsSource = ConfigItems;
            // Selects the newly added last row. With three items before the add, Count becomes 4
            // and index 3 is selected.
            FilterList.SelectedIndex = _ConfigItems.Count - 1;
            this.ViewRefresh();
        }

        // Clear items button
        private void ClearAllFiltersButton_Click(object sender, RoutedEventArgs e)
        {
            // Clears the same list instance so the binding still points at it. Items.Refresh then
            // redraws the now empty list.
            _ConfigItems.Clear();
            FilterList.ItemsSource = ConfigItems;
            FilterList.Items.Refresh();
            this.ViewRefresh();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Every text change marks the box as holding a good or a bad regular expression.
            if (StaticClass.IsValidRegEx(tb.Text) == true)
            {
                StaticClass.SetUI_GoodRegEx(tb);
            }
            else
            {
                StaticClass.SetUI_BadRegEx(tb);
            }
        }

        private void Grid_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double newHeight = e.NewSize.Height;
            double newWidth = e.NewSize.Width;
            if (newWidth > 5) newWidth = newWidth - 0;
            // The list takes the grid's new width, so a grid 300 wide gives a list 300 wide.
            this.FilterList.Width = newWidth;
        }

        // Triggers on SelectChanged event from the in-Combobox
        private void RuleType_ComboType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Redraws the rows so a type change shows at once, including the access forced to
            // NotAllowed when FakeDelete is chosen.
            this.FilterList.Items.Refresh();
        }

        private void EnableJavaBlocker_Check(object sender, RoutedEventArgs e)
        {
            // Checking the box shows the Java blocker area, the same as
            // SetJavablockVisibility(true).
            this.JavaBlockerGrid.Visibility = Visibility.Visible;
        }

        private void EnableJavaBlocker_Uncheck(object sender, RoutedEventArgs e)
        {
            // Unchecking the box collapses the Java blocker area, the same as
            // SetJavablockVisibility(false).
            this.JavaBlockerGrid.Visibility = Visibility.Collapsed;
        }
    }
}
