/*
 * Fills the COM tab from the package analysis: list views and expander headers for CLSIDs,
 * interfaces, type libraries, ProgIds, CLSID records and managed COM files. The constructor stores
 * the package, then calls UpdateHeaders once. UpdateHeaders reads only that stored package and can
 * be called again to rebind every view and recount every header. The headers are plain strings
 * built at call time, so they change only when UpdateHeaders runs again.
 */
using System.Linq;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;
using RepackageMsix.Analysis;
using RepackageMsix;
using System.Runtime.InteropServices;

namespace ZalsaTia.UserControls;

public partial class UC_ComClasses : UserControl
{
    /// <summary>
    /// The package whose analysis feeds every view and header here. It is set only by the
    /// constructor.
    /// </summary>
    private RepackageMsix.RepackageMsix? Current_RepackageMsix;

    public UC_ComClasses(RepackageMsix.RepackageMsix? currentpkg)
    {
        InitializeComponent();
        Current_RepackageMsix = currentpkg;
        // Runs after InitializeComponent because it writes to the named views and expanders that
        // InitializeComponent creates.
        this.UpdateHeaders();
    }

    public void UpdateHeaders()
    {
        // CLSIDs come already split into three lists by the analysis, so each list is bound
        // directly and its header uses that list's Count.
        this.ComClassesView_URF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList;
        this.ComClassesView_URNF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList;
        this.ComClassesView_R.ItemsSource = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.RegisteredList;
        this.Expander_URF.Header = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.UnregisteredFixableList.Count.ToString() + " CLSID In Registry but not Manifest, Fixable";
        this.Expander_URNF.Header = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.UnregisteredNonfixableList.Count.ToString() + " CLSID In Registry but not Manifest, NOT fixable (yet)";
        this.Expander_R.Header = Current_RepackageMsix.analysis.AnalyzedAll_ComClsid_RegistrationsList.RegisteredList.Count.ToString() + " CLSID In AppXManifest already";

        // Interfaces arrive as one list. Each view gets a lazy Where query, which is evaluated
        // when the view enumerates it rather than at this line.
        this.ComClassesView_If_URF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComInterfaceList.Where(x => x.GetIsFixable);
        this.ComClassesView_If_URNF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComInterfaceList.Where(x => x.GetIsNotFixable);
        this.ComClassesView_If_R.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComInterfaceList.Where(x => x.IsInManifest);
        // Each header count comes from one pass that gives each item exactly one category. Being
        // in the manifest takes precedence, then not fixable, and anything else counts as fixable.
        // For example, an item both in the manifest and not fixable adds 1 to rif only, so cif +
        // nifif + rif equals the list's length.
        int cif = 0;
        int nifif = 0;
        int rif = 0;
        foreach (var item in Current_RepackageMsix.analysis.AnalyzedComInterfaceList)
        {
            if (item.IsInManifest) { rif++; }
            else if (item.IsNotFixable) { nifif++; }
            else { cif++; }
        }

        this.Expander_If_URF.Header = cif.ToString() + " INTERFACE In Registry but not Manifest, Fixable";
        this.Expander_If_URNF.Header = nifif.ToString() + " INTERFACE In Registry but not Manifest, NOT fixable (yet)";
        this.Expander_If_R.Header = rif.ToString() + " INTERFACE In AppXManifest already";

        // Type libraries follow the same pattern as interfaces, with IsPresentInManifest as the
        // in-manifest test.
        this.ComClassesView_Tl_URF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedTypelibList.Where(x => x.GetIsFixable);
        this.ComClassesView_Tl_URNF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedTypelibList.Where(x => x.GetIsNotFixable);
        this.ComClassesView_Tl_R.ItemsSource = Current_RepackageMsix.analysis.AnalyzedTypelibList.Where(x => x.IsPresentInManifest);
        // Same one-pass precedence as for interfaces: in manifest first, then not fixable, and the
        // rest are fixable.
        int ctf = 0;
        int ntf = 0;
        int rtf = 0;
        foreach (var item in Current_RepackageMsix.analysis.AnalyzedTypelibList)
        {
            if (item.IsPresentInManifest) { rtf++; }
            else if (item.IsNotFixable) { ntf++; }
            else { ctf++; }
        }

        this.Expander_Tl_URF.Header = ctf.ToString() + " TYPELIB In Registry but not Manifest, Fixable";
        this.Expander_Tl_URNF.Header = ntf.ToString() + " TYPELIB In Registry but not Manifest, NOT fixable (yet)";
        this.Expander_Tl_R.Header = rtf.ToString() + " TYPELIB In AppXManifest already";

        // ProgIds, like CLSIDs, come as three separate lists from the analysis, so no filtering or
        // counting loop is needed.
        this.ComProgIdView_R.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComProgIdListInManifest;
        this.ComProgIdView_URF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComProgIdListFixable;
        this.ComProgIdView_URNF.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComProgIdListUnFixable;

        this.Expander_ProgId_R.Header = Current_RepackageMsix.analysis.AnalyzedComProgIdListInManifest.Count.ToString() + " ProgId In AppXManifest already";
        this.Expander_ProgId_URF.Header = Current_RepackageMsix.analysis.AnalyzedComProgIdListFixable.Count.ToString() + " ProgId In Registry but not Manifest, Fixable";
        this.Expander_ProgId_URNF.Header = Current_RepackageMsix.analysis.AnalyzedComProgIdListUnFixable.Count.ToString() + " ProgId In Registry but not Manifest, NOT fixable (yet)";

        // CLSID records have a single informational list with no fixable or unfixable split.
        ComRecordsView_R.ItemsSource = Current_RepackageMsix.analysis.AnalyzedComRecordListInformational;
        Expander_Record_R.Header = Current_RepackageMsix.analysis.AnalyzedComRecordListInformational.Count.ToString() + " CLSID Records In the registry (Informational)";

        // Totals are summed across all analyzed files from each file's own counts. For example,
        // one file with 3 in the manifest and 1 missing, plus another with 2 and 0, gives 5 and 1.
        int mcountinapp = 0;
        int mcountnotinapp = 0;
        foreach (var item in Current_RepackageMsix.analysis.AnalyzedWinmdList)
        {
            mcountinapp += item.CountInAppXManifest();
            mcountnotinapp += item.CountNotInAppXManifest();
        }

        // The header starts with the number of files, followed by the summed in-manifest and
        // missing class counts.
        Expander_ManagedCom.Header = Current_RepackageMsix.analysis.AnalyzedWinmdList.Count.ToString() + "File with " + mcountinapp.ToString() + " Managed COM Activatable Classes detected in AppXManifest, and " + mcountnotinapp.ToString() + " missing from AppXManifest.";
        this.ManagedComView.ItemsSource = Current_RepackageMsix.analysis.AnalyzedWinmdList;
    }

    /// <summary>
    /// The control's own SizeChanged: reduces its size by 58 for height and 20 for width, only
    /// when larger, so neither goes below zero; the results are not applied.
    /// </summary>
    private void EntryPointShellOverView_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        try
        {
            UserControl uc = sender as UserControl;
            double height = uc.ActualHeight;
            double width = uc.ActualWidth;
            if (height > 58.0)
            {
                height = height - 58.0;
            }
            if (width > 20.0)
            {
                width = width - 20.0;
            }
        }
        catch { }
    }
}
