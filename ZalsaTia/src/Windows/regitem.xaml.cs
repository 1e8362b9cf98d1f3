/*
 * Dialog for entering a registry key name, or a registry value's name, type and data, and for
 * turning the edited text back into bytes. One constructor sets up key mode, with a name and an
 * Override checkbox. The other sets up value mode, where the type decides how defaultData is
 * rendered as text and whether that text is editable. OK runs VerifyResults, which rejects names
 * in the disallowed list and re-encodes the text into Data according to the selected type. The
 * window closes on OK only when that check passes, and callers read the getters and Data
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using RepackageMsix.Statics;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for RegItem.xaml
    /// </summary>
    public partial class RegItem : Window
    {
        /// <summary>
        /// True only after OK passed VerifyResults; Cancel, or closing the window any other way,
        /// leaves it false.
        /// </summary>
        public bool IsFinalActionIsOK // Did the user say OK or Cancel
        {
            get { return _FinalActionIsOK; }
        }
        public string GetName
        {
            get { return Name_TextBox.Text; }
        }
        public byte[] Data { get; set; }
        /// <summary>
        /// Returns the combo's selected index as the value type, so the item order must follow the
        /// type numbers. With nothing selected, -1 becomes 4294967295.
        /// </summary>
        public uint GetValueType
        {
            get { return (uint)Type_Combobox.SelectedIndex; }
        }
        public bool GetOverride
        {
            get
            {
                // An indeterminate (null) checkbox reads as false.
                if (Override_CheckBox.IsChecked.GetValueOrDefault()) { return true; } else { return false; }
            }
        }
        /// <summary>
        /// Names that are already taken; VerifyResults rejects an exact, case-sensitive match.
        /// </summary>
        private List<string> _DisallowedList = new List<string>();
        bool _ValueIsEditable;
        bool _FinalActionIsOK;

        /// <summary>
        /// Border styles used by VerifyResults: maroon and wide for a rejected field, black and
        /// thin once the field is reset.
        /// </summary>
        SolidColorBrush BorderBad = new SolidColorBrush(Colors.Maroon);
        SolidColorBrush BorderOK = new SolidColorBrush(Colors.Black);
        Thickness BorderWide = new Thickness(5, 2, 5, 2);
        Thickness BorderThin = new Thickness(1);


        // creating or renaming a key
        public RegItem(string name, bool isNew, bool allowOverride, bool overrideDefault, List<string> disallowedList)
        {
            InitializeComponent();

            if (isNew)
            {
                Title = "ZalsaTia: New Registry Key";
            }
            else
            {
                Title = "ZalsaTia: Rename Registry Key";
            }

            // Key mode shows only the name and the Override checkbox; the type and value fields
            // are hidden.
            Override_Label.Visibility = Visibility.Visible;
            Override_CheckBox.Visibility = Visibility.Visible;
            Type_Label.Visibility = Visibility.Hidden;
            Type_Combobox.Visibility = Visibility.Hidden;
            Value_Label.Visibility = Visibility.Hidden;
            Value_TextBox.Visibility = Visibility.Hidden;

            Name_TextBox.Text = name;
            Override_CheckBox.IsChecked = overrideDefault;

            if (allowOverride)
            {
                Override_CheckBox.IsEnabled = true;
                TopNotice.Text = "Edit the registry key name set the Merge/Override setting.";
                

            }
            else
            {
                TopNotice.Text = "Edit the registry key name.";
                // When the override may not change, the box still shows overrideDefault but is
                // disabled, with a tooltip saying why.
                Override_CheckBox.IsEnabled = false;
                Override_CheckBox.ToolTip = "You cannot change Override setting because the parent key is Override.";
            }

            _DisallowedList = disallowedList;
            // There is no value in key mode, so VerifyResults checks only the name and Data stays
            // null.
            _ValueIsEditable = false;
            Data = null;
        }

        // this instance is for creating new items and editing existing (hence defaultType and defaultData)
        public RegItem(string name, bool isNew, uint defaultType, byte[] defaultData, List<string> disallowedList, string relevantItemName)
        {
            InitializeComponent();

            if (isNew)
            {
                Title = "ZalsaTia: New Registry Item under key " + relevantItemName;
                TopNotice.Text = "Edit the registry item name, set the value type, and set the value data.";
            }
            else
            {
                Title = "ZalsaTia: Edit Registry Item " + relevantItemName;
                TopNotice.Text = "Edit the registry item name, set the value type, and set the value data.";
            }

            Override_Label.Visibility = Visibility.Hidden;
            Override_CheckBox.Visibility = Visibility.Hidden;
            Type_Label.Visibility = Visibility.Visible;
            Type_Combobox.Visibility = Visibility.Visible;
            Value_Label.Visibility = Visibility.Visible;
            Value_TextBox.Visibility = Visibility.Visible;

            Name_TextBox.Text = name;
            // The low byte of the type is used as the combo index, so a defaultType of 11 selects
            // item 11.
            Type_Combobox.SelectedIndex = (int)(defaultType & 0xff);
            // The full type picks how defaultData is shown: 0 to 2 as a string, 7 as multiple
            // lines, 4 and 11 as decimal numbers, and 3 as a binary text form. Any other type is
            // shown as a notice and locked.
            switch (defaultType)
            {
                case 0:
                case 1:
                case 2:
                    Value_TextBox.Text = StaticClass.Reg_DataArrayToString(defaultData);
                    _ValueIsEditable = true;
                    break;
                case 7:
                    Value_TextBox.Text = StaticClass.Reg_DataArrayToMultiString(defaultData);
                    _ValueIsEditable = true;
                    // Multi-line entry gets a taller window and a taller value box that accepts
                    // Return.
                    Height = 260; // make it non-fixed
                    Value_TextBox.Height = 96; // for multi value
                    Value_TextBox.AcceptsReturn = true;
                    Value_TextBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;
                    TopNotice.Text = TopNotice.Text + "Use Multiple lines in value data.";
                    break;
                case 4:
                    Value_TextBox.Text = StaticClass.Reg_DataArrayToDword(defaultData).ToString();
                    _ValueIsEditable = true;
                    break;
                case 11:
                    Value_TextBox.Text = StaticClass.Reg_DataArrayToQword(defaultData).ToString();
                    _ValueIsEditable = true;
                    break;
                case 3:

                    Value_TextBox.Text = StaticClass.Reg_DataArrayToBinaryAsString(defaultData);
                    _ValueIsEditable = true;
                    break;
                default:
                    Value_TextBox.Text = "TODO: un-handled registry value type.  Please report.";
                    // Not editable, so VerifyResults skips the value and Data keeps defaultData.
                    _ValueIsEditable = false;
                    Value_TextBox.IsEnabled = false;
                    break;
            }
            _DisallowedList = disallowedList;
            // Data starts as the given bytes and is replaced only when VerifyResults re-encodes
            // the text.
            Data = defaultData;
        }

        // This is called before return to the caller to verify this function result and if not let the user try again
        // returns true if ok
        internal bool VerifyResults()
        {
            // Each check runs even after an earlier one fails, so every bad field is highlighted
            // in one pass.
            bool flag = true;

            // Verify Name
            Name_TextBox.BorderBrush = BorderOK;
            // Resetting the style first clears a highlight left by a previous failed attempt.
            Name_TextBox.BorderThickness = BorderThin;

            foreach (var line in _DisallowedList)
            {
                if (line.Equals(Name_TextBox.Text))
                {
                    Name_TextBox.BorderBrush = BorderBad;
                    Name_TextBox.BorderThickness = BorderWide;
                    flag = false;
                }

            }

            // Verify value blob
            if (_ValueIsEditable)
            {
                Value_TextBox.BorderBrush = BorderOK;
                Value_TextBox.BorderThickness = BorderThin;

                // Encodes according to the type selected now, which the user may have changed from
                // the starting type; an index outside these cases leaves Data unchanged.
                switch (Type_Combobox.SelectedIndex)
                {
                    case 0:
                    case 1:
                    case 2:
                        Data = StaticClass.Reg_StringToDataArray(Value_TextBox.Text);
                        break;
                    case 7:
                        Data = StaticClass.Reg_MultiStringToDataArray(Value_TextBox.Text);
                        break;
                    case 4:
                        try
                        {
                            // Convert.ToUInt32 throws on empty or non-numeric text, on a negative
                            // number, or on a value above 4294967295. The catch marks the box
                            // instead of letting the exception escape.
                            uint v = Convert.ToUInt32(Value_TextBox.Text);
                            Data = StaticClass.Reg_DwordToDataArray(v);
                        }
                        catch
                        {
                            Value_TextBox.BorderBrush = BorderBad;
                            Value_TextBox.BorderThickness = BorderWide;
                            flag = false;
                        }
                        break;
                    case 11:
                        try
                        {
                            // Same rule for 64 bits: anything above 18446744073709551615, or
                            // anything that is not a plain number, is rejected.
                            ulong v = Convert.ToUInt64(Value_TextBox.Text);
                            Data = StaticClass.Reg_QwordToDataArray(v);
                        }
                        catch
                        {
                            Value_TextBox.BorderBrush = BorderBad;
                            Value_TextBox.BorderThickness = BorderWide;
                            flag = false;
                        }
                        break;
                    case 3:
                        try
                        {
                            // A non-null result from the binary text parser marks the text as
                            // valid; a null result or an exception flags the box.
                            if (StaticClass.Reg_BinaryAsStringToDataArray(Value_TextBox.Text) != null)
                            {
                                Data = null; // has already been verified in procedure above
                            }
                            else
                            {
                                Value_TextBox.BorderBrush = BorderBad;
                                Value_TextBox.BorderThickness = BorderWide;
                                flag = false;
                            }
                        }
                        catch
                        {
                            Value_TextBox.BorderBrush = BorderBad;
                            Value_TextBox.BorderThickness = BorderWide;
                            flag = false;
                        }

                        break;

                }
            }

            return flag;
        }

        // make sure the textbox can only have numbers typed into it
        private void Value_TextBox_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            // Typed text is blocked when it fails the numeric check for type 4 or type 11; other
            // types accept any input.
            if (Type_Combobox.SelectedIndex == 4 && !StaticClass.IsTextNumericSignedDecimal32Only(e.Text) ) { e.Handled = true; }
            if (Type_Combobox.SelectedIndex == 11 && !StaticClass.IsTextNumericSignedDecimalOnly(e.Text) ) { e.Handled = true; }
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // On failure the dialog stays open so the user can correct the highlighted fields.
            if (VerifyResults())
            {
                _FinalActionIsOK = true;
                Close();
            }
        }

        private void Button_Cancel_Click(object sender, RoutedEventArgs e)
        {
            _FinalActionIsOK = false;
            Close();
        }

        private void Type_Combobox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
        }
    }
}
