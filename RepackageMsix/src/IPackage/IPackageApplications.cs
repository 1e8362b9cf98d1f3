/*
 * Finds which application in a manifest defines or refers to a COM class id by checking each
 * application's Com, Com2 and Com4 application extension lists, in that order. The
 * Application-level helpers report only whether a match exists. The per-generation helpers return
 * the first extension for which HasClsidDefinition or HasClsidReference is true. Results follow
 * list order, and a missing list means no match, giving null or false.
 */
using PsfJson;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Com2;
using RepackageMsix.IPackage.Foundation;
using RepackageMsix.Statics;
using System.Collections.Generic;


namespace RepackageMsix.IPackage
{
    public partial class IPackage
    {
        /// <summary>
        /// Returns the first application in ApplicationsList order that any of its COM extension
        /// lists answers for the class id. Returns null when there are no applications or no match.
        /// </summary>
        public static Foundation.Application FindManifestApplicationByComClsidDefinition(IPackage manifest, string clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    if (FindManifestComExtensionByClsidDefinition(manapp, clsid))
                    {
                        return manapp;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Same search, made through HasClsidReference instead of HasClsidDefinition.
        /// </summary>
        public static Foundation.Application FindManifestApplicationByComClsidReference(IPackage manifest, string clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    if (FindManifestComExtensionByClsidReference(manapp, clsid))
                    {
                        return manapp;
                    }
                }
                return null;
            }
            return null;
        }

        /// <summary>
        /// Com is tried first, then Com2, then Com4. A null Extensions gives false, and a null list
        /// just moves the search on to the next list.
        /// </summary>
        public static bool FindManifestComExtensionByClsidDefinition(Foundation.Application manapp, string clsid)
        {
            if (manapp.Extensions != null)
            {
                if (manapp.Extensions.Com_ApplicationExtensionList != null)
                {
                    if (FindComApplicationExtensionByClsidDefinition(manapp.Extensions.Com_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
                if (manapp.Extensions.Com2_ApplicationExtensionList != null)
                {
                    if (FindCom2ApplicationExtensionByClsidDefinition(manapp.Extensions.Com2_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
                if (manapp.Extensions.Com4_ApplicationExtensionList != null)
                {
                    if (FindCom4ApplicationExtensionByClsidDefinition(manapp.Extensions.Com4_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Same order and null handling as the definition check above, made through the reference
        /// lookups.
        /// </summary>
        public static bool FindManifestComExtensionByClsidReference(Foundation.Application manapp, string clsid)
        {
            if (manapp.Extensions != null)
            {
                if (manapp.Extensions.Com_ApplicationExtensionList != null)
                {
                    if (FindComApplicationExtensionByClsidReference(manapp.Extensions.Com_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
                if (manapp.Extensions.Com2_ApplicationExtensionList != null)
                {
                    if (FindCom2ApplicationExtensionByClsidReference(manapp.Extensions.Com2_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
                if (manapp.Extensions.Com4_ApplicationExtensionList != null)
                {
                    if (FindCom4ApplicationExtensionByClsidReference(manapp.Extensions.Com4_ApplicationExtensionList, clsid) != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }


        /// <summary>
        /// A null list or a null clsid returns null without asking any extension. The Com2 and Com4
        /// versions below check only the list and pass clsid on as given.
        /// </summary>
        public static Com.ApplicationExtension FindComApplicationExtensionByClsidDefinition(List<Com.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                if (clsid != null)
                {
                    foreach (Com.ApplicationExtension ext in list)
                    {
                        if (ext.HasClsidDefinition(clsid))
                        {
                            return ext;
                        }
                    }
                }
            }
            return null;
        }

        public static Com.ApplicationExtension FindComApplicationExtensionByClsidReference(List<Com.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                if (clsid != null)
                {
                    foreach (Com.ApplicationExtension ext in list)
                    {
                        if (ext.HasClsidReference(clsid))
                        {
                            return ext;
                        }
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// First-match search over Com2 extensions through HasClsidDefinition; the three methods
        /// that follow repeat it for references and for Com4.
        /// </summary>
        public static Com2.ApplicationExtension FindCom2ApplicationExtensionByClsidDefinition(List<Com2.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                foreach (Com2.ApplicationExtension ext in list)
                {
                    if (ext.HasClsidDefinition(clsid))
                    {
                        return ext;
                    }
                }
            }
            return null;
        }

        public static Com2.ApplicationExtension FindCom2ApplicationExtensionByClsidReference(List<Com2.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                foreach (Com2.ApplicationExtension ext in list)
                {
                    if (ext.HasClsidReference(clsid))
                    {
                        return ext;
                    }
                }
            }
            return null;
        }

        public static Com4.ApplicationExtension FindCom4ApplicationExtensionByClsidDefinition(List<Com4.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                foreach (Com4.ApplicationExtension ext in list)
                {
                    if (ext.HasClsidDefinition(clsid))
                    {
                        return ext;
                    }
                }
            }
            return null;
        }

        public static Com4.ApplicationExtension FindCom4ApplicationExtensionByClsidReference(List<Com4.ApplicationExtension> list, string clsid)
        {
            if (list != null)
            {
                foreach (Com4.ApplicationExtension ext in list)
                {
                    if (ext.HasClsidReference(clsid))
                    {
                        return ext;
                    }
                }
            }
            return null;
        }
    }
}
