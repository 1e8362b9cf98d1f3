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

    /// <summary>
    /// Reads hand edits in the displayed text into the in-memory installer file, then writes that
    /// to the package. Edited text that does not read back as a valid installer file is not saved,
    /// and the user is told so.
    /// </summary>
    private void SaveEdits_Click(object sender, RoutedEventArgs e)
    {
        bool editsValid = true;
        string unedited;
        _currentpkg.internalAppInstaller.WriteToXmlString(out unedited);
        if (Display.Text.Equals(unedited) == false)
        {
            // The reader takes a file path, so the text goes through a temporary file. It is
            // written as UTF-16 to match the encoding its XML declaration names.
            string editsFile = System.IO.Path.GetTempFileName();
            System.IO.File.WriteAllText(editsFile, Display.Text, System.Text.Encoding.Unicode);
            RepackageMsix.IAppInstaller.IAppInstaller edited = new RepackageMsix.IAppInstaller.IAppInstaller();
            editsValid = edited.ReadXml(editsFile);
            System.IO.File.Delete(editsFile);
            if (editsValid)
            {
                _currentpkg.internalAppInstaller.iAppInstaller = edited;
            }
        }
        if (editsValid)
        {
            _currentpkg.internalAppInstaller.WriteToIngredient(_currentpkg.internalAppInstaller.Ingredient);
        }
        else
        {
            MessageBox.Show("The edited text is not a valid app installer file, so it was not saved.");
        }
    }

    private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
    {
    }
}
