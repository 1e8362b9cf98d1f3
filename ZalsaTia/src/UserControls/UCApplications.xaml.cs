/*
 * Shows a package's manifest applications, Start menu and desktop shortcuts, and PSF config
 * entries, and lets the user edit the application entries. Each edit changes the Application
 * objects inside the shared Current_RepackageMsix in place. It then calls UpdateApplicationsView
 * to rebind and refresh the list, and asks the main window to redraw its manifest tab, plus the
 * assets or applications tabs where images changed. Image replacement writes resized PNGs into the
 * package's temp folder. Making an app default reorders the list and repaints the in-memory logo
 * assets from that app's tallest asset. The size-changed handlers chain into one method that fits
 * the list to the space that is left.
 */
using RepackageMsix;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.IPackage.Uap3;
using RepackageMsix.Statics;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Drawing.Drawing2D;
using System.Windows.Interop;
using System.Windows.Media;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media.Imaging;
using System.Collections.Generic;
using System.IO;
using ZalsaTia.Windows;
using System.Windows.Media.Composition;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;
using RepackageMsix.Interfaces;
using Application = RepackageMsix.IPackage.Foundation.Application;

namespace ZalsaTia.UserControls
{
    /// <summary>
    /// Interaction logic for UCApplications.xaml
    /// </summary>
    public partial class UCApplications : UserControl
    {
        /// <summary>
        /// The package being edited; every handler reads and changes its manifest and analysis
        /// directly, so other tabs built on the same object see the edits.
        /// </summary>
        RepackageMsix.RepackageMsix Current_RepackageMsix;

        public UCApplications(RepackageMsix.RepackageMsix currentpkg)
        {
            InitializeComponent();
            TheTabControl.SelectedIndex = 2; // select the manifest sub-tab
            Apps_AddButton.Visibility = Visibility.Visible;
            Current_RepackageMsix = currentpkg;
            // The list is bound to the live ApplicationsList, so property changes on its items
            // appear after Items.Refresh; when man_Applications is null nothing is bound.
            if (currentpkg.appxmanifest.IManifestPackage.man_Applications != null)
            {
                ApplicationView.ItemsSource =  currentpkg.appxmanifest.IManifestPackage.man_Applications.ApplicationsList;
            }

            if (currentpkg != null && currentpkg.analysis != null && currentpkg.analysis._Interface != null)
            {
                ShortcutsView.ItemsSource = currentpkg.analysis._Interface.StartMenuItemList;
                DesktopShortcutsView.ItemsSource = currentpkg.analysis._Interface.DesktopMenuItemList;
                // The PSF application and process lists are bound only when the analysis produced
                // a config json; otherwise they stay empty.
                if (currentpkg.analysis._ConfigJson != null)
                {
                    PsfJsonViewApplications.ItemsSource = currentpkg.analysis._ConfigJson.Psfjson.jconfig.applications;
                    PsfJsonViewProcesses.ItemsSource= currentpkg.analysis._ConfigJson.Psfjson.jconfig.processes;
                }
            }

        }

        /// <summary>
        /// Resizing the whole control goes through the same path as resizing the left grid, ending
        /// in ApplicationView_SizeChanged.
        /// </summary>
        private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            Grid_Left_SizeChanged(sender, e);
        }

