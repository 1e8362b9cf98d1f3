/*
 * Event handlers and helpers for the main window's Properties, PsfJson, C.Registry, Capabilities
 * and branding controls. They copy what the user types or ticks into the manifest model held by
 * Current_RepackageMsix. Text handlers write the value, read it back and colour the box: scbNormal
 * when the model kept it, scbProblem when it did not or when an exception was thrown. Each tab
 * follows the same cycle: a OneTimeInitialization method sets its starting state and info icon, a
 * Clearout method empties its controls, and a Display method clears and then refills them from the
 * loaded package. Every info button loads an embedded FlowDocument into a read-only RichTextBox
 * and shows it in a modal RtfAbout dialog stored in abt.
 */
using RepackageMsix;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.IPackage.Uap10;
using Standard;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Management;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting.Metadata;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.RightsManagement;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Xml.XPath;
using ZalsaTia.UserControls;

namespace ZalsaTia
{
    public partial class MainWindow : Window
    {
        #region Properties_UserInputControls
        /// <summary>
        /// Writes the text into man_Properties.Description and then reads the property back. If the
        /// read-back differs from what was typed, the setter changed or refused the value, and the
        /// box turns scbProblem. An empty box is ignored entirely, so clearing the text leaves the
        /// previous description in the model and leaves the colour as it was.
        /// </summary>
        private void DisplayProperty_PackageDescription_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string idName = (sender as TextBox).Text;
                if (idName.Length > 0)
                {
                    // With no package, manifest or properties object loaded there is nothing to
                    // update, so the box is shown in the normal colour rather than flagged as a
                    // problem.
                    if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties != null)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Description = idName;
                        // Comparing after the assignment rather than before lets the manifest
                        // model act as the validator. For example, typing "My App" keeps the
                        // normal colour only if Description reads back exactly "My App".
                        if (idName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Description) == false)
                        {
                            (sender as TextBox).Foreground = scbProblem;
                        }
                        else
                        {
                            (sender as TextBox).Foreground = scbNormal;
                        }
                    }
                    else
                    {
                        (sender as TextBox).Foreground = scbNormal;
                    }
                }
            }
            catch
            {
                (sender as TextBox).Foreground = scbProblem;
            }
        }

        /// <summary>
        /// Same write-and-read-back pattern as the description handler, applied to DisplayName.
        /// Empty text leaves the model untouched and the colour unchanged.
        /// </summary>
        private void DisplayProperty_PackageDisplayName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string idName = (sender as TextBox).Text;
                if (idName.Length > 0)
                {
                    if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties != null)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.DisplayName = idName;
                        // A read-back that differs from the typed text means the DisplayName
                        // setter altered or rejected it, so the box is flagged.
                        if (idName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.DisplayName) == false)
                        {
                            (sender as TextBox).Foreground = scbProblem;
                        }
                        else
                        {
                            (sender as TextBox).Foreground = scbNormal;
                        }
                    }
                    else
                    {
                        (sender as TextBox).Foreground = scbNormal;
                    }
                }
            }
            catch
            {
                (sender as TextBox).Foreground = scbProblem;
            }
        }

        /// <summary>
        /// Same write-and-read-back pattern, applied to PublisherDisplayName. Empty text is
        /// skipped, so the last non-empty value stays in the model.
        /// </summary>
        private void DisplayProperty_PublisherDisplayName_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string idName = (sender as TextBox).Text;
                if (idName.Length > 0)
                {
                    if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties != null)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.PublisherDisplayName = idName;
                        if (idName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.PublisherDisplayName) == false)
                        {
                            (sender as TextBox).Foreground = scbProblem;
                        }
                        else
                        {
                            (sender as TextBox).Foreground = scbNormal;
                        }
                    }
                    else
                    {
                        (sender as TextBox).Foreground = scbNormal;
                    }
                }
            }
            catch
            {
                (sender as TextBox).Foreground = scbProblem;
            }
        }

        /// <summary>
        /// Passes the CheckBox's nullable state straight through, so an indeterminate three-state
        /// box stores null rather than false. Any exception, such as a null link in the property
        /// chain when no package is loaded, is swallowed and the tick has no effect on the model.
        /// </summary>
        private void DisplayProperty_PackageIsFramework_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? forCheckEvent;
                forCheckEvent = (sender as CheckBox).IsChecked;

                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Framework = forCheckEvent;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pass-through as the framework handler, into ResCap6_ModificationPackage. Null
        /// reaches the model when the box is indeterminate, and exceptions are swallowed.
        /// </summary>
        private void DisplayProperty_PackageIsModificationPackage_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? forCheckEvent;
                forCheckEvent = (sender as CheckBox).IsChecked;

                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.ResCap6_ModificationPackage = forCheckEvent;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Same pass-through into Uap6_AllowExecution; true, false and null are all stored as
        /// given.
        /// </summary>
        private void DisplayProperty_AllowExecution_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? forCheckEvent;
                forCheckEvent = (sender as CheckBox).IsChecked;

                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap6_AllowExecution = forCheckEvent;
            }
            catch
            {
            }
        }

        /// <summary>
        /// Translates the three-state tick into the string form the model holds: true gives
        /// "enabled", false gives "disabled" and indeterminate gives null.
        /// </summary>
        private void DisplayProperty_FileVirtualization_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? forCheckEvent;
                forCheckEvent = (sender as CheckBox).IsChecked;

                // Null is tested first because casting a null bool? to bool throws
                // InvalidOperationException.
                if (forCheckEvent == null)
                {
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization = null;
                }
                else
                {
                    if ((bool)forCheckEvent)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization = "enabled";
                    }
                    else
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_FileSystemWriteVirtualization = "disabled";
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Mirrors the file-system handler for Desktop6_RegistryWriteVirtualization: true maps to
        /// "enabled", false to "disabled" and null to null.
        /// </summary>
        private void DisplayProperty_RegistryVirtualization_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                bool? forCheckEvent;
                forCheckEvent = (sender as CheckBox).IsChecked;

                // Checked before the cast below, which would throw on null.
                if (forCheckEvent == null)
                {
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization = null;
                }
                else
                {
                    if ((bool)forCheckEvent)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization = "enabled";
                    }
                    else
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Desktop6_RegistryWriteVirtualization = "disabled";
                    }
                }
            }
            catch
            {

            }
        }

        /// <summary>
        /// Stores the tick, null included, in Uap10_AllowExternalContent. Unlike the neighbouring
        /// check handlers, this one has no try block, so any exception from the property chain is
        /// not swallowed here.
        /// </summary>
        private void DisplayProperty_AllowExternalContent_Checked(object sender, RoutedEventArgs e)
        {
            bool? forCheckEvent;
            forCheckEvent = (sender as CheckBox).IsChecked;

            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_AllowExternalContent = forCheckEvent;
        }

        /// <summary>
        /// Keeps Uap10_PackageIntegrity as a list whose first entry carries the Enforcement
        /// setting. When the box is ticked or unticked, the handler either creates the list with a
        /// single Content set to "on" or "off", or updates entry 0 in place; later entries are
        /// never touched. An indeterminate box clears the list, but only when it holds exactly one
        /// entry.
        /// </summary>
        private void DisplayProperty_PackageIntegrityContentEnforcement_Click(object sender, RoutedEventArgs e)
        {
            bool? forCheckEvent;
            forCheckEvent = (sender as CheckBox).IsChecked;
            // The test for a definite state; a null IsChecked falls through to the else branch
            // below.
            if (forCheckEvent == true || forCheckEvent == false)
            {
                // A missing list and an empty list are treated alike, so the first click on a
                // package without the element creates it.
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity == null || this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity.Count == 0)
                {
                    Content Uap10_NewPackageIntegrityContent = new Content();
                    if ((bool)forCheckEvent)
                    {
                        Uap10_NewPackageIntegrityContent.Enforcement = "on";
                    }
                    else
                    {
                        Uap10_NewPackageIntegrityContent.Enforcement = "off";
                    }


                    // The list may already exist but be empty, so it is allocated only when null;
                    // either way the new Content ends up as its single entry.
                    if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity == null)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity = new List<Content>();
                    }
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity.Add(Uap10_NewPackageIntegrityContent);
                }
                else
                {
                    // With entries present, only the first one changes. For example, a list of
                    // [off, on] becomes [on, on] when the box is ticked.
                    if ((bool)forCheckEvent)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity[0].Enforcement = "on";
                    }
                    else
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity[0].Enforcement = "off";
                    }
                }
            }
            else
            {
                // Example: with one entry the indeterminate state removes it; with two entries
                // both stay and the model is left unchanged.
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity != null)
                {
                    if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity.Count == 1)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap10_PackageIntegrity.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Same write-and-read-back pattern, applied to Uap_SupportedUsers. The model decides
        /// whether the typed text is acceptable, and empty text is ignored.
        /// </summary>
        private void DisplayProperty_SupportedUsers_TextChanged(object sender, TextChangedEventArgs e)
        {
            try
            {
                string idName = (sender as TextBox).Text;
                if (idName.Length > 0)
                {
                    if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage != null && this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties != null)
                    {
                        this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap_SupportedUsers = idName;
                        if (idName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Uap_SupportedUsers) == false)
                        {
                            (sender as TextBox).Foreground = scbProblem;
                        }
                        else
                        {
                            (sender as TextBox).Foreground = scbNormal;
                        }
                    }
                    else
                    {
                        (sender as TextBox).Foreground = scbNormal;
                    }
                }
            }
            catch
            {
                (sender as TextBox).Foreground = scbProblem;
            }
        }

        /// <summary>
        /// Writes the box's text into MinVersion of every TargetDeviceFamily named
        /// "Windows.Desktop" and colours the box by whether the setter kept the text. Nothing
        /// happens unless a package and manifest are loaded.
        /// </summary>
        private void DisplayDependency_MinVersion_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null)
            {
                // A missing Dependencies element is created first so that TargetDeviceFamilyList
                // can be reached on the next line.
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies == null)
                {
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies = new Dependencies(null);
                }
                // With no families yet, the text is tried on a local TargetDeviceFamily, and the
                // result of that assignment decides the colour of the box.
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList.Count == 0)
                {
                    TargetDeviceFamily newitem = new TargetDeviceFamily(null);
                    newitem.MinVersion = DisplayDependency_MinVersion.Text;
                    if (newitem.MinVersion.Equals(DisplayDependency_MinVersion.Text) == true)
                    {
                        DisplayDependency_MinVersion.Foreground = scbNormal;
                    }
                    else
                    {
                        DisplayDependency_MinVersion.Foreground = scbProblem;
                    }
                }
                else
                {
                    // Families with other names are left alone. If no entry matches, the box keeps
                    // its current colour.
                    foreach (TargetDeviceFamily tdf in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList)
                    {
                        // String.Equals compares case-sensitively, so a family named
                        // "windows.desktop" would not match.
                        if (tdf.Name.Equals("Windows.Desktop"))
                        {
                            tdf.MinVersion = DisplayDependency_MinVersion.Text;

                            // Read-back check: if the MinVersion setter reformatted or refused the
                            // text, the box is flagged.
                            if (tdf.MinVersion.Equals(DisplayDependency_MinVersion.Text) == true)
                            {
                                DisplayDependency_MinVersion.Foreground = scbNormal;
                            }
                            else
                            {
                                DisplayDependency_MinVersion.Foreground = scbProblem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the MinVersion handler for MaxVersionTested: a missing Dependencies element is
        /// created, an empty family list uses a local TargetDeviceFamily to decide the colour, and
        /// otherwise each "Windows.Desktop" entry is updated.
        /// </summary>
        private void DisplayDependency_MaxTestedVersion_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (this.Current_RepackageMsix != null && this.Current_RepackageMsix.appxmanifest != null)
            {
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies == null)
                {
                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies = new Dependencies(null);
                }
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList.Count == 0)
                {
                    TargetDeviceFamily newitem = new TargetDeviceFamily(null);
                    newitem.MaxVersionTested = DisplayDependency_MaxTestedVersion.Text;
                    if (newitem.MaxVersionTested.Equals(DisplayDependency_MaxTestedVersion.Text) == true)
                    {
                        DisplayDependency_MaxTestedVersion.Foreground = scbNormal;
                    }
                    else
                    {
                        DisplayDependency_MaxTestedVersion.Foreground = scbProblem;
                    }
                }
                else
                {
                    // Only entries whose Name is exactly "Windows.Desktop" receive the text; all
                    // others keep their value.
                    foreach (TargetDeviceFamily tdf in this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList)
                    {
                        if (tdf.Name.Equals("Windows.Desktop"))
                        {
                            tdf.MaxVersionTested = DisplayDependency_MaxTestedVersion.Text;

                            if (tdf.MaxVersionTested.Equals(DisplayDependency_MaxTestedVersion.Text) == true)
                            {
                                DisplayDependency_MaxTestedVersion.Foreground = scbNormal;
                            }
                            else
                            {
                                DisplayDependency_MaxTestedVersion.Foreground = scbProblem;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Only forwards the click to UpdatePublisherFromCert.
        /// </summary>
        private void Button_FromCertClick(object sender, RoutedEventArgs e)
        {
            UpdatePublisherFromCert();
        }

        /// <summary>
        /// Sets man_Identity.Publisher from whichever signing source
        /// mainConfiguration.SigningMethod selects and shows the result in
        /// DisplayIdentity_PackagePublisher. For SignTool, Token and CustomString it also records a
        /// "Publisher change" entry in the analysis report when the value really differed. Each
        /// case has its own try block, so a failure there only turns the publisher box scbProblem.
        /// Null or empty sources skip their case and leave the publisher unchanged.
        /// </summary>
        private void UpdatePublisherFromCert()
        {
            try
            {
                // The configured value is cast to the enum; a value that matches none of the four
                // cases falls through the switch with no change.
                switch ((MainConfiguration.SigningMethods)this.mainConfiguration.SigningMethod)
                {
                    case MainConfiguration.SigningMethods.SignTool:
                        // An unset or empty certificate path skips this case silently.
                        if (this.mainConfiguration.SignToolCertificateFileName != null && this.mainConfiguration.SignToolCertificateFileName.Length > 0)
                        {
                            try
                            {
                                bool IsPublisherChanged = false;
                                // Opens the certificate file with the configured password. A wrong
                                // password or missing file throws, and the catch below colours the
                                // box.
                                var publisher = new X509Certificate2(this.mainConfiguration.SignToolCertificateFileName, this.mainConfiguration.SignToolCertificatePassword);
                                // SubjectName.Name is the full distinguished name, such as
                                // "CN=Example, O=Example", which an MSIX Publisher must match for
                                // the package to be signed by that certificate.
                                string publisherName = publisher.SubjectName.Name;
                                if (publisherName.Length > 0)
                                {
                                    // Compared before the assignment so the report gets an entry
                                    // only when the value really changes. A null existing
                                    // Publisher makes this call throw, and that is handled as a
                                    // failure.
                                    if
                                        (
                                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher.Equals(publisherName) == false
                                        )
                                    {
                                        IsPublisherChanged = true;
                                    }
                                    this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher = publisherName;
                                    // Read-back check as in the text handlers: if the setter did
                                    // not keep the name, the box shows scbProblem.
                                    if (publisherName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher) == false)
                                    {
                                        DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                                    }
                                    else
                                    {
                                        DisplayIdentity_PackagePublisher.Foreground = scbNormal;
                                    }
                                    // The text box is refreshed from the model so it shows what
                                    // was actually stored.
                                    DisplayIdentity_PackagePublisher.Text = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher;
                                }
                                if (IsPublisherChanged)
                                {
                                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Publisher change", "Publisher field in manifest was updated from certificate subject name.");
                                }
                            }
                            catch
                            {
                                DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                            }
                        }
                        break;
                    // KeyLocker takes the subject name from configuration as it is, with no change
                    // check, so no report entry is added. A null subject makes the Equals call
                    // below throw, and the box turns scbProblem.
                    case MainConfiguration.SigningMethods.KeyLocker:
                        try
                        {
                            string publisherName = this.mainConfiguration.KeyLockerCertificateSubjectName;
                            this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher = publisherName;
                            if (publisherName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher) == false)
                            {
                                DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                            }
                            else
                            {
                                DisplayIdentity_PackagePublisher.Foreground = scbNormal;
                            }
                            DisplayIdentity_PackagePublisher.Text = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher;
                        }
                        catch
                        {
                            DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                        }
                        break;
                    case MainConfiguration.SigningMethods.Token:
                        // Token signing uses the configured subject text directly; an empty or
                        // null subject skips the case.
                        if (this.mainConfiguration.SignToolTokenSubject != null && this.mainConfiguration.SignToolTokenSubject.Length > 0)
                        {
                            try
                            {
                                bool IsPublisherChanged = false;
                                // Here a null existing Publisher is not counted as a change and
                                // does not throw.
                                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher != null && !this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher.Equals(this.mainConfiguration.SignToolTokenSubject))
                                {
                                    IsPublisherChanged = true;
                                }
                                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher = this.mainConfiguration.SignToolTokenSubject;
                                if (this.mainConfiguration.SignToolTokenSubject.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher) == false)
                                {
                                    DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                                }
                                else
                                {
                                    DisplayIdentity_PackagePublisher.Foreground = scbNormal;
                                }
                                DisplayIdentity_PackagePublisher.Text = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher;
                                if (IsPublisherChanged)
                                {
                                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Publisher change", "Publisher field in manifest was updated from certificate subject name.");
                                }
                            }
                            catch
                            {
                                DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                            }
                        }
                        break;
                    case MainConfiguration.SigningMethods.CustomString:
                        // CustomString uses the subject entered in configuration; a null or empty
                        // value skips the case.
                        if (this.mainConfiguration.CustomSigningSubjectName != null && this.mainConfiguration.CustomSigningSubjectName.Length > 0)
                        {
                            try
                            {
                                bool IsPublisherChanged = false;
                                // If the manifest has no Publisher yet, this Equals call throws
                                // and the catch colours the box before any assignment happens.
                                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher.Equals(this.mainConfiguration.CustomSigningSubjectName) == false)
                                {
                                    IsPublisherChanged = true;
                                }
                                this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher = this.mainConfiguration.CustomSigningSubjectName;
                                if (this.mainConfiguration.CustomSigningSubjectName.Equals(this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher) == false)
                                {
                                    DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                                }
                                else
                                {
                                    DisplayIdentity_PackagePublisher.Foreground = scbNormal;
                                }
                                DisplayIdentity_PackagePublisher.Text = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Identity.Publisher;
                                if (IsPublisherChanged)
                                {
                                    this.Current_RepackageMsix.analysis.AnalysisReport_AddToFixesApplied("Publisher change", "Publisher field in manifest was updated from certificate subject name.");
                                }
                            }
                            catch
                            {
                                DisplayIdentity_PackagePublisher.Foreground = scbProblem;
                            }
                        }
                        break;
                }
            }
            catch
            {
                // Reached only by exceptions raised outside the per-case try blocks.
                MessageBox.Show("Unable to pull subject from configured certificate/password. See File-->Options to change key file or password.");
            }
        }

        /// <summary>
        /// Builds a read-only help viewer with the shared RTF font, size and colour, fills it from
        /// the embedded About_Properties document and shows it modally.
        /// </summary>
        private void Properties_Info_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox darkerHelp = new RichTextBox();
            darkerHelp.FontFamily = RtfFontFamily;
            darkerHelp.FontSize = RtfFontSize;
            darkerHelp.Foreground = RtfColor;
            darkerHelp.AcceptsReturn = false;
            darkerHelp.AcceptsTab = false;
            darkerHelp.AllowDrop = false;
            darkerHelp.IsReadOnly = true;
            // FD_FromEmbedded loads the named XAML resource via assname. The info handlers differ
            // only in this path and in the dialog subtitle.
            FlowDocument flowDocumentAbout = FD_FromEmbedded(assname, "rtf/About_Properties.xaml");
            darkerHelp.Document = flowDocumentAbout;
            abt = new ZalsaTia.Windows.RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia Properties tab.", darkerHelp);
            // ShowDialog blocks until the dialog closes; abt is replaced on every click.
            abt.ShowDialog();
        }
        #endregion Properties_UserInputControls


        #region Tab_Psf
        /// <summary>
        /// The PsfJson tab starts collapsed; Display_Tab_Psf makes it visible only when the loaded
        /// package has a config JSON.
        /// </summary>
        public void OneTimeInitialization_Tab_Psf()
        {
            TabPsf.Visibility = Visibility.Collapsed;
            Image newimage = new Image();
            newimage.Source = this.ImageSourceInfo24;
            Psf_InfoButton.Content = newimage;
        }

        /// <summary>
        /// Only empties the editor; tab visibility is decided by Display_Tab_Psf.
        /// </summary>
        public void Clearout_PackageUI_Tab_Psf()
        {
            JsonDisplay.Text = "";
        }

        /// <summary>
        /// Fills JsonDisplay from psfJson.GetUpdatedFormat and shows the tab. When the package has
        /// no config JSON, it instead shows a placeholder message and collapses the tab.
        /// </summary>
        public void Display_Tab_Psf()
        {
            this.Clearout_PackageUI_Tab_Psf();
            if (this.Current_RepackageMsix.psfJson != null)
            {
                // Assigning Text raises JsonDisplay_TextChanged, which shows the unsaved warning
                // and enables Save. The three lines after it undo that so freshly displayed JSON
                // does not look edited.
                JsonDisplay.Text = this.Current_RepackageMsix.psfJson.GetUpdatedFormat;
                TabPsf.Visibility = Visibility.Visible;
                Warning_TabPsfJson_NeedsSave.Visibility = Visibility.Hidden;
                UndoJsonEdits.Visibility = Visibility.Hidden;
                SaveJsonEdits.IsEnabled = false;
            }
            else
            {
                // The placeholder also raises TextChanged, but the tab is collapsed, so the
                // warning it turns on cannot be seen.
                JsonDisplay.Text = "Config.Json file is not present";
                TabPsf.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Same help-viewer pattern, loading About_PsfJson for the PsfJson tab.
        /// </summary>
        private void Psf_InfoButton_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox darkerHelp = new RichTextBox();
            darkerHelp.FontFamily = RtfFontFamily;
            darkerHelp.FontSize = RtfFontSize;
            darkerHelp.Foreground = RtfColor;
            darkerHelp.AcceptsReturn = false;
            darkerHelp.AcceptsTab = false;
            darkerHelp.AllowDrop = false;
            darkerHelp.IsReadOnly = true;
            FlowDocument flowDocumentAbout = FD_FromEmbedded(assname, "rtf/About_PsfJson.xaml");
            darkerHelp.Document = flowDocumentAbout;
            abt = new ZalsaTia.Windows.RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia PsfJson tab.", darkerHelp);
            abt.ShowDialog();
        }

        private void UndoJsonEdits_Click(object sender, RoutedEventArgs e)
        {
            // Showing the tab again puts back the JSON and resets the warning, undo and save state.
            Display_Tab_Psf();
        }

        /// <summary>
        /// Parses the edited text into psfJson and redisplays it in the model's own format, so
        /// layout such as indentation is normalised on save. On a parse or validation error, the
        /// JSON captured before the attempt is read back in, so the model and the box return to the
        /// last accepted state.
        /// </summary>
        private void SaveJsonEdits_Click(object sender, RoutedEventArgs e)
        {
            // The snapshot is taken before ReadFromString so the catch block has the last accepted
            // JSON to restore.
            string JsonBeforeEdits = this.Current_RepackageMsix.psfJson.GetUpdatedFormat;
            try
            {
                this.Current_RepackageMsix.psfJson.ReadFromString(JsonDisplay.Text);
                // Setting Text fires JsonDisplay_TextChanged again, which is why the warning, undo
                // and save states are reset after this line and not before it.
                JsonDisplay.Text = this.Current_RepackageMsix.psfJson.GetUpdatedFormat;

                Warning_TabPsfJson_NeedsSave.Visibility = Visibility.Hidden;
                UndoJsonEdits.Visibility = Visibility.Hidden;
                SaveJsonEdits.IsEnabled = false;
            }
            catch (Exception ajse)
            {
                MessageBox.Show("Json Validation Error. Changes will be undone. Error: " + ajse.Message);
                // Example: if the user deletes a closing brace and saves, the error message
                // appears, the snapshot is parsed back and the box shows the previous JSON again.
                this.Current_RepackageMsix.psfJson.ReadFromString(JsonBeforeEdits);
                JsonDisplay.Text = this.Current_RepackageMsix.psfJson.GetUpdatedFormat;

                Warning_TabPsfJson_NeedsSave.Visibility = Visibility.Hidden;
                UndoJsonEdits.Visibility = Visibility.Hidden;
                SaveJsonEdits.IsEnabled = false;
            }
        }

        /// <summary>
        /// Any change marks the JSON as unsaved, including changes made by code, so code that sets
        /// the text must reset these three states afterwards.
        /// </summary>
        private void JsonDisplay_TextChanged(object sender, TextChangedEventArgs e)
        {
            Warning_TabPsfJson_NeedsSave.Visibility = Visibility.Visible;
            UndoJsonEdits.Visibility = Visibility.Visible;
            SaveJsonEdits.IsEnabled = true;
        }
        #endregion Tab_Psf


        #region Tab_Registry
        /// <summary>
        /// The C.Registry tab starts disabled and is enabled by Display_Tab_Registry once a package
        /// is shown.
        /// </summary>
        public void OneTimeInitialization_Tab_Registry()
        {
            TabRegistry.IsEnabled = false;
            Image newimage = new Image();
            newimage.Source = this.ImageSourceInfo24;
            Registry_Info.Content = newimage;
        }

        public void Clearout_PackageUI_Tab_Registry()
        {
            RegistryHolder.Children.Clear();
        }

        /// <summary>
        /// Rebuilds the registry view: it clears the holder, enables the tab and adds a new
        /// UCRegistry bound to the main configuration and the package's virtual registry.
        /// </summary>
        public void Display_Tab_Registry()
        {
            this.Clearout_PackageUI_Tab_Registry();
            TabRegistry.IsEnabled = true;

            // Dispatcher.Invoke runs the block synchronously on the window's UI thread, so the
            // control is created there even when this method is called from another thread.
            this.Dispatcher.Invoke((Action)(() =>
            {
                UserControls.UCRegistry thisUCRegistry = new UserControls.UCRegistry(this.mainConfiguration, this.Current_RepackageMsix.virtualregistry);
                Grid.SetRow(thisUCRegistry, 0);
                RegistryHolder.Children.Add(thisUCRegistry);
                // Cleared after the control is built, so displaying the registry does not itself
                // count as a modification.
                this.Current_RepackageMsix.virtualregistry.HasBeenModified = false;
            }));
        }

        /// <summary>
        /// Same help-viewer pattern, loading About_CRegistry for the registry tab.
        /// </summary>
        private void Registry_Info_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox darkerHelp = new RichTextBox();
            darkerHelp.FontFamily = RtfFontFamily;
            darkerHelp.FontSize = RtfFontSize;
            darkerHelp.Foreground = RtfColor;
            darkerHelp.AcceptsReturn = false;
            darkerHelp.AcceptsTab = false;
            darkerHelp.AllowDrop = false;
            darkerHelp.IsReadOnly = true;
            FlowDocument flowDocumentAbout = FD_FromEmbedded(assname, "rtf/About_CRegistry.xaml");
            darkerHelp.Document = flowDocumentAbout;
            abt = new ZalsaTia.Windows.RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia C.Registry tab.", darkerHelp);
            abt.ShowDialog();
        }
        #endregion Tab_Registry


        #region Tab_CapsDecs
        /// <summary>
        /// The Capabilities tab starts disabled until a package is displayed.
        /// </summary>
        public void OneTimeInitialization_Tab_CapsDecs()
        {
            TabCapsDecs.IsEnabled = false;
            Image newimage = new Image();
            newimage.Source = this.ImageSourceInfo24;
            CapsDecs_Info.Content = newimage;
        }

        public void Clearout_PackageUI_Tab_CapsDecs()
        {
            CapabilitiesHolder.Children.Clear();
        }

        /// <summary>
        /// Clears CapabilitiesHolder and adds a fresh UCCapabilities for the current package. The
        /// CfgDoNotChangePackageMinVersion setting is passed in for that control to use.
        /// </summary>
        public void Display_Tab_CapsDecs()
        {
            this.Clearout_PackageUI_Tab_CapsDecs();
            TabCapsDecs.IsEnabled = true;

            UserControls.UCCapabilities thisUCCapabilities = new UserControls.UCCapabilities(this.Current_RepackageMsix, this.MainConfigOperationalRequests.CfgDoNotChangePackageMinVersion);
            Grid.SetRow(thisUCCapabilities, 0);
            CapabilitiesHolder.Children.Add(thisUCCapabilities);
        }

        /// <summary>
        /// Same help-viewer pattern, loading About_Capabilities for the Capabilities tab.
        /// </summary>
        private void CapsDecs_Info_Click(object sender, RoutedEventArgs e)
        {
            RichTextBox darkerHelp = new RichTextBox();
            darkerHelp.FontFamily = RtfFontFamily;
            darkerHelp.FontSize = RtfFontSize;
            darkerHelp.Foreground = RtfColor;
            darkerHelp.AcceptsReturn = false;
            darkerHelp.AcceptsTab = false;
            darkerHelp.AllowDrop = false;
            darkerHelp.IsReadOnly = true;
            FlowDocument flowDocumentAbout = FD_FromEmbedded(assname, "rtf/About_Capabilities.xaml");
            darkerHelp.Document = flowDocumentAbout;
            abt = new ZalsaTia.Windows.RtfAbout("SellaLor: About ZalsaTia", "Regarding ZalsaTia Capabilities tab.", darkerHelp);
            abt.ShowDialog();
        }
        #endregion Tab_CapsDecs


        #region Tab_Browse_&_Export
        /// <summary>
        /// Ticking calls CallForBranding. Unticking removes the ingredient whose package name is
        /// AppInstallerUX_PackageRelativeName from the package contents.
        /// </summary>
        private void Property_AddBranding_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as CheckBox).IsChecked == true)
            {
                CallForBranding();
            }
            else
            {
                // Looks up the branding ingredient by its package-relative name before removing
                // it.
                RepackageMsix.Ingredient PackageAppLogo = this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(AppInstallerUX_PackageRelativeName);
                this.Current_RepackageMsix.ingredients.RemoveFromList(PackageAppLogo, true);
            }
        }

        /// <summary>
        /// Chooses a logo path for the package. If the manifest Logo already matches an ingredient,
        /// that path is used. Otherwise it takes the first non-empty result from
        /// GetScaledLogoString among the first application's tile logos, then tries a scaled form
        /// of the manifest Logo, and as a last resort returns the raw manifest Logo. An empty
        /// string from GetScaledLogoString means no match.
        /// </summary>
        private string GetAppLogoString()
        {
            string xxLogoPathString = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Properties.Logo;
            // A Logo already present as an ingredient needs no search and is returned unchanged at
            // the end.
            if (this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(xxLogoPathString) == null)
            {
                if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications != null)
                {
                    if (this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList.Count > 0)
                    {
                        // Only the first application is consulted; any later applications are
                        // ignored.
                        RepackageMsix.IPackage.Foundation.Application application1 = this.Current_RepackageMsix.appxmanifest.IManifestPackage.man_Applications.ApplicationsList[0];
                        // Because else-if is used, uap3 visual elements take priority over plain
                        // uap ones when both flags are set.
                        if (application1.IsVisibility_Uap3_VisualElementsChoice)
                        {
                            // Order tried: Square150x150Logo, then the DefaultTile's
                            // Square71x71Logo, then its Square310x310Logo, and the first non-empty
                            // result wins. Example: with a 150x150 logo that yields "" and a 71x71
                            // logo that resolves, the 71x71 path is returned.
                            if (application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo != null)
                            {
                                string xx150PathString = GetScaledLogoString(application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo);
                                if (xx150PathString != "")
                                {
                                    return xx150PathString;
                                }
                            }
                            if (application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile != null)
                            {
                                if (application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null)
                                {
                                    string xx071PathString = GetScaledLogoString(application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo);
                                    if (xx071PathString != "")
                                    {
                                        return xx071PathString;
                                    }
                                }
                                if (application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo != null)
                                {
                                    string xx310PathString = GetScaledLogoString(application1.Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo);
                                    if (xx310PathString != "")
                                    {
                                        return xx310PathString;
                                    }
                                }
                            }
                        }
                        else if (application1.IsVisibility_Uap_VisualElementsChoice)
                        {
                            // Same order for the plain uap visual elements: 150x150 first, then
                            // the DefaultTile's 71x71 and 310x310 logos.
                            if (application1.Uap_VisualElementsChoice.Square150x150Logo != null)
                            {
                                string xx150PathString = GetScaledLogoString(application1.Uap_VisualElementsChoice.Square150x150Logo);
                                if (xx150PathString != "")
                                {
                                    return xx150PathString;
                                }
                            }
                            if (application1.Uap_VisualElementsChoice.DefaultTile != null)
                            {
                                if (application1.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null)
                                {
                                    string xx071PathString = GetScaledLogoString(application1.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo);
                                    if (xx071PathString != "")
                                    {
                                        return xx071PathString;
                                    }
                                }
                                if (application1.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo != null)
                                {
                                    string xx310PathString = GetScaledLogoString(application1.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo);
                                    if (xx310PathString != "")
                                    {
                                        return xx310PathString;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            // Repeats the ingredient lookup because the application branch can end without
            // returning; in that case a scaled form of the manifest Logo itself is tried.
            if (this.Current_RepackageMsix.ingredients.FindIngredientByPackageName(xxLogoPathString) == null)
            {
                string asapLogoString = GetScaledLogoString(xxLogoPathString);
                if (asapLogoString != "")
                {
                    return asapLogoString;
                }
            }
            // Reached when the Logo matches an ingredient or when no scaled variant was found
            // anywhere.
            return xxLogoPathString;
        }
        #endregion Tab_Browse_&_Export
    }
}
