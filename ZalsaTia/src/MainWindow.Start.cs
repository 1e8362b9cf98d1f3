using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using ZalsaTia.UserControls;
using ZalsaTia.Windows;

namespace ZalsaTia
{
    /// <summary>
    /// The main window's start and the state that its tabs share.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>The package that is open, or null.</summary>
        public RepackageMsix.RepackageMsix Current_RepackageMsix = null;
        public MainConfiguration mainConfiguration;
        public MainConfigOperationalRequests MainConfigOperationalRequests = new MainConfigOperationalRequests();
        public bool ConfigurationNeedsSaving = false;

        private UCVCRuntimes ucVcRuntimes;
        private UC_PackagedDependencies ucPackagedDependencies;
        private UC_OtherDependencies ucOtherDependencies;
        private UC_AppInstallerFile ucAppInstallerFile;

        private RtfAbout abt;
        private string assname = Assembly.GetExecutingAssembly().GetName().Name;
        private FontFamily RtfFontFamily = new FontFamily("Segoe UI");
        private double RtfFontSize = 14.0;
        private Brush RtfColor = Brushes.Black;
        private SolidColorBrush scbProblem = new SolidColorBrush(Colors.Red);
        private SolidColorBrush scbNormal = new SolidColorBrush(Colors.Black);
        private ImageSource ImageSourceInfo24 = GetSourceFromEmbeddedPng(Assembly.GetExecutingAssembly(), "ZalsaTia.icons.Info24.png");

        public MainWindow()
        {
            InitializeComponent();
            mainConfiguration = new MainConfiguration();
            mainConfiguration.ReadToolConfigurationFromRegistry();

            OneTimeInitialization_Tab_Applications();
            OneTimeInitialization_Tab_Assets();
            OneTimeInitialization_Tab_BundleManifest();
            OneTimeInitialization_Tab_EntryPoints();
            OneTimeInitialization_Tab_Psf();
            OneTimeInitialization_Tab_Registry();
            OneTimeInitialization_Tab_CapsDecs();
            // The help buttons of tabs without a OneTimeInitialization get the info icon here.
            File_Info_Icon.Source = ImageSourceInfo24;
            Analysis_Info_Icon.Source = ImageSourceInfo24;
            PropertiesInfoButtonContent.Source = ImageSourceInfo24;
            CFiles_InfoButtonImage.Source = ImageSourceInfo24;
            Image_ExesInfo_ButtonImage.Source = ImageSourceInfo24;
            Image_DllsInfo_ButtonImage.Source = ImageSourceInfo24;
            Image_VCRuntimesInfo_ButtonImage.Source = ImageSourceInfo24;
            Image_Manifest_InfoButton.Source = ImageSourceInfo24;
            // The New Version page shows the program's own assembly version; nothing names an
            // update service, so the latest-version fields stay empty.
            string version = Assembly.GetExecutingAssembly().GetName().Version.ToString();
            ZalsaTia_Current_Version_String.Text = "Current version: " + version;
            ZalsaTia_Current_Version_String2.Text = "Current version: " + version;
            ZalsaTia_Version_Footer.Content = "ZalsaTia version " + version;

            // The settings tab shows what was read, and the run-time requests follow it.
            Display_Configuration();
            CopyFromUI_Configuration();
        }

        /// <summary>
        /// A PNG compiled into the assembly, or null when it is missing or can't be read.
        /// </summary>
        public static ImageSource GetSourceFromEmbeddedPng(Assembly assembly, string resourceName)
        {
            try
            {
                using (Stream s = assembly.GetManifestResourceStream(resourceName))
                {
                    return new PngBitmapDecoder(s, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// An ICO compiled into the assembly, or null when it is missing or can't be read.
        /// </summary>
        public static ImageSource ImageSourceFromEmbeddedIcon(Assembly assembly, string resourceName)
        {
            try
            {
                using (Stream s = assembly.GetManifestResourceStream(resourceName))
                {
                    return new IconBitmapDecoder(s, BitmapCreateOptions.None, BitmapCacheOption.OnLoad).Frames[0];
                }
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// A FlowDocument compiled into the assembly, named by its path in the project, e.g.
        /// "rtf/About_Assets.xaml".
        /// </summary>
        public FlowDocument FD_FromEmbedded(string assemblyName, string path)
        {
            using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream(assemblyName + "." + path.Replace('/', '.')))
            {
                return (FlowDocument)XamlReader.Load(s);
            }
        }
    }
}