        private void Grid_Left_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ApplicationView_SizeChanged(sender, e);
        }

        /// <summary>
        /// Reserves 26 px plus the group panel's height vertically, and the manifest sub-tab width
        /// plus 6 px on each side horizontally. For example, a 800x600 control with a 40 px panel
        /// and a 300 px sub-tab gives a list of 488x534. If the control is not larger than the
        /// reserved space, its full size is used. The sender is cast to UserControl, so when
        /// another element raises the event the cast yields null, the exception is swallowed and no
        /// sizes change.
        /// </summary>
        private void ApplicationView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            try
            {
                UserControl sview = sender as UserControl;
                double h = sview.ActualHeight;
                double w = sview.ActualWidth;
                double sm = SubTab_Applications_Manifest.ActualWidth;
                if (h > 26 + ApplicationGroupSP.ActualHeight)
                {
                    h = h - 26 - ApplicationGroupSP.ActualHeight;
                }
                if (w > 6 + sm + 6)
                {
                    w = w - 6 - sm - 6;
                }
                ApplicationSV.Height = h;
                ApplicationSV.Width = w;
                ApplicationView.Height = h;
                ApplicationView.Width = w;
            }
            catch
            {

            }
        }

        /// <summary>
        /// With a non-empty group name, every application gets that VisualGroup. With an empty
        /// name, VisualGroup is cleared on apps that use the uap3 form. Apps that were wrapped
        /// earlier stay in uap3 form. Any exception is swallowed, which also skips the manifest
        /// redraw.
        /// </summary>
        private void Button_Click_Group(object sender, RoutedEventArgs e)
        {
            try
            {
                if (ApplyGroupNameText.Text.Length > 0)
                {
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (Application app in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            // VisualGroup exists only on the uap3 form, so a uap VisualElements is
                            // moved inside a new uap3 wrapper and the uap slot is cleared, leaving
                            // a single form on the app.
                            if (app.Uap_VisualElementsChoice != null)
                            {
                                RepackageMsix.IPackage.Uap3.VisualElementsChoice v = new(null);
                                v.Uap_VisualElementsChoice = app.Uap_VisualElementsChoice;
                                app.Uap3_VisualElementsChoice = v;
                                app.Uap_VisualElementsChoice = null;
                            }
                            if (app.Uap3_VisualElementsChoice != null)
                            {
                                app.Uap3_VisualElementsChoice.VisualGroup = ApplyGroupNameText.Text;
                            }
                        }
                        UpdateApplicationsView();
                    }
                }
                else
                {
                    if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                    {
                        foreach (Application app in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
                        {
                            if (app.Uap3_VisualElementsChoice != null)
                            {
                                app.Uap3_VisualElementsChoice.VisualGroup = null;
                            }
                        }
                        UpdateApplicationsView();
                    }

                }
                (System.Windows.Application.Current.MainWindow as MainWindow).Display_Tab_Manifest();
            }
            catch
            {

            }
        }

        /// <summary>
        /// The clicked button's DataContext is its Application row. Apps without an image source
        /// get their button disabled and nothing else happens. Only logos referenced by the uap
        /// form, meaning its two square logos and the DefaultTile's square and wide logos, are
        /// overwritten. An app held only in uap3 form gets no files replaced, but the views are
        /// still refreshed.
        /// </summary>
        private void AppActionChangeImages_Click(object sender, RoutedEventArgs e)
        {
            Application app = (sender as Button).DataContext as Application;
            if (app.Uap_VisualElementImageSource == null)
            {
                (sender as Button).IsEnabled = false; 
                return;
            }
            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                Title = "Select the PNG file to use as replacment; it will be resized as needed.",
                Filter = "PNG Files|*.png",
                Multiselect = false
            };
            if (openFileDialog1.ShowDialog() == true)
            {
                string n = openFileDialog1.FileName;

                try
                {
                    if (app.Uap_VisualElementsChoice != null)
                    {
                        app.Uap_VisualElementImageSource = null;
                        if (app.Uap_VisualElementsChoice.Square150x150Logo != null)
                        { ReplaceApplicationImage(Current_RepackageMsix.GetTempFolder() + "\\" + app.Uap_VisualElementsChoice.Square150x150Logo, 150, 150, n); }

                        if (app.Uap_VisualElementsChoice.Square44x44Logo != null)
                        { ReplaceApplicationImage(Current_RepackageMsix.GetTempFolder() + "\\" + app.Uap_VisualElementsChoice.Square44x44Logo, 44, 44, n); }

                        if (app.Uap_VisualElementsChoice.DefaultTile != null)
                        {
                            if (app.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo!= null)
                            { ReplaceApplicationImage(Current_RepackageMsix.GetTempFolder() + "\\" + app.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo, 310, 310, n); }

                            if (app.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null)
                            { ReplaceApplicationImage(Current_RepackageMsix.GetTempFolder() + "\\" + app.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo, 71, 71, n); }

                            if (app.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo != null)
                            { ReplaceApplicationImage(Current_RepackageMsix.GetTempFolder() + "\\" + app.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo, 310, 150, n); }
                        }
                    }
                    UpdateApplicationsView();
                    (System.Windows.Application.Current.MainWindow as MainWindow).Display_Tab_Manifest();
                }
                catch
                {

                }
            }
        }

        /// <summary>
        /// Reassigning ItemsSource is needed after AppActionMakeDefault_Click swaps in a new list
        /// object. Items.Refresh makes the view re-read properties changed on the existing
        /// Application objects.
        /// </summary>
        private void UpdateApplicationsView()
        {
            ApplicationView.ItemsSource = Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList;
            ApplicationView.InvalidateVisual();
            ApplicationView.Items.Refresh();
        }

        /// <summary>
        /// Decodes the chosen PNG, scales it to Width x Height with StaticClass.ResizeImage and
        /// saves it as PNG over FileToBeUpdated. It then redraws the assets and manifest tabs, once
        /// per replaced logo. An unreadable or invalid file makes this call do nothing. Because
        /// each call has its own try, the caller still attempts the remaining logos.
        /// </summary>
        private void ReplaceApplicationImage(string FileToBeUpdated, int Width, int Height, string ReplacementAbsPath)
        {
            try
            {
                System.Drawing.Image X = null;
                FileStream videoFile = File.OpenRead(ReplacementAbsPath);
                if (videoFile != null)
                {
                    // The whole file is copied into memory first because Image.FromStream needs
                    // its stream to stay readable for the image's lifetime; the MemoryStream
                    // serves that role after the file is closed.
                    MemoryStream msReplacement = new MemoryStream();
                    videoFile.CopyTo(msReplacement);
                    msReplacement.Position = 0;
                    X = System.Drawing.Image.FromStream(msReplacement);
                    // The file is closed right after decoding; the image keeps its in-memory copy
                    // while it is resized and saved.
                    videoFile.Close();
                    if (X != null)
                    {
                        System.Drawing.Bitmap Y = StaticClass.ResizeImage(X, Width, Height);
                        Y.Save(FileToBeUpdated, System.Drawing.Imaging.ImageFormat.Png);
                        Y.Dispose(); 
                        X.Dispose();
                        MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
                        mainWindow.Display_Tab_Assets();
                        mainWindow.Display_Tab_Manifest();
                    }
                }
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Builds a new list with the clicked app first and the others after it in their previous
        /// order. The others are marked NotDefault and the clicked app is marked default. It then
        /// finds the app's display name and the AppAssets entry whose Application equals it. Every
        /// logo group asset is redrawn from that entry's tallest image at the logo's own width and
        /// height. Only in-memory image sources change here; no files are written.
        /// </summary>
        private void AppActionMakeDefault_Click(object sender, RoutedEventArgs e)
        {
            Application app = (sender as Button).DataContext as Application;
            List<Application> newApplicationsList = new();
            newApplicationsList.Add(app);
            string? searchname;
            foreach (Application appl in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList)
            {
                // The test compares references, so the clicked app is not added twice to the list
                // that already starts with it.
                if (appl != app)
                {
                    appl.NotDefault = true;
                    newApplicationsList.Add(appl);
                }
            }
            app.NotDefault = false;
            Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList = newApplicationsList;

            UpdateApplicationsView();
            searchname = null;
            if (app.Uap_VisualElementsChoice != null) { searchname = app.Uap_VisualElementsChoice.DisplayName; }
            // The uap3 form wraps a uap VisualElements, so the display name is read from the inner
            // object; when both forms are present, the uap3 name is the one used.
            if (app.Uap3_VisualElementsChoice != null) { searchname = app.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DisplayName; }
            if (searchname != null)
            {
                foreach (AppAssets _a in Current_RepackageMsix.analysis._Assets.AppList)
                {
                    if (_a.Application.Equals(searchname))
                    {
                        Asset? archivedimage1 = null;
                        foreach (Asset _aa in _a.AppAssetGroup.AssetList)
                        {
                            // Picks the tallest asset; on equal heights the first one stays
                            // because the comparison is strict. For example, heights 44, 150, 310
                            // select the 310 image.
                            if (archivedimage1 == null || archivedimage1.height < _aa.height) { archivedimage1 = _aa; }
                        }
                        if (archivedimage1 != null)
                        {
                            foreach (Asset _aa in Current_RepackageMsix.analysis._Assets.LogoGroup.AssetList)
                            {
                                // A fresh clone is taken for each logo asset so that converting
                                // and resizing never touch the source asset's image.
                                ImageSource img = (ImageSource)archivedimage1.imagesource.Clone();
                                if (img is BitmapSource)
                                {
                                    BitmapSource _bsource = (BitmapSource)img;

                                    Bitmap bsrcresized = BitmapFromSource(_bsource);
                                    Bitmap _resizedBitmap = ResizeImage(bsrcresized, _aa.width, _aa.height);
                                    BitmapSource bisource = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap
                                                                (_resizedBitmap.GetHbitmap(), IntPtr.Zero, System.Windows.Int32Rect.Empty,
                                                                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                                    _aa.imagesource = bisource;
                                    bsrcresized.Dispose();
                                    _resizedBitmap.Dispose();
                                }
                            }
                        }
                    }
                }
            }
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            mainWindow.Display_Tab_Applications();
            mainWindow.Display_Tab_Assets();
            mainWindow.Display_Tab_Manifest();
        }
        /// <summary>
        /// Converts any WPF bitmap to Bgra32 and copies its raw pixels into a GDI+ 32bppArgb
        /// bitmap. Both formats store the bytes blue, green, red, alpha in memory, so a straight
        /// copy of height x stride bytes keeps the colours. The caller owns and disposes the
        /// returned bitmap.
        /// </summary>
        public Bitmap BitmapFromSource(BitmapSource bitmapsource)
        {
            FormatConvertedBitmap newFormatedBitmapSource = new();
            newFormatedBitmapSource.BeginInit();
            newFormatedBitmapSource.Source = bitmapsource;
            newFormatedBitmapSource.DestinationFormat = PixelFormats.Bgra32;
            newFormatedBitmapSource.EndInit();

            Bitmap bitmap = new(newFormatedBitmapSource.PixelWidth, newFormatedBitmapSource.PixelHeight, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            BitmapData data = bitmap.LockBits(new System.Drawing.Rectangle(System.Drawing.Point.Empty, bitmap.Size), ImageLockMode.WriteOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            newFormatedBitmapSource.CopyPixels(System.Windows.Int32Rect.Empty, data.Scan0, data.Height * data.Stride, data.Stride);
            bitmap.UnlockBits(data);

            return bitmap;
        }
        /// <summary>
        /// Draws the whole source stretched into a newWidth x newHeight bitmap without keeping the
        /// aspect ratio; a 300x100 image sized to 150x150 is stretched vertically. SourceCopy
        /// writes pixels instead of blending. The flip-tiling wrap mode keeps the edges from
        /// blending with empty space outside the image.
        /// </summary>
        public static Bitmap ResizeImage(System.Drawing.Image image, int newWidth, int newHeight)
        {

            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(0, 0, image.Width, image.Height);
            System.Drawing.Rectangle destRect2 = new System.Drawing.Rectangle(0, 0, newWidth, newHeight);

            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(newWidth, newHeight);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = System.Drawing.Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect2, 0, 0, image.Width, image.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }

            return destImage;
        }
        /// <summary>
        /// Crops the given source rectangle and draws it into a centred area that is nine tenths of
        /// the target, leaving about a twentieth on each side. Integer maths can make the margins
        /// uneven: for a 44 px target the area starts at 2 and is 39 wide, leaving 3 px on the far
        /// side. The new bitmap keeps the source's pixel format, and MakeTransparent is applied
        /// afterwards.
        /// </summary>
        public static Bitmap ResizeImageMemoryBMP(System.Drawing.Image image, int SourceLeft, int SourceTop, int SourceWidth, int SourceHeight, int newWidth, int newHeight)
        {

            System.Drawing.Rectangle destRect = new System.Drawing.Rectangle(SourceLeft, SourceTop, SourceWidth, SourceHeight);
            System.Drawing.Rectangle destRect2 = new System.Drawing.Rectangle(newWidth/20, newHeight / 20, newWidth*9/10, newHeight * 9 / 10);

            System.Drawing.Bitmap destImage = new System.Drawing.Bitmap(newWidth, newHeight, image.PixelFormat);
            destImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);

            using (var graphics = Graphics.FromImage(destImage))
            {
                graphics.CompositingMode = CompositingMode.SourceCopy;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.PixelOffsetMode = PixelOffsetMode.HighQuality;

                using (var wrapMode = new System.Drawing.Imaging.ImageAttributes())
                {
                    wrapMode.SetWrapMode(WrapMode.TileFlipXY);
                    graphics.DrawImage(image, destRect2, destRect.Left, destRect.Top, destRect.Width, destRect.Height, System.Drawing.GraphicsUnit.Pixel, wrapMode);
                }
            }
            destImage.MakeTransparent();
            return destImage;
        }
        /// <summary>
        /// Checking the box removes AppListEntry from whichever visual elements form the app has,
        /// checking the uap form first; any exception is swallowed.
        /// </summary>
        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            try 
            { 
                Application app = (sender as CheckBox).DataContext as Application;
                if (app.Uap_VisualElementsChoice != null) { app.Uap_VisualElementsChoice.AppListEntry = null; }
                else if (app.Uap3_VisualElementsChoice != null)
                { 
                    app.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = null;
                }
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            UpdateApplicationsView();
            mainWindow.Display_Tab_Manifest();
            }
            catch
            {
                
            }
        }

        /// <summary>
        /// Unchecking does not put back the AppListEntry value removed when the box was checked; it
        /// only refreshes the list and the manifest tab.
        /// </summary>
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            MainWindow mainWindow = System.Windows.Application.Current.MainWindow as MainWindow;
            UpdateApplicationsView();
            mainWindow.Display_Tab_Manifest();
        }

        /// <summary>
        /// The button stays disabled while the modal NewApplication dialog is open and is enabled
        /// again afterwards. Only a successful add shows the main window's analysis panel and
        /// reruns the package analysis.
        /// </summary>
        private void Button_Click_AddApp(object sender, RoutedEventArgs e)
        {
            (sender as Button).IsEnabled = false;
            Button mybutton = sender as Button;
            NewApplication newapp = new NewApplication(Current_RepackageMsix);
            newapp.ShowInTaskbar = true;
            newapp.ShowDialog();
            if (newapp.bSuccess)
            {
                (System.Windows.Application.Current.MainWindow as MainWindow).ApplicationsSP_Analyze3.Visibility= Visibility.Visible;
                (System.Windows.Application.Current.MainWindow as MainWindow).ReRunAnalysis(false,false);
            }
            mybutton.IsEnabled= true;
        }
    }
}
