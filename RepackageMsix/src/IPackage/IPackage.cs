/*
 * Static lookups that search a parsed manifest for COM entries by interface id, class id or type
 * library id, returning the first match found. Application-level searches mostly delegate to each
 * Application's own Find methods in ApplicationsList order. Package-level searches walk the Com or
 * Com4 package extensions, then their interface lists, then the interfaces or type libraries
 * inside. Each method returns null when nothing matches, and where both levels are searched,
 * applications come before package extensions.
 */
using System.Xml.Schema;
using RepackageMsix.Statics;
using System.Security.AccessControl;
using PsfJson;
using System;
using RepackageMsix.IPackage;
using System.Xml.Serialization;
using RepackageMsix.IPackage.Com;
using RepackageMsix.IPackage.Foundation;
using System.ComponentModel.Design;
using RepackageMsix.IPackage.Com4;


namespace RepackageMsix.IPackage
{
    public partial class IPackage
    {
        /// <summary>
        /// Each application is asked first through Application.FindComInterfaceByIid. Only if none
        /// answers are the package-level Com interfaces compared, using ==, so the id must match
        /// exactly, case included.
        /// </summary>
        public static Com.Interface FindComInterfaceByIid(IPackage manifest, string Iid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    Com.Interface mintf = manapp.FindComInterfaceByIid(Iid);
                    if (mintf != null) return mintf;
                }
            }
            if (manifest.man_PackageExtensions != null && manifest.man_PackageExtensions.ExtensionList_Com != null)
            {
                foreach (Com.PackageExtension compackext in manifest.man_PackageExtensions.ExtensionList_Com)
                {
                    if (compackext.ComInterfaces != null)
                    {
                        foreach (Com.ComInterface comintf in compackext.ComInterfaces)
                        {
                            if (comintf.InterfaceList != null)
                            {
                                foreach (Com.Interface intf in comintf.InterfaceList)
                                {
                                    if (intf.Id == Iid)
                                    {
                                        return intf;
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
        /// Searches only package-level Com4 extensions, with the same exact, case-sensitive id
        /// match.
        /// </summary>
        public static Com4.Interface FindCom4InterfaceByIid(IPackage manifest, string Iid)
        {
            if (manifest.man_PackageExtensions != null && manifest.man_PackageExtensions.ExtensionList_Com4 != null)
            {
                foreach (Com4.PackageExtension compackext in manifest.man_PackageExtensions.ExtensionList_Com4)
                {
                    if (compackext.ComInterfaceList != null)
                    {
                        foreach (Com4.ComInterface comintf in compackext.ComInterfaceList)
                        {
                            if (comintf.InterfaceList != null)
                            {
                                foreach (Com4.Interface intf in comintf.InterfaceList)
                                {
                                    if (intf.Id == Iid)
                                    {
                                        return intf;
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
        /// Each package Com extension runs its own proxy-stub search, and the first non-null answer
        /// is returned.
        /// </summary>
        public static Com.ProxyStub FindComProxyStubByIid(IPackage manifest, string Iid)
        {
            if (manifest.man_PackageExtensions != null)
            {
                foreach (Com.PackageExtension compackext in manifest.man_PackageExtensions.ExtensionList_Com)
                {
                    Com.ProxyStub mstub = compackext.FindProxyStubByIid(Iid);
                    if (mstub != null) return mstub;
                }
            }
            return null;
        }

        /// <summary>
        /// Delegates to each application in order and returns the first server found through
        /// FindComServerByClsidReference.
        /// </summary>
        public static Com.ComServer FindComExeServerByClsidReference(IPackage manifest, string Clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    Com.ComServer msvr = manapp.FindComServerByClsidReference(Clsid);
                    if (msvr != null) return msvr;
                }
            }
            return null;
        }

        /// <summary>
        /// Definition-based counterpart of the lookup above, using FindComServerByClsidDefinition.
        /// </summary>
        public static Com.ComServer FindComExeServerByClsidDefinition(IPackage manifest, string Clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    Com.ComServer msvr = manapp.FindComServerByClsidDefinition(Clsid);
                    if (msvr != null) return msvr;
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts the id with or without braces. When it starts with "{", typelib2 drops the first
        /// and last characters, so "{1234}" becomes "1234". Applications are searched before
        /// package extensions.
        /// </summary>
        public static Com.TypeLib FindComTypelibByTypelib(IPackage manifest, string typelib)
        {
            string typelib2 = typelib;
            if (typelib.StartsWith("{"))
            {
                typelib2 = typelib.Substring(1, typelib.Length - 2);
            }
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    if (manapp.Com_ApplicationExtensionList != null && manapp.Com_ApplicationExtensionList.ComInterfaceList != null)
                    {
                        foreach (Com.ComInterface comintf in manapp.Com_ApplicationExtensionList.ComInterfaceList)
                        {
                            if (comintf.IsTypelibDefined(typelib))
                            {
                                foreach (Com.TypeLib tlib in comintf.TypeLibList)
                                {
                                    if (tlib.IsTypelibDefined(typelib2))
                                    {
                                        return tlib;
                                    }
                                }
                            }
                        }
                    }
                    // Com2 interfaces keep their type libraries in Com_TypeLibList, which uses the
                    // same Com.TypeLib type, so a match there is returned directly.
                    if (manapp.Com2_ApplicationExtensionList != null && manapp.Com2_ApplicationExtensionList.ComInterfaceList != null)
                    {
                        foreach (Com2.ComInterface com2intf in manapp.Com2_ApplicationExtensionList.ComInterfaceList)
                        {
                            if (com2intf.Com_TypeLibList != null)
                            {
                                foreach (Com.TypeLib tlib in com2intf.Com_TypeLibList)
                                {
                                    if (tlib.IsTypelibDefined(typelib2))
                                    {
                                        return tlib;
                                    }
                                }
                            }
                        }
                    }
                    if (manapp.Com4_ApplicationExtensionList != null && manapp.Com4_ApplicationExtensionList.ComInterfaceList != null)
                    {
                        foreach (Com4.ComInterface com4intf in manapp.Com4_ApplicationExtensionList.ComInterfaceList)
                        {
                            if (com4intf.TypeLibList != null)
                            {
                                foreach (Com4.TypeLib tlib4 in com4intf.TypeLibList)
                                {
                                    tlib4.IsTypelibDefined(typelib2);
                                }
                            }
                        }
                    }
                }
            }
            // A package extension is entered only when it reports the type library and its
            // category is windows.comInterface; the matching interface and then the matching
            // TypeLib are narrowed down in turn.
            if (manifest.man_PackageExtensions != null)
            {
                foreach (Com.PackageExtension compackext in manifest.man_PackageExtensions.ExtensionList_Com)
                {
                    if (compackext.IsTypelibDefined(typelib2) && compackext.Category.Equals("windows.comInterface"))
                    {
                        foreach (Com.ComInterface comintf in compackext.ComInterfaces)
                        {
                            if (comintf.IsTypelibDefined(typelib2))
                            {
                                foreach (Com.TypeLib tlib in comintf.TypeLibList)
                                {
                                    if (tlib.IsTypelibDefined(typelib2))
                                    {
                                        return tlib;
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
        /// Com4 counterpart that searches package extensions only. It strips braces the same way
        /// and checks the extension, the interface and the TypeLib in turn.
        /// </summary>
        public static Com4.TypeLib FindCom4TypelibByTypelib(IPackage manifest, string typelib)
        {
            string typelib2 = typelib;
            if (typelib.StartsWith("{"))
            {
                typelib2 = typelib.Substring(1, typelib.Length - 2);
            }
            if (manifest.man_PackageExtensions != null)
            {
                foreach (Com4.PackageExtension compackext in manifest.man_PackageExtensions.ExtensionList_Com4)
                {
                    if (compackext.IsTypelibDefined(typelib2) && compackext.Category.Equals("windows.comInterface"))
                    {
                        foreach (Com4.ComInterface comintf in compackext.ComInterfaceList)
                        {
                            if (comintf.IsTypelibDefined(typelib2))
                            {
                                foreach (Com4.TypeLib tlib in comintf.TypeLibList)
                                {
                                    if (tlib.IsTypelibDefined(typelib2))
                                    {
                                        return tlib;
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
        /// Delegates to each application in turn and returns the first Com surrogate server found.
        /// </summary>
        public static Com.SurrogateServer FindComSurrogateByClsidDefinition(IPackage manifest, string Clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    Com.SurrogateServer msvr = manapp.FindComSurrogateByClsidDefinition(Clsid);
                    if (msvr != null) return msvr;
                }
            }
            return null;
        }

        /// <summary>
        /// Same per-application delegation, for Com3 surrogate servers.
        /// </summary>
        public static Com3.SurrogateServer FindCom3SurrogateByClsidDefinition(IPackage manifest, string Clsid)
        {
            if (manifest.man_Applications != null)
            {
                foreach (Foundation.Application manapp in manifest.man_Applications.ApplicationsList)
                {
                    Com3.SurrogateServer msvr = manapp.FindCom3SurrogateByClsidDefinition(Clsid);
                    if (msvr != null) return msvr;
                }
            }
            return null;
        }
    }
}
