/*
 * Searches and edits parsed manifest applications for file type associations, COM servers and
 * in-process servers, and adjusts build numbers in versions that start with 10.0 in the target
 * device families. File type lookups go from an application to its Uap or Uap3 extension and then
 * to the association, comparing extensions case-insensitively. The two Convert methods turn a Uap
 * file type association extension into a Uap3 one that the Uap3 lookups can read back. The COM
 * lookups walk applications, their extension lists of category windows.comServer and the servers
 * inside, returning the first match or null. The version methods read and write MinVersion and
 * MaxVersionTested of the manifest reached through the RepackageMsix passed in, which need not be
 * this instance.
 */
using PsfJson;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage
{
    public partial class IPackage
    {
        /// <summary>
        /// Returns the first application that has a file type association for DotExt. Within each
        /// application, the Uap extensions are checked before the Uap3 ones.
        /// </summary>
        public static Foundation.Application FindManifestApplicationByFileType(IPackage manifest, string DotExt)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application uapp in manifest.man_Applications.ApplicationsList)
                {
                    Uap.ApplicationExtension uext = FindManifestUapApplicationExtensionByFileType(uapp, DotExt);
                    if (uext != null)
                    {
                        return uapp;
                    }
                    Uap3.ApplicationExtension uext3 = FindManifestUap3ApplicationExtensionByFileType(uapp, DotExt);
                    if (uext3 != null)
                    {
                        return uapp;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Looks only into extensions of category windows.fileTypeAssociation, matched exactly,
        /// case included. A null application, Extensions or DotExt gives null.
        /// </summary>
        public static Uap.ApplicationExtension FindManifestUapApplicationExtensionByFileType(Foundation.Application manapp, string DotExt)
        {
            if (manapp != null)
            {
                if (manapp.Extensions != null)
                {
                    if (DotExt != null)
                    {
                        foreach (Uap.ApplicationExtension ext in manapp.Extensions.Uap_ExtensionsList)
                        { 
                            if (ext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (FindManifestUapFileTypeAssociationByFileType(ext.Uap_FileTypeAssociationList, DotExt) != null)
                                {
                                    return ext;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// A Uap3 extension can carry associations in two lists: its Uap3 list is searched first,
        /// then its plain Uap list.
        /// </summary>
        public static Uap3.ApplicationExtension FindManifestUap3ApplicationExtensionByFileType(Foundation.Application manapp, string DotExt)
        {
            if (manapp != null)
            {
                if (manapp.Extensions != null)
                {
                    if (DotExt != null)
                    {
                        foreach (Uap3.ApplicationExtension ext in manapp.Extensions.Uap3_ExtensionsList)
                        {
                            if (ext.Category.Equals("windows.fileTypeAssociation"))
                            {
                                if (FindManifestUap3FileTypeAssociationByFileType(ext.Uap3_FileTypeAssociationList, DotExt) != null)
                                {
                                    return ext;
                                }
                                if (FindManifestUapFileTypeAssociationByFileType(ext.Uap_FileTypeAssociationList, DotExt) != null)
                                {
                                    return ext;
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Both the Uap FileTypes and the Uap10_FileTypes of each association are compared. Both
        /// sides are lowercased, so ".TXT" matches ".txt". The strings are compared whole, so "txt"
        /// does not match ".txt".
        /// </summary>
        public static Uap.FileTypeAssociation FindManifestUapFileTypeAssociationByFileType(List<Uap.FileTypeAssociation> uFileTypeAssociationList, string DotExt)
        {
            foreach (Uap.FileTypeAssociation fta in uFileTypeAssociationList)
            {
                if (fta.SupportedFileTypesList != null)
                {
                    foreach (Uap.FileType ft in fta.SupportedFileTypesList.FileTypes)
                    {
                        if (ft.FileTypeValue.ToLower().Equals(DotExt.ToLower()))
                        {
                            return fta;
                        }
                    }
                    foreach (Uap10.FileType ft in fta.SupportedFileTypesList.Uap10_FileTypes)
                    {
                        if (ft.FileTypeValue.ToLower().Equals(DotExt.ToLower()))
                        {
                            return fta;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Uap3 associations hold their file types in the wrapped BaseUAP_FileAssociation, the
        /// object that ConvertFileTypeAssociation_Uap_Uap3 fills. An association whose wrapped
        /// SupportedFileTypesList is null is skipped.
        /// </summary>
        public static Uap3.FileTypeAssociation FindManifestUap3FileTypeAssociationByFileType(List<Uap3.FileTypeAssociation> u3FileTypeAssociationList, string DotExt)
        {
            foreach (Uap3.FileTypeAssociation fta in u3FileTypeAssociationList)
            {
                if ((fta.BaseUAP_FileAssociation.SupportedFileTypesList) != null)
                {
                    foreach (Uap.FileType ft in fta.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes)
                    {
                        if (ft.FileTypeValue.ToLower().Equals(DotExt.ToLower()))
                        {
                            return fta;
                        }
                    }
                    foreach (Uap10.FileType ft in fta.BaseUAP_FileAssociation.SupportedFileTypesList.Uap10_FileTypes)
                    {
                        if (ft.FileTypeValue.ToLower().Equals(DotExt.ToLower()))
                        {
                            return fta;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Copies the extension's settings onto a new Uap3 extension and converts each Uap
        /// association into the Uap3 form. Only an extension of category
        /// windows.fileTypeAssociation produces a result; any other category, or a null input,
        /// returns null even after the fields were copied.
        /// </summary>
        public static Uap3.ApplicationExtension ConvertApplicationExtension_Uap_Uap3_Fta(Uap.ApplicationExtension uAppExt)
        {
            if (uAppExt != null)
            {
                Uap3.ApplicationExtension u3AppExt = new Uap3.ApplicationExtension(null);
                // string.Clone returns the same instance, and since strings are immutable, sharing
                // them is harmless. Each optional field is copied only when it is set; otherwise
                // the new extension keeps the value its constructor gave it.
                u3AppExt.Category = (string)uAppExt.Category.Clone();
                if (uAppExt.Executable != null)
                {
                    u3AppExt.Executable = (string)uAppExt.Executable.Clone();
                }
                if (uAppExt.EntryPoint != null)
                {
                    u3AppExt.EntryPoint = (string)uAppExt.EntryPoint.Clone();
                }
                if (uAppExt.RuntimeType != null)
                {
                    u3AppExt.RuntimeType = (string)uAppExt.RuntimeType.Clone();
                }
                if (uAppExt.StartPage != null)
                {
                    u3AppExt.StartPage = (string)uAppExt.StartPage.Clone();
                }
                if (uAppExt.ResourceGroup != null)
                {
                    u3AppExt.ResourceGroup = (string)uAppExt.ResourceGroup.Clone();
                }
                if (uAppExt.Uap10_TrustLevel != null)
                {
                    u3AppExt.Uap10_TrustLevel = (string)uAppExt.Uap10_TrustLevel.Clone();
                }
                if (uAppExt.Uap10_RuntimeBehavior != null)
                {
                    u3AppExt.Uap10_RuntimeBehavior = (string)uAppExt.Uap10_RuntimeBehavior.Clone();
                }
                if (uAppExt.Uap10_HostId != null)
                {
                    u3AppExt.Uap10_HostId = (string)uAppExt.Uap10_HostId.Clone();
                }
                if (uAppExt.Uap10_Parameters != null)
                {
                    u3AppExt.Uap10_Parameters = (string)uAppExt.Uap10_Parameters.Clone();
                }
                if (uAppExt.Category.Equals("windows.fileTypeAssociation"))
                {
                    foreach (Uap.FileTypeAssociation ufta in uAppExt.Uap_FileTypeAssociationList)
                    {
                        // Associations go into the Uap3 list, where the Uap3 lookup above reads
                        // them through BaseUAP_FileAssociation.
                        u3AppExt.Uap3_FileTypeAssociationList.Add(ConvertFileTypeAssociation_Uap_Uap3(ufta));
                    }
                    return u3AppExt;
                }
            }
            return null;
        }


        /// <summary>
        /// The Uap association is not converted field by field; its DeepClone becomes
        /// BaseUAP_FileAssociation, which is where the Uap3 lookups read file types.
        /// </summary>
        public static Uap3.FileTypeAssociation ConvertFileTypeAssociation_Uap_Uap3(Uap.FileTypeAssociation ufta)
        {
            Uap3.FileTypeAssociation fta = new Uap3.FileTypeAssociation(null)
            {
                BaseUAP_FileAssociation = ufta.DeepClone()
            };
            return fta;
        }

        /// <summary>
        /// Returns the first application whose Executable contains a fixed launcher file name
        /// anywhere in its path, compared in lower case. Applications with no Executable are
        /// skipped.
        /// </summary>
        public static Foundation.Application FindManifestApplicationWithPsfFtaCom(IPackage manifest)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    if (manapp.Executable != null)
                    {
                        if (manapp.Executable.ToLower().Contains("psfftacom64.exe"))
                        {
                            return manapp;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Delegates the search to the package extensions; returns null when the manifest or its
        /// extensions are missing.
        /// </summary>
        public static Com4.ComServer FindManifestPackageCom4ServerByComClsidDefinition(IPackage manifest, string clsid)
        {
            if (manifest != null)
            {
                if (manifest.man_PackageExtensions != null)
                { 
                    Com4.ComServer comSrv = manifest.man_PackageExtensions.GetPackageCom4ComServer_ComClsidDefinition(clsid);
                    return comSrv;
                }
            }
            return null;
        }


        /// <summary>
        /// Returns the third part of a MinVersion whose first two parts are 10 and 0; for example,
        /// parts 10, 0, 17763, 0 give 17763. When several families qualify, the last one in the
        /// list wins. When none qualifies, or there are no dependencies, the result is 18363.
        /// </summary>
        public uint GetManifestMinVersion(RepackageMsix Current_RepackageMsix)
        {
            uint ret_val = 18363;
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies != null)
            {
                foreach (Foundation.TargetDeviceFamily tdf in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList)
                {
                    if (tdf.MinVersion != null)
                    {
                        int[] minversion = GeneralTypes.Statics.Help_GetVersionNumbers(tdf.MinVersion);
                        if (minversion != null)
                        {
                            if (minversion[0] == 10 && minversion[1] == 0)
                            { 
                                ret_val = (uint)minversion[2];
                            }
                        }
                    }
                }
            }
            return ret_val;
        }

        /// <summary>
        /// Only ever raises the value. A MinVersion starting 10.0 whose third part is below build
        /// is set to build: parts 10, 0, 17763, 0 with build 19041 become "10.0.19041.0", while
        /// 10.0.22000.0 stays as it is. Families with other leading parts keep their numbers.
        /// </summary>
        public void UpdateManifestMinVersion(RepackageMsix Current_RepackageMsix, uint build)
        {
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies != null)
            {
                foreach (Foundation.TargetDeviceFamily tdf in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList)
                {
                    if (tdf.MinVersion != null)
                    {
                        int[] minversion = GeneralTypes.Statics.Help_GetVersionNumbers(tdf.MinVersion);
                        if (minversion != null)
                        {
                            if (minversion[0] == 10 && minversion[1] == 0 && minversion[2]<build)
                            { 
                                minversion[2] = (int)build;
                            }
                        }
                        // The string is rebuilt from four parts for every family that has a
                        // MinVersion, changed or not, so the helper must return at least four
                        // numbers.
                        tdf.MinVersion = minversion[0].ToString() + "." + minversion[1].ToString() + "." + minversion[2].ToString() + "." + minversion[3].ToString();

                    }
                }
            }
        }
        /// <summary>
        /// Applies the same raise-only rule to MaxVersionTested: parts 10, 0, 18362, 0 with build
        /// 19041 become "10.0.19041.0". The string is likewise rebuilt from four parts.
        /// </summary>
        public void UpdateManifestMaxVersionTested(RepackageMsix Current_RepackageMsix, uint build)
        {
            if (Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies != null)
            {
                foreach (Foundation.TargetDeviceFamily tdf in Current_RepackageMsix.appxmanifest.IManifestPackage.man_Dependencies.TargetDeviceFamilyList)
                {
                    if (tdf.MaxVersionTested != null)
                    {
                        int[] maxtestedver = GeneralTypes.Statics.Help_GetVersionNumbers(tdf.MaxVersionTested);
                        if (maxtestedver != null)
                        {
                            if (maxtestedver[0] == 10 && maxtestedver[1] == 0 && maxtestedver[2]<build)
                            {
                                maxtestedver[2] = (int)build;
                            }
                        }
                        tdf.MaxVersionTested = maxtestedver[0].ToString() + "." + maxtestedver[1].ToString() + "." + maxtestedver[2].ToString() + "." + maxtestedver[3].ToString();
                    }
                }
            }
        }

        /// <summary>
        /// The equal-length test plus a case-insensitive StartsWith amounts to a case-insensitive
        /// match of the whole string. "App.exe" matches "app.exe", but "App.exe.bak" fails the
        /// length test. The path is compared with Executable exactly as stored.
        /// </summary>
        public Foundation.Application FindManifestApplication(string fullfilepath)
        {
            if ((fullfilepath != null) && (man_Applications!=null))
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if ((man_app.Executable != null) && (man_app.Executable.Length == fullfilepath.Length))
                    {
                        if (man_app.Executable.StartsWith(fullfilepath, StringComparison.InvariantCultureIgnoreCase))
                        {
                            return man_app;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Application ids are compared ordinally, ignoring case.
        /// </summary>
        public Foundation.Application FindManifestApplicationById(string AppId)
        {
            if ((AppId != null) && (man_Applications != null))
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Id.Equals(AppId, StringComparison.OrdinalIgnoreCase))
                    {
                        return man_app;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The config maps the process path to an application entry, whose id then selects the
        /// manifest application. Returns null when either lookup fails.
        /// </summary>
        public Foundation.Application FindManifestApplicationViaJson(string fullpath, PsfJson.PsfJson ConfigJson)
        {
            if ((man_Applications != null) && (ConfigJson != null))
            {
                PsfJson.JConfig_Application mytestapp = ConfigJson.FindApplicationByTargetProcessName(fullpath);
                if (mytestapp != null)
                {
                    return FindManifestApplicationById(mytestapp.id);
                }
            }
            return null;
        }


        /// <summary>
        /// Searches only first-generation Com extensions of category windows.comServer and returns
        /// the application that holds the first server defining the class id.
        /// FindComServerWithClsid below runs the same search but returns the server itself.
        /// </summary>
        public Foundation.Application FindManifestApplicationWithComServerClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com.ApplicationExtension mycomext in man_app.Extensions.Com_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasClsidDefinition(guid))
                                    {
                                        return man_app;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public Com.ComServer FindComServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com.ApplicationExtension mycomext in man_app.Extensions.Com_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasClsidDefinition(guid))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Com2 form of the server search; FindCom4ServerWithClsid repeats it for Com4 extensions.
        /// </summary>
        public Com2.ComServer FindCom2ServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com2.ApplicationExtension mycomext in man_app.Extensions.Com2_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com2.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasClsidDefinition(guid))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public Com4.ComServer FindCom4ServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasClsidDefinition(guid))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The path is matched through HasFilePathDefinition, so this finds servers whose file
        /// path definition equals the given string.
        /// </summary>
        public Com.ComServer FindComServerWithFilePath(string filePath)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com.ApplicationExtension mycomext in man_app.Extensions.Com_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasFilePathDefinition(filePath))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The Com2 and Com4 forms of the file path search follow the same walk as the Com one.
        /// </summary>
        public Com2.ComServer FindCom2ServerWithFilePath(string filePath)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com2.ApplicationExtension mycomext in man_app.Extensions.Com2_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com2.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasFilePathDefinition(filePath))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        public Com4.ComServer FindCom4ServerWithFilePath(string filePath)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    if (mycomsvr.HasFilePathDefinition(filePath))
                                    {
                                        return mycomsvr;
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Goes one level deeper. For each Com4 server, each in-process server's classes are
        /// compared with the class id ordinally, ignoring case, and the in-process server that
        /// holds the class is returned.
        /// </summary>
        public Com4.InProcessServer FindCom4InprocessServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    foreach (Com4.InProcessServer mycominprcsvr in mycomsvr.InProcessServerList)
                                    {
                                        foreach (Com4.InProcessServerClass mycominprcsvrcls in mycominprcsvr.ClassList)
                                        {
                                            if (mycominprcsvrcls.Id.Equals(guid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return mycominprcsvr;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// In-process servers are matched on Path, case-insensitively, and those without a Path are
        /// skipped; HasFilePathDefinition is not used here.
        /// </summary>
        public Com4.InProcessServer FindCom4InprocessServerWithFilePath(string filePath)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    foreach (Com4.InProcessServer mycominprcsvr in mycomsvr.InProcessServerList)
                                    {
                                        {
                                            if (mycominprcsvr.Path != null)
                                            {
                                                if (mycominprcsvr.Path.Equals(filePath, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    return mycominprcsvr;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Com5 in-process servers are reached through Com4 extensions and servers, via each
        /// server's Com5_InProcessServerList. Classes are matched the same way as for Com4.
        /// </summary>
        public Com5.InProcessServer FindCom5InprocessServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    foreach (Com5.InProcessServer mycominprcsvr in mycomsvr.Com5_InProcessServerList)
                                    {
                                        foreach (Com5.InProcessServerClass mycominprcsvrcls in mycominprcsvr.ClassList)
                                        {
                                            if (mycominprcsvrcls.Id.Equals(guid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return mycominprcsvr;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Path form of the Com5 search, with the same skipping of null paths and the same
        /// case-insensitive comparison.
        /// </summary>
        public Com5.InProcessServer FindCom5InprocessServerWithFilePath(string filePath)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    foreach (Com5.InProcessServer mycominprcsvr in mycomsvr.Com5_InProcessServerList)
                                    {
                                        {
                                            if (mycominprcsvr.Path != null)
                                            {
                                                if (mycominprcsvr.Path.Equals(filePath, StringComparison.InvariantCultureIgnoreCase))
                                                {
                                                    return mycominprcsvr;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Managed in-process servers come from each Com4 server's ManagedInProcessServerList and
        /// are matched by class id the same way.
        /// </summary>
        public Com4.ManagedInProcessServer FindCom4ManagedInprocessServerWithClsid(string guid)
        {
            if (man_Applications != null)
            {
                foreach (Foundation.Application man_app in man_Applications.ApplicationsList)
                {
                    if (man_app.Extensions != null)
                    {
                        foreach (Com4.ApplicationExtension mycomext in man_app.Extensions.Com4_ApplicationExtensionList)
                        {
                            if (mycomext.Category.Equals("windows.comServer"))
                            {
                                foreach (Com4.ComServer mycomsvr in mycomext.ComServerList)
                                {
                                    foreach (Com4.ManagedInProcessServer mycominprcsvr in mycomsvr.ManagedInProcessServerList)
                                    {
                                        foreach (Com4.ManagedInProcessServerClass mycominprcsvrcls in mycominprcsvr.ClassList)
                                        {
                                            if (mycominprcsvrcls.Id.Equals(guid, StringComparison.OrdinalIgnoreCase))
                                            {
                                                return mycominprcsvr;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Checks only package-level Com and Com4 extensions, not application extensions. Braces
        /// are dropped first as in FindComTypelibByTypelib, so "{1234}" is checked as "1234". A
        /// null id gives false.
        /// </summary>
        public bool IsTypelibDefined(string typelib)
        {
            if (typelib != null)
            {
                string typelib2 = typelib;
                if (typelib.StartsWith("{"))
                {
                    typelib2 = typelib.Substring(1, typelib.Length - 2);
                }
                if (man_PackageExtensions != null)
                {
                    foreach (Com.PackageExtension compackext in man_PackageExtensions.ExtensionList_Com)
                    {
                        if (compackext.IsTypelibDefined(typelib2))
                        {
                            return true;
                        }
                    }
                    foreach (Com4.PackageExtension compackext in man_PackageExtensions.ExtensionList_Com4)
                    {
                        if (compackext.IsTypelibDefined(typelib2))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
