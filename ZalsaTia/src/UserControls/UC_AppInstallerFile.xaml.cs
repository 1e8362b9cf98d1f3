using System.Windows;
using System.Windows.Controls;

namespace ZalsaTia.UserControls;

public partial class UC_AppInstallerFile : UserControl
{
    private RepackageMsix.RepackageMsix? _currentpkg = null;

    /// <summary>
    /// The Undo and Save buttons are enabled only when a package with an installer file is given;
    /// otherwise the display stays empty and RemoveUpdaters keeps its default state until
    /// UpdateDisplay runs.
    /// </summary>
    public UC_AppInstallerFile(RepackageMsix.RepackageMsix? currentpkg)
    {
        InitializeComponent();
        _currentpkg = currentpkg;

        if (currentpkg is not null && currentpkg.internalAppInstaller is not null)
        {
            UndoEdits.IsEnabled = true;
            SaveEdits.IsEnabled = true;
            this.UpdateDisplay();
        }
        else
        {
            UndoEdits.IsEnabled = false;
            SaveEdits.IsEnabled = false;
        }
    }


    public void UpdateDisplay()
    {
        if (_currentpkg is not null && _currentpkg.internalAppInstaller is not null)
        {
            string displaydata = "";
            // The text box is only replaced when serialization succeeds, so a failed write leaves
            // the previous text showing.
            if (_currentpkg.internalAppInstaller.WriteToXmlString(out displaydata))
            {
                Display.Text = displaydata;
            }

            // RemoveUpdaters is enabled only while the installer file still has update settings,
            // so after a removal and refresh it turns off.
            if (_currentpkg.internalAppInstaller.iAppInstaller.GetHasUpdateSettings)
            {
                RemoveUpdaters.IsEnabled = true;
            }
            else
            {
                RemoveUpdaters.IsEnabled = false;
            }
        }
        else
        {
            RemoveUpdaters.IsEnabled = false;
        }
    }

    private void RemoveUpdaters_Click(object sender, RoutedEventArgs e)
    {
        _currentpkg.internalAppInstaller.RemoveUpdaters();
        this.UpdateDisplay();
    }

    /// <summary>
    /// Undo only reserializes the in-memory installer file into the text box, discarding hand edits
    /// to the displayed text.
    /// </summary>
    private void UndoEdits_Click(object sender, RoutedEventArgs e)
    {
        this.UpdateDisplay();
    }

    private void SaveEdits_Click(object sender, RoutedEventArgs e)
    {
        _currentpkg.internalAppInstaller.WriteToIngredient(_currentpkg.internalAppInstaller.Ingredient);
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }
}
