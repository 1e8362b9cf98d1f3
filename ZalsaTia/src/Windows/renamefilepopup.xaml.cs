/*
 * Dialog that edits a file's long name and, when asked, its short name, and refuses an OK whose
 * name appears in a disallowed list. The caller reads DidRequestChange and the two name getters
 * after the window closes. DidRequestChange is set only by an OK that passes verification.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace ZalsaTia.Windows
{
    /// <summary>
    /// Interaction logic for RenameFilePopup.xaml
    /// </summary>
    public partial class RenameFilePopup : Window
    {
        public bool DidRequestChange
        {
            get { return _FinalActionIsOK; }
        }
        public string GetLongName
        {
            get { return LongName_TextBox.Text; }
        }
        public string GetShortName
        {
            get { return ShortName_TextBox.Text; }
        }
        private List<string> _DisallowedList = new List<string>();
        bool _ShowShortName;
        bool _FinalActionIsOK;

        public RenameFilePopup(string topNotice, string longName, bool showShortName, string shortName, List<string> disallowwedList)
        {
            InitializeComponent();
            TopNotice.Text = topNotice;
            LongName_TextBox.Text = longName;
            _ShowShortName = showShortName;
            if (showShortName)
            {
                ShortName_TextBox.Text = shortName;
            }
            else
            {
                ShortName_Label.Visibility = Visibility.Hidden;
                ShortName_TextBox.Visibility = Visibility.Hidden;
            }
            // A null list keeps the empty default, so every name passes.
            if (disallowwedList != null)
            {
                _DisallowedList = disallowwedList;
            }
        }

        internal bool VerifyResults()
        {
            // This called before returning result to the caller to verify this function result and if not let the user try again

            foreach (var line in _DisallowedList)
            {
                // Exact, case-sensitive match. The short name is checked only when its field is
                // shown, so a hidden short field cannot block OK.
                if (line.Equals(LongName_TextBox.Text)) { return false; }
                if (_ShowShortName && line.Equals(ShortName_TextBox.Text)) { return false; }
            }

            return true;
        }

        private void Button_OK_Click(object sender, RoutedEventArgs e)
        {
            // On failure the window simply stays open, with no highlight on the rejected name.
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

    }
}
