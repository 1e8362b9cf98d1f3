/*
 * Loads a family of XSD files for package manifests into XmlSchema objects, and reads, queries and
 * rewrites an OPC content-types file (a Types root holding Default and Override entries). The
 * AppXManifestSchema constructor imports every schema through ImportSchema, which logs and leaves
 * a field null when its resource is missing. GetSchemas then hands the loaded schemas to a caller
 * in a fixed order. Content_Types parses its file under schema validation into a list that
 * FindByExtension and FindByPartName search and WriteFile saves back. Problems go to the event log
 * through RepackageMsix.DumpToEventlog, and Content_Types also collects them in its Log string.
 */
using PsfJson;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Web;
using System.Windows;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix
{
    /// <summary>
    /// Holds one parsed XmlSchema per manifest schema file, so a caller can build a schema set for
    /// validating manifests from GetSchemas.
    /// </summary>
    public class AppXManifestSchema
    {
        /// <summary>
        /// Does all loading up front, so the fields are ready once construction ends. Each call
        /// passes an empty base name and a null year, and only the file name varies. A failed load
        /// is logged and leaves its field null without stopping the constructor, so later fields
        /// still load.
        /// </summary>
        public AppXManifestSchema()
        {
            // The order of these calls has no effect on the order GetSchemas returns; that order
            // is fixed inside GetSchemas.
            xmlSchema_2015_AppxManifestTypes = ImportSchema("", null, "AppxManifestTypes");
            xmlSchema_2015_AppxPhoneManifestSchema2014 = ImportSchema("", null, "AppxPhoneManifestSchema2014");
            xmlSchema_2015_BuildSchema = ImportSchema("", null, "BuildSchema");
            xmlSchema_2015_ComManifestSchema = ImportSchema("", null, "ComManifestSchema");
            xmlSchema_2015_DesktopManifestSchema = ImportSchema("", null, "DesktopManifestSchema");
            xmlSchema_2015_FoundationManifestSchema = ImportSchema("", null, "FoundationManifestSchema");
            xmlSchema_2015_IotManifestSchema = ImportSchema("", null, "IotManifestSchema");
            xmlSchema_2015_MobileManifestSchema = ImportSchema("", null, "MobileManifestSchema");
            xmlSchema_2015_RestrictedCapabilitiesManifestSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema");
            xmlSchema_2015_RestrictedCapabilitiesManifestSchema_v2 = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_v2");
            xmlSchema_2015_UapManifestSchema = ImportSchema("", null, "UapManifestSchema");
            xmlSchema_2015_UapManifestSchema_v2 = ImportSchema("", null, "UapManifestSchema_v2");
            xmlSchema_2015_UapManifestSchema_v3 = ImportSchema("", null, "UapManifestSchema_v3");
            xmlSchema_2015_WindowsCapabilitiesManifestSchema = ImportSchema("", null, "WindowsCapabilitiesManifestSchema");
            xmlSchema_2015_WindowsCapabilitiesManifestSchema_v2 = ImportSchema("", null, "WindowsCapabilitiesManifestSchema_v2");
            xmlSchema_2016_DesktopManifestSchema_v2 = ImportSchema("", null, "DesktopManifestSchema_v2");
            xmlSchema_2016_RestrictedCapabilitiesManifestSchema_v3 = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_v3");
            xmlSchema_2016_UapManifestSchema_v4 = ImportSchema("", null, "UapManifestSchema_v4");
            xmlSchema_2016_WindowsCapabilitiesManifestSchema_v3 = ImportSchema("", null, "WindowsCapabilitiesManifestSchema_v3");
            xmlSchema_2017_ComManifestSchema_v2 = ImportSchema("", null, "ComManifestSchema_v2");
            xmlSchema_2017_DesktopManifestSchema_v3 = ImportSchema("", null, "DesktopManifestSchema_v3");
            xmlSchema_2017_DesktopManifestSchema_v4 = ImportSchema("", null, "DesktopManifestSchema_v4");
            xmlSchema_2017_IotManifestSchema_v2 = ImportSchema("", null, "IotManifestSchema_v2");
            xmlSchema_2017_RestrictedCapabilitiesManifestSchema_v4 = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_v4");
            xmlSchema_2017_UapManifestSchema_v5 = ImportSchema("", null, "UapManifestSchema_v5");
            xmlSchema_2017_UapManifestSchema_v6 = ImportSchema("", null, "UapManifestSchema_v6");
            xmlSchema_2018_DesktopManifestSchema_v5 = ImportSchema("", null, "DesktopManifestSchema_v5");
            xmlSchema_2018_DesktopManifestSchema_v6 = ImportSchema("", null, "DesktopManifestSchema_v6");
            xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v5 = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_v5");
            xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v6 = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_v6");
            xmlSchema_2018_UapManifestSchema_v7 = ImportSchema("", null, "UapManifestSchema_v7");
            xmlSchema_2018_UapManifestSchema_v8 = ImportSchema("", null, "UapManifestSchema_v8");
            xmlSchema_2019_CloudFilesManifestSchema = ImportSchema("", null, "CloudFilesManifestSchema");
            xmlSchema_2019_ComManifestSchema_v3 = ImportSchema("", null, "ComManifestSchema_v3");
            xmlSchema_2019_PreviewManifestSchema_MsixAppCompatSupport = ImportSchema("", null, "PreviewManifestSchema_MsixAppCompatSupport");
            xmlSchema_2019_UapManifestSchema_v10 = ImportSchema("", null, "UapManifestSchema_v10");
            xmlSchema_2019_UapManifestSchema_v11 = ImportSchema("", null, "UapManifestSchema_v11");
            xmlSchema_2020_ComManifestSchema_v4 = ImportSchema("", null, "ComManifestSchema_v4");
            xmlSchema_2020_DesktopManifestSchema_v7 = ImportSchema("", null, "DesktopManifestSchema_v7");
            xmlSchema_2020_PreviewManifestSchema_MsixAppCompatSupport_v3 = ImportSchema("", null, "PreviewManifestSchema_MsixAppCompatSupport_v3");
            xmlSchema_2020_UapManifestSchema_v12 = ImportSchema("", null, "UapManifestSchema_v12");
            xmlSchema_2020_VirtualizationManifestSchema = ImportSchema("", null, "VirtualizationManifestSchema");
            // UapManifestSchema_v12 is read a second time here, and the new XmlSchema object
            // replaces the one stored a few lines earlier.
            xmlSchema_2020_UapManifestSchema_v12 = ImportSchema("", null, "UapManifestSchema_v12");
            xmlSchema_2021_DesktopManifestSchema_v8 = ImportSchema("", null, "DesktopManifestSchema_v8");
            xmlSchema_2021_UapManifestSchema_v13 = ImportSchema("", null, "UapManifestSchema_v13");
            xmlSchema_2021_ByTim_DesktopManifestSchema_v9 = ImportSchema("", null, "DesktopManifestSchema_v9");
            xmlSchema_2023_ByTim_DesktopManifestSchema_v10 = ImportSchema("", null, "DesktopManifestSchema_v10");
            xmlSchema_2023_ByTim_ComManifestSchema_v5 = ImportSchema("", null, "ComManifestSchema_v5");
            xmlSchema_2023_ByTim_Win32Dependencies = ImportSchema("", null, "Win32Dependencies");
            xmlSchema_2024_UapManifestSchema_v15 = ImportSchema("", null, "UapManifestSchema_v15");
            xmlSchema_2024_UapManifestSchema_v15a = ImportSchema("", null, "UapManifestSchema_v15a");
            xmlSchema_2024_UapManifestSchema_v16 = ImportSchema("", null, "UapManifestSchema_v16");
            xmlSchema_2024_UapManifestSchema_v17 = ImportSchema("", null, "UapManifestSchema_v17");
            xmlSchema_2024_DesktopManifestSchema_v11 = ImportSchema("", null, "DesktopManifestSchema_v11");

            // genTemplate is loaded like the manifest schemas, and GetSchemas always appends it
            // after all of them.
            xmlSchema_genTemplate = ImportSchema("", null, "genTemplate");
        }
        // 2015: FoundationManifestSchema, AppxManifestTypes, UapManifestSchema, UapManifestSchema_v2, UapManifestSchema_v3, MobileManifestSchema, IotManifestSchema, DesktopManifestSchema, 
        //      RestrictedCapabilitiesManifestSchema, RestrictedCapabilitiesManifestSchema_v2, ComManifestSchema, AppxPhoneManifestSchema2014, BundleManifestSchema2013, BundleManifestSchema2014, FoundationManifestSchema_v2, 
        //      HolographicManifestSchema, ServerManifestSchema, WindowsCapabilitiesManifestSchema, WindowsCapabilitiesManifestSchema_v2, XboxManifestSchema
        // 2016: UapManifestSchema_v4, RestrictedCapabilitiesManifestSchema_v3, DesktopManifestSchema_v2, BundleManifestSchema2016, WindowsCapabilitiesManifestSchema_v3
        // 2017: UapManifestSchema_v5, UapManifestSchema_v6, RestrictedCapabilitiesManifestSchema_v4, IotManifestSchema_v2, ComManifestSchema_v2, BundleManifestSchema2017, 
        //      DesktopManifestSchema_v3, DesktopManifestSchema_v4
        // 2018: UapManifestSchema_v7, UapManifestSchema_v8, RestrictedCapabilitiesManifestSchema_v5, RestrictedCapabilitiesManifestSchema_v6, BundleManifestSchema2018, DesktopManifestSchema_v5, 
        //      DesktopManifestSchema_v6
        // 2019: ComManifestSchema_v3, CloudFilesManifestSchema, UapManifestSchema_v10, UapManifestSchema_v11, BundleManifestSchema2019, PreviewManifestSchema_MsixAppCompatSupport
        // 2020: ComManifestSchema_v4, DesktopManifestSchema_v7, PreviewManifestSchema_MsixAppCompatSupport_v3, UapManifestSchema_v12, VirtualizationManifestSchema
        // 2021: DesktopManifestSchema_v8, UapManifestSchema_v13
        // 2021: DesktopManifestSchema_v9
        // 2023: DesktopManifestSchema_v10, ComManifestSchema_v5, Win32Dependencies
        // 2024: UapManifestSchema_v15, UapManifestSchema_v15a, UapManifestSchema_v16, UapManifestSchema_v17, DesktopManifestSchema_v11
        public XmlSchema xmlSchema_2015_AppxManifestTypes;
        public XmlSchema xmlSchema_2015_AppxPhoneManifestSchema2014;
        public XmlSchema xmlSchema_2015_BuildSchema;
        /// <summary>
        /// The four Bundle fields, FoundationManifestSchema_v2, HolographicManifestSchema,
        /// ServerManifestSchema, XboxManifestSchema and DeploymentManifestSchema are never assigned
        /// in the constructor. They stay null unless other code sets these public fields, and
        /// GetSchemas then leaves them out.
        /// </summary>
        public XmlSchema xmlSchema_2015_BundleManifestSchema2013;
        public XmlSchema xmlSchema_2015_BundleManifestSchema2014;
        public XmlSchema xmlSchema_2015_ComManifestSchema;
        public XmlSchema xmlSchema_2015_DesktopManifestSchema;
        public XmlSchema xmlSchema_2015_FoundationManifestSchema;
        public XmlSchema xmlSchema_2015_FoundationManifestSchema_v2;
        public XmlSchema xmlSchema_2015_HolographicManifestSchema;
        public XmlSchema xmlSchema_2015_IotManifestSchema;
        public XmlSchema xmlSchema_2015_MobileManifestSchema;
        public XmlSchema xmlSchema_2015_RestrictedCapabilitiesManifestSchema;
        public XmlSchema xmlSchema_2015_RestrictedCapabilitiesManifestSchema_v2;
        public XmlSchema xmlSchema_2015_ServerManifestSchema;
        public XmlSchema xmlSchema_2015_UapManifestSchema;
        public XmlSchema xmlSchema_2015_UapManifestSchema_v2;
        public XmlSchema xmlSchema_2015_UapManifestSchema_v3;
        public XmlSchema xmlSchema_2015_WindowsCapabilitiesManifestSchema;
        public XmlSchema xmlSchema_2015_WindowsCapabilitiesManifestSchema_v2;
        public XmlSchema xmlSchema_2015_XboxManifestSchema;
        public XmlSchema xmlSchema_2016_BundleManifestSchema2016;
        public XmlSchema xmlSchema_2016_DesktopManifestSchema_v2;
        public XmlSchema xmlSchema_2016_RestrictedCapabilitiesManifestSchema_v3;
        public XmlSchema xmlSchema_2016_UapManifestSchema_v4;
        public XmlSchema xmlSchema_2016_WindowsCapabilitiesManifestSchema_v3;
        public XmlSchema xmlSchema_2017_BundleManifestSchema2017;
        public XmlSchema xmlSchema_2017_ComManifestSchema_v2;
        public XmlSchema xmlSchema_2017_DesktopManifestSchema_v3;
        public XmlSchema xmlSchema_2017_DesktopManifestSchema_v4;
        public XmlSchema xmlSchema_2017_IotManifestSchema_v2;
        public XmlSchema xmlSchema_2017_RestrictedCapabilitiesManifestSchema_v4;
        public XmlSchema xmlSchema_2017_UapManifestSchema_v5;
        public XmlSchema xmlSchema_2017_UapManifestSchema_v6;
        public XmlSchema xmlSchema_2018_BundleManifestSchema2018;
        public XmlSchema xmlSchema_2018_DesktopManifestSchema_v5;
        public XmlSchema xmlSchema_2018_DesktopManifestSchema_v6;
        public XmlSchema xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v5;
        public XmlSchema xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v6;
        public XmlSchema xmlSchema_2018_UapManifestSchema_v7;
        public XmlSchema xmlSchema_2018_UapManifestSchema_v8;
        public XmlSchema xmlSchema_2019_BundleManifestSchema2019;
        public XmlSchema xmlSchema_2019_CloudFilesManifestSchema;
        public XmlSchema xmlSchema_2019_ComManifestSchema_v3;
        public XmlSchema xmlSchema_2019_PreviewManifestSchema_MsixAppCompatSupport;
        public XmlSchema xmlSchema_2019_UapManifestSchema_v10;
        public XmlSchema xmlSchema_2019_UapManifestSchema_v11;
        public XmlSchema xmlSchema_2020_ComManifestSchema_v4;
        /// <summary>
        /// Not loaded by the constructor, so GetSchemas skips it while it is null.
        /// </summary>
        public XmlSchema xmlSchema_2020_DeploymentManifestSchema;
        public XmlSchema xmlSchema_2020_DesktopManifestSchema_v7;
        public XmlSchema xmlSchema_2020_PreviewManifestSchema_MsixAppCompatSupport_v3;
        public XmlSchema xmlSchema_2020_UapManifestSchema_v12;
        public XmlSchema xmlSchema_2020_VirtualizationManifestSchema;
        public XmlSchema xmlSchema_2021_DesktopManifestSchema_v8;
        public XmlSchema xmlSchema_2021_UapManifestSchema_v13;
        public XmlSchema xmlSchema_2021_ByTim_DesktopManifestSchema_v9;
        public XmlSchema xmlSchema_2023_ByTim_DesktopManifestSchema_v10;
        public XmlSchema xmlSchema_2023_ByTim_ComManifestSchema_v5;
        public XmlSchema xmlSchema_2023_ByTim_Win32Dependencies;
        public XmlSchema xmlSchema_2024_UapManifestSchema_v15;
        public XmlSchema xmlSchema_2024_UapManifestSchema_v15a;
        public XmlSchema xmlSchema_2024_UapManifestSchema_v16;
        public XmlSchema xmlSchema_2024_UapManifestSchema_v17;
        public XmlSchema xmlSchema_2024_DesktopManifestSchema_v11;

        /// <summary>
        /// Filled from the resource named genTemplate.xsd, like the other fields.
        /// </summary>
        public XmlSchema xmlSchema_genTemplate;

        /// <summary>
        /// Returns the non-null schemas in a fixed order. The foundation schema comes first,
        /// followed by the types and UAP schemas its existing comments mark as imported by it. The
        /// mobile, IoT, desktop, restricted-capability, COM, phone, build, bundle, capability and
        /// other extension families come after, each family in rising version order. Null fields
        /// are skipped without notice, since ImportSchema has already logged why they are missing.
        /// With only the constructor's assignments, the list holds at most 54 schemas.
        /// </summary>
        public List<XmlSchema> GetSchemas()
        {
            // A new list is built on every call, so a caller can add to it or remove from it
            // without touching the fields. The XmlSchema objects in it are the same instances the
            // fields hold.
            List<XmlSchema> xs = new List<XmlSchema>();
            //Schema 2015
            //220A7C21 FoundationManifestSchema xsi:schemaLocation="http://tempuri.org/2015/ /Schemas/FoundationManifestSchema.xsd" 
            if (xmlSchema_2015_FoundationManifestSchema != null) { xs.Add(xmlSchema_2015_FoundationManifestSchema); }
            //2D7721B6 AppxManifestTypes (imported by FM) 
            if (xmlSchema_2015_AppxManifestTypes != null) { xs.Add(xmlSchema_2015_AppxManifestTypes); }
            //03E7282D UapManifestSchema (imported by FM)
            if (xmlSchema_2015_UapManifestSchema != null) { xs.Add(xmlSchema_2015_UapManifestSchema); }
            //379F62F0 UapManifestSchema_v2 (imported by FM)
            if (xmlSchema_2015_UapManifestSchema_v2 != null) { xs.Add(xmlSchema_2015_UapManifestSchema_v2); }
            //29067815 UapManifestSchema_v3 (imported by FM)
            if (xmlSchema_2015_UapManifestSchema_v3 != null) { xs.Add(xmlSchema_2015_UapManifestSchema_v3); }
            //2016
            //C4988139 UapManifestSchema_v4 (imported by FM)
            if (xmlSchema_2016_UapManifestSchema_v4 != null) { xs.Add(xmlSchema_2016_UapManifestSchema_v4); }
            //2017
            //7418CEB9 UapManifestSchema_v5 (imported by FM)
            if (xmlSchema_2017_UapManifestSchema_v5 != null) { xs.Add(xmlSchema_2017_UapManifestSchema_v5); }
            //FBE5FDD6 UapManifestSchema_v6 (imported by FM)
            if (xmlSchema_2017_UapManifestSchema_v6 != null) { xs.Add(xmlSchema_2017_UapManifestSchema_v6); }
            //2018
            //53F2C3E1 UapManifestSchema_v7 (imported by FM)
            if (xmlSchema_2018_UapManifestSchema_v7 != null) { xs.Add(xmlSchema_2018_UapManifestSchema_v7); }
            //650DE434 UapManifestSchema_v8 (imported by FM)
            if (xmlSchema_2018_UapManifestSchema_v8 != null) { xs.Add(xmlSchema_2018_UapManifestSchema_v8); }
            //2019
            //BE654D90 UapManifestSchema_v10 (imported by FM)
            if (xmlSchema_2019_UapManifestSchema_v10 != null) { xs.Add(xmlSchema_2019_UapManifestSchema_v10); }
            //64BE7039 UapManifestSchema_v11 (imported by FM)
            if (xmlSchema_2019_UapManifestSchema_v11 != null) { xs.Add(xmlSchema_2019_UapManifestSchema_v11); }
            //2020
            //7794C1F1 UapManifestSchema_v12 (imported by FM)
            if (xmlSchema_2020_UapManifestSchema_v12 != null) { xs.Add(xmlSchema_2020_UapManifestSchema_v12); }
            //2021
            //164AAAD6 UapManifestSchema_v13 (imported by FM)
            if (xmlSchema_2021_UapManifestSchema_v13 != null) { xs.Add(xmlSchema_2021_UapManifestSchema_v13); }
            //2024
            //9E907DAE UapManifestSchema_v15 (imported by FM)
            if (xmlSchema_2024_UapManifestSchema_v15 != null) { xs.Add(xmlSchema_2024_UapManifestSchema_v15); }
            //3BBD2040 UapManifestSchema_v15a (imported by FM)
            if (xmlSchema_2024_UapManifestSchema_v15a != null) { xs.Add(xmlSchema_2024_UapManifestSchema_v15a); }
            //BBD687AA UapManifestSchema_v16 (imported by FM)
            if (xmlSchema_2024_UapManifestSchema_v16 != null) { xs.Add(xmlSchema_2024_UapManifestSchema_v16); }
            //9C5DA89E UapManifestSchema_v17 (imported by FM)
            if (xmlSchema_2024_UapManifestSchema_v17 != null) { xs.Add(xmlSchema_2024_UapManifestSchema_v17); }

            //2015
            //35D12E73 MobileManifestSchema 
            if (xmlSchema_2015_MobileManifestSchema != null) { xs.Add(xmlSchema_2015_MobileManifestSchema); }
            //727C135E IotManifestSchema xsi:schemaLocation="http://tempuri.org/2015/ /Schemas/IotManifestSchema.xsd
            if (xmlSchema_2015_IotManifestSchema != null) { xs.Add(xmlSchema_2015_IotManifestSchema); }
            //2017
            //457F6C28 IotManifestSchema_v2 xsi:schemaLocation="http://tempuri.org/2017/ /Schemas/IotManifestSchema_v2.xsd
            if (xmlSchema_2017_IotManifestSchema_v2 != null) { xs.Add(xmlSchema_2017_IotManifestSchema_v2); }
            //2015
            //C74CA0C7 DesktopManifestSchema xsi:schemaLocation="http://tempuri.org/2015/ /Schemas/DesktopManifestSchema.xsd" 
            if (xmlSchema_2015_DesktopManifestSchema != null) { xs.Add(xmlSchema_2015_DesktopManifestSchema); }
            //2016
            //80C17033 DesktopManifestSchema_v2
            if (xmlSchema_2016_DesktopManifestSchema_v2 != null) { xs.Add(xmlSchema_2016_DesktopManifestSchema_v2); }
            //2017
            //40424930 DesktopManifestSchema_v3 
            if (xmlSchema_2017_DesktopManifestSchema_v3 != null) { xs.Add(xmlSchema_2017_DesktopManifestSchema_v3); }
            //2017
            //F40FB570 DesktopManifestSchema_v4
            if (xmlSchema_2017_DesktopManifestSchema_v4 != null) { xs.Add(xmlSchema_2017_DesktopManifestSchema_v4); }
            //2018
            //80377076 DesktopManifestSchema_v5
            if (xmlSchema_2018_DesktopManifestSchema_v5 != null) { xs.Add(xmlSchema_2018_DesktopManifestSchema_v5); }
            //2018
            //31E38F41 DesktopManifestSchema_v6
            if (xmlSchema_2018_DesktopManifestSchema_v6 != null) { xs.Add(xmlSchema_2018_DesktopManifestSchema_v6); }
            //2020
            //15631372 DesktopManifestSchema_v7 
            if (xmlSchema_2020_DesktopManifestSchema_v7 != null) { xs.Add(xmlSchema_2020_DesktopManifestSchema_v7); }
            //2021
            //B3E4FF4F DesktopManifestSchema_v8 
            if (xmlSchema_2021_DesktopManifestSchema_v8 != null) { xs.Add(xmlSchema_2021_DesktopManifestSchema_v8); }
            //2021
            //DCE4CFB0 DesktopManifestSchema_v9
            if (xmlSchema_2021_ByTim_DesktopManifestSchema_v9 != null) { xs.Add(xmlSchema_2021_ByTim_DesktopManifestSchema_v9); }
            //2023
            //A3B1AD0E DesktopManifestSchema_v10
            if (xmlSchema_2023_ByTim_DesktopManifestSchema_v10 != null) { xs.Add(xmlSchema_2023_ByTim_DesktopManifestSchema_v10); }
            //2024
            //7FF66A90 DesktopManifestSchema_v11
            if (xmlSchema_2024_DesktopManifestSchema_v11 != null) { xs.Add(xmlSchema_2024_DesktopManifestSchema_v11); }
            //2015
            //F6C418D2 RestrictedCapabilitiesManifestSchema
            if (xmlSchema_2015_RestrictedCapabilitiesManifestSchema != null) { xs.Add(xmlSchema_2015_RestrictedCapabilitiesManifestSchema); }
            //A565B8CB RestrictedCapabilitiesManifestSchema_v2
            if (xmlSchema_2015_RestrictedCapabilitiesManifestSchema_v2 != null) { xs.Add(xmlSchema_2015_RestrictedCapabilitiesManifestSchema_v2); }
            //2016
            //ED995AEF RestrictedCapabilitiesManifestSchema_v3
            if (xmlSchema_2016_RestrictedCapabilitiesManifestSchema_v3 != null) { xs.Add(xmlSchema_2016_RestrictedCapabilitiesManifestSchema_v3); }
            //2017
            //2FD114FB RestrictedCapabilitiesManifestSchema_v4
            if (xmlSchema_2017_RestrictedCapabilitiesManifestSchema_v4 != null) { xs.Add(xmlSchema_2017_RestrictedCapabilitiesManifestSchema_v4); }
            //2018
            //3F30F692 RestrictedCapabilitiesManifestSchema_v5
            if (xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v5 != null) { xs.Add(xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v5); }
            //2018
            //E34A1CD1 RestrictedCapabilitiesManifestSchema_v6
            if (xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v6 != null) { xs.Add(xmlSchema_2018_RestrictedCapabilitiesManifestSchema_v6); }
            //2015
            //802498BF ComManifestSchema
            if (xmlSchema_2015_ComManifestSchema != null) { xs.Add(xmlSchema_2015_ComManifestSchema); }
            //2017
            //03D4C060 ComManifestSchema_v2
            if (xmlSchema_2017_ComManifestSchema_v2 != null) { xs.Add(xmlSchema_2017_ComManifestSchema_v2); }
            //2019
            //4F2E7A11 ComManifestSchema_v3
            if (xmlSchema_2019_ComManifestSchema_v3 != null) { xs.Add(xmlSchema_2019_ComManifestSchema_v3); }
            //2020
            //947C6645 ComManifestSchema_v4 
            if (xmlSchema_2020_ComManifestSchema_v4 != null) { xs.Add(xmlSchema_2020_ComManifestSchema_v4); }
            //2023
            //7DA8499E ComManifestSchema_v5
            if (xmlSchema_2023_ByTim_ComManifestSchema_v5 != null) { xs.Add(xmlSchema_2023_ByTim_ComManifestSchema_v5); }
            //2023
            //39FE5C37 Win32Dependencies
            if (xmlSchema_2023_ByTim_Win32Dependencies != null) { xs.Add(xmlSchema_2023_ByTim_Win32Dependencies); }
            //2015
            //30C48991 AppxPhoneManifestSchema2014
            if (xmlSchema_2015_AppxPhoneManifestSchema2014 != null) { xs.Add(xmlSchema_2015_AppxPhoneManifestSchema2014); }
            //3E2FDF9B BuildSchema xsi:schemaLocation="http://tempuri.org/2015/ /Schemas/BuildSchema.xsd
            if (xmlSchema_2015_BuildSchema != null) { xs.Add(xmlSchema_2015_BuildSchema); }
            //BBB06C6E BundleManifestSchema2013 xsi:schemaLocation="http://schemas.microsoft.com/appx/2013/bundle ..\AppxBundleManifestSchema2013.xsd
            if (xmlSchema_2015_BundleManifestSchema2013 != null) { xs.Add(xmlSchema_2015_BundleManifestSchema2013); }
            //97382AD2 x BundleManifestSchema2014
            if (xmlSchema_2015_BundleManifestSchema2014 != null) { xs.Add(xmlSchema_2015_BundleManifestSchema2014); }
            //2016
            //8D59EE91 BundleManifestSchema2016 
            if (xmlSchema_2016_BundleManifestSchema2016 != null) { xs.Add(xmlSchema_2016_BundleManifestSchema2016); }
            //2017
            //2D1DA819 x BundleManifestSchema2017 
            if (xmlSchema_2017_BundleManifestSchema2017 != null) { xs.Add(xmlSchema_2017_BundleManifestSchema2017); }
            //2018
            //69C3B73A x BundleManifestSchema2018 
            if (xmlSchema_2018_BundleManifestSchema2018 != null) { xs.Add(xmlSchema_2018_BundleManifestSchema2018); }
            //2019
            //025BD451 x BundleManifestSchema2019 
            if (xmlSchema_2019_BundleManifestSchema2019 != null) { xs.Add(xmlSchema_2019_BundleManifestSchema2019); }
            //2015
            //B490889F FoundationManifestSchema_v2 
            if (xmlSchema_2015_FoundationManifestSchema_v2 != null) { xs.Add(xmlSchema_2015_FoundationManifestSchema_v2); }
            //5622DAA0 HolographicManifestSchema 
            if (xmlSchema_2015_HolographicManifestSchema != null) { xs.Add(xmlSchema_2015_HolographicManifestSchema); }
            //439F2612 ServerManifestSchema 
            if (xmlSchema_2015_ServerManifestSchema != null) { xs.Add(xmlSchema_2015_ServerManifestSchema); }
            //0E7A26E6 WindowsCapabilitiesManifestSchema
            if (xmlSchema_2015_WindowsCapabilitiesManifestSchema != null) { xs.Add(xmlSchema_2015_WindowsCapabilitiesManifestSchema); }
            //8F2A0689 WindowsCapabilitiesManifestSchema_v2 
            if (xmlSchema_2015_WindowsCapabilitiesManifestSchema_v2 != null) { xs.Add(xmlSchema_2015_WindowsCapabilitiesManifestSchema_v2); }
            //2016
            //C7D63B7F WindowsCapabilitiesManifestSchema_v3
            if (xmlSchema_2016_WindowsCapabilitiesManifestSchema_v3 != null) { xs.Add(xmlSchema_2016_WindowsCapabilitiesManifestSchema_v3); }
            //D98E40DA XboxManifestSchema 
            if (xmlSchema_2015_XboxManifestSchema != null) { xs.Add(xmlSchema_2015_XboxManifestSchema); }
            //2019
            //B8DFB09A CloudFilesManifestSchema
            if (xmlSchema_2019_CloudFilesManifestSchema != null) { xs.Add(xmlSchema_2019_CloudFilesManifestSchema); }
            //36880AA2 PreviewManifestSchema_MsixAppCompatSupport 
            if (xmlSchema_2019_PreviewManifestSchema_MsixAppCompatSupport != null) { xs.Add(xmlSchema_2019_PreviewManifestSchema_MsixAppCompatSupport); }
            //2020
            //D130D05B PreviewManifestSchema_MsixAppCompatSupport_v3
            if (xmlSchema_2020_PreviewManifestSchema_MsixAppCompatSupport_v3 != null) { xs.Add(xmlSchema_2020_PreviewManifestSchema_MsixAppCompatSupport_v3); }
            //2020
            //12877EEE DeploymentManifestSchema
            if (xmlSchema_2020_DeploymentManifestSchema != null) { xs.Add(xmlSchema_2020_DeploymentManifestSchema); }
            //2020
            //3EE19B3B VirtualizationManifestSchema
            if (xmlSchema_2020_VirtualizationManifestSchema != null) { xs.Add(xmlSchema_2020_VirtualizationManifestSchema); }

            // Appended last, so the template never precedes a manifest schema in the list.
            if (xmlSchema_genTemplate != null) { xs.Add(xmlSchema_genTemplate); }
            // An empty list is returned if every field is null.
            return xs;
        }

        /// <summary>
        /// Fetches the text of name plus ".xsd" through GetResourceFileAsString and parses it. It
        /// returns null when nothing usable comes back. For example, name "UapManifestSchema_v3"
        /// requests "UapManifestSchema_v3.xsd" with an empty base name and a null year.
        /// </summary>
        private XmlSchema ImportSchema(string basename, string year, string name)
        {
            XmlSchema xmlSchema = null;
            string contents;
            // GetType() passes this class's type, so the lookup is tied to AppXManifestSchema
            // rather than to the caller.
            contents = AppXBlockMapSchemaVersions.GetResourceFileAsString(GetType(), basename, year, name + ".xsd");
            // A null result and an empty string are handled the same way: no parse happens, and
            // the error branch logs.
            if (contents != null && contents.Length > 0)
            {
                //Either using the schema constructor or the Read method of XMLSchema properly adds the targetNamespace of to the schema as well as type definitions.
                //XMLSchema.Read Method:  Loads an XML Schema from the specified stream, assigning the specified validation event handler.
                StringReader s_stringReader = new StringReader(contents);
                // Passing ValidationCallback makes XmlSchema.Read report schema problems to that
                // handler instead of throwing them. A schema with errors can therefore still come
                // back non-null, and only the event log shows the problems.
                xmlSchema = XmlSchema.Read(XmlReader.Create(s_stringReader), ValidationCallback);
            }
            else
            {
                // Null and empty parts concatenate as nothing. With the constructor's arguments, a
                // missing Win32Dependencies resource is logged as "Schema ..Win32Dependencies.xsd:
                // ..." and the field stays null.
                RepackageMsix.DumpToEventlog(EventType.EventError, "Schema " + basename + "." + year + "." + name + ".xsd: Unexpected exception occurred finding resource: Content_Types", (int)PriorityType.ErrorPriority);
            }

            // The result is null when the resource was missing or empty.
            return xmlSchema;

        }

        /// <summary>
        /// Static, so it can serve as the handler for every schema read, whichever instance started
        /// the read.
        /// </summary>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            // Both severities are logged as error events. Only the priority argument tells a
            // warning from an error.
            if (args.Severity == XmlSeverityType.Warning)
            {
                RepackageMsix.DumpToEventlog(EventType.EventError, "Schema Warning:" + args.Message, (int)PriorityType.WarnPriority);
            }
            else if (args.Severity == XmlSeverityType.Error)
            {
                RepackageMsix.DumpToEventlog(EventType.EventError, "Schema Error:" + args.Message, (int)PriorityType.ErrorPriority);
            }
        }
    }

    /// <summary>
    /// One content-type entry. A Default entry maps a file extension, and an Override entry maps a
    /// single part name.
    /// </summary>
    public class Content_Type
    {
        public bool IsDefault { get; set; }
        public bool IsOverride { get; set; }
        public string ContentType { get; set; }
        public string Extension { get; set; }
        public string PartName { get; set; }
        /// <summary>
        /// Only one of extension and partname is normally set. The constructor of Content_Types
        /// passes null for the one that does not apply to the entry's kind.
        /// </summary>
        public Content_Type(bool isDefault, string contentType, string extension, string partname)
        {
            IsDefault = isDefault;
            // IsOverride starts as the inverse of IsDefault. Both have public setters, though, so
            // later code can make them disagree. WriteFile looks only at IsDefault.
            IsOverride = !isDefault;
            ContentType = contentType;
            Extension = extension;
            PartName = partname;
        }
    }

    /// <summary>
    /// Parses a content-types file into types when constructed. It keeps entries in file order and
    /// records progress, validation messages and exceptions in Log.
    /// </summary>
    public class Content_Types
    {
        /// <summary>
        /// Holds entries in document order. WriteFile emits them in this same order, so a read
        /// followed by a write keeps the original sequence, and entries added later come out at the
        /// end.
        /// </summary>
        public List<Content_Type> types = new List<Content_Type>();
        /// <summary>
        /// Grows by one line per step, each line starting with a newline and a tab. It is never
        /// cleared after construction, so WriteFile messages are added after the reading messages.
        /// </summary>
        public string Log = "";
        public bool HasChanged = false;
        /// <summary>
        /// Created in the constructor. WriteFile uses its target namespace, so if creation failed
        /// here, WriteFile's own try block catches and logs the resulting failure.
        /// </summary>
        Content_TypesSchema Content_Types_Schema;
        /// <summary>
        /// Reading stops at the first exception. Entries collected before that point stay in types,
        /// and the error goes both to Log and to the event log.
        /// </summary>
        public Content_Types(string Filename)
        {
            // Clears what the field initializers already set, so construction always starts from
            // an empty list and log.
            types.Clear();
            Log = "";
            XmlReader reader = null;
            try
            {
                // Loading the content-types schema happens inside the try, so a failure here is
                // logged like a read error and types stays empty.
                Content_Types_Schema = new Content_TypesSchema();
                Log = Log + "\n\tSchema opc-contentTypes.xsd opened.";

                // The reader validates against the one content-types schema and reports warnings
                // as well as errors.
                XmlReaderSettings settings = new XmlReaderSettings();
                settings.Schemas.Add(Content_Types_Schema.xmlSchema_ContentTypes);
                // A registered handler makes validation failures arrive as events instead of
                // exceptions, so an invalid but well-formed file is still read to the end and its
                // problems appear only in Log.
                settings.ValidationEventHandler += new System.Xml.Schema.ValidationEventHandler(settings_ValidationEventHandler);
                settings.ValidationFlags |= System.Xml.Schema.XmlSchemaValidationFlags.ReportValidationWarnings;
                settings.ValidationType = ValidationType.Schema;
                // Malformed XML still throws XmlException during Read, and the catch below handles
                // it.
                reader = XmlReader.Create(Filename, settings);
                Log = Log + "\n\tXml " + Filename + " opened with validation.";

                // Each element's start is visited once. End tags and text nodes fail the NodeType
                // check below and are ignored.
                while (reader.Read())
                {
                    // handle element start...
                    string ct = null;
                    // These are reset on each node, so values never carry over from one element to
                    // the next.
                    string ext = null;
                    string pn = null;

                    // reader.Name includes any prefix. An element written as a prefixed Default or
                    // Override does not match these constants and is skipped.
                    if (reader.NodeType == XmlNodeType.Element)
                        switch (reader.Name)
                        {
                            // The root carries nothing to store.
                            case s_Types:
                                break;
                            case s_Default:
                                {
                                    // An element without attributes is skipped. Here continue has
                                    // the same effect as break, because nothing follows the switch
                                    // in the loop.
                                    if (!reader.HasAttributes) continue;
                                    // GetAttribute returns null for a missing attribute, and
                                    // calling ToString on it throws. A Default lacking ContentType
                                    // or Extension therefore ends the whole read in the catch
                                    // below.
                                    ct = reader.GetAttribute(s_ContentType).ToString();
                                    ext = reader.GetAttribute(s_Extension).ToString();
                                    // For example, Extension "xml" with ContentType
                                    // "application/xml" becomes an entry with IsDefault true,
                                    // Extension "xml" and PartName null.
                                    types.Add(new Content_Type(true, ct, ext, pn));
                                    break;
                                }
                            case s_Override:
                                {
                                    if (!reader.HasAttributes) continue;
                                    // As with Default, a missing ContentType or PartName throws
                                    // here and stops reading.
                                    ct = reader.GetAttribute(s_ContentType).ToString();
                                    pn = reader.GetAttribute(s_PartName).ToString();
                                    // ext is still null here, so an Override entry has a PartName
                                    // and no Extension. For example, PartName "/AppxManifest.xml"
                                    // yields IsDefault false and Extension null.
                                    types.Add(new Content_Type(false, ct, ext, pn));
                                    break;
                                }
                            default:
                                break;
                        }

                }
                // Reached only when the loop finished without an exception. Validation errors
                // logged earlier do not prevent this line.
                Log = Log + "\n\tXml " + Filename + " read in.";
            }
            catch (Exception e1)
            {
                // The message is recorded in both places, so Log shows the failure even where the
                // event log is not checked.
                Log = Log + "\n\tException processing file: " + e1.Message;
                RepackageMsix.DumpToEventlog(EventType.EventError, Filename + " processing file exception: " + e1.Message, (int)PriorityType.ErrorPriority);
            }
            finally
            {
                // Closes the reader on success and after a failure alike, which releases the file
                // before WriteFile tries to replace it.
                if (reader != null) reader.Close();
            }
        }
        /// <summary>
        /// Turns validation events into Log lines only. Nothing is thrown, and types still gets the
        /// entries from invalid markup.
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // check for validation error...
            if (e.Severity == XmlSeverityType.Warning)
                Log = Log + "\n\tValidation Warning: The following validation warning occurred: " + e.Message;
            else if (e.Severity == XmlSeverityType.Error)
                Log = Log + "\n\tValidation Error: The following critical validation errors occurred: " + e.Message;
        }

        /// <summary>
        /// Case-insensitive linear search that returns the first matching entry in file order, or
        /// null. For example, "PNG" finds an entry with Extension "png". Override entries have a
        /// null Extension and are passed over.
        /// </summary>
        public Content_Type FindByExtension(string ext)
        {
            foreach (Content_Type ct in types)
            {
                // ext.ToLower runs only after an entry with a non-null Extension is found, so a
                // null ext throws at that point and not before.
                if (ct.Extension != null && ct.Extension.ToLower().Equals(ext.ToLower()))
                {
                    return ct;
                }
            }
            // Also the result for an empty list.
            return null;
        }
        /// <summary>
        /// Same search as FindByExtension, but on PartName, so only Override entries can match. For
        /// example, "/appxmanifest.xml" finds "/AppxManifest.xml".
        /// </summary>
        public Content_Type FindByPartName(string pn)
        {
            foreach (Content_Type ct in types)
            {
                if (ct.PartName != null && ct.PartName.ToLower().Equals(pn.ToLower()))
                {
                    return ct;
                }
            }
            return null;
        }

        /// <summary>
        /// First copies the existing file to a backup, then rebuilds the whole document from types
        /// and saves it over Filename. Each stage has its own try, so a failed backup is logged and
        /// the write still goes ahead.
        /// </summary>
        public void WriteFile(string Filename)
        {
            Log = Log + "\n\t" + Filename + " to be written.";
            try
            {
                FileInfo file = new FileInfo(Filename);
                // Every ".xml" in the path is replaced. For example, "[Content_Types].xml" becomes
                // "[Content_Types].bak.xml". CopyTo does not overwrite, so a backup left by an
                // earlier call makes this throw, and the old backup is kept.
                file.CopyTo(Filename.Replace(".xml", ".bak.xml"));
            }
            catch (Exception e1)
            {
                // This goes only to the event log, not to Log, before the write continues.
                RepackageMsix.DumpToEventlog(EventType.EventError, Filename + " backup exception: " + e1.Message, (int)PriorityType.ErrorPriority);
            }
            try
            {
                // The document is built from scratch, so anything in the old file that did not
                // become a Content_Type entry is not written.
                XmlDocument doc = new XmlDocument();
                doc.CreateXmlDeclaration("1.0", "utf-8", null);
                doc.CreateComment("Created by LorroTia");
                // The root is created in the schema's target namespace. The children are created
                // in the same namespace, so they are written as they are built here.
                XmlNode element = doc.CreateElement(s_Types, Content_Types_Schema.xmlSchema_ContentTypes.TargetNamespace);
                // The Types element is the single root of the saved document.
                doc.AppendChild(element);

                // Each entry becomes exactly one Default or one Override child, in list order.
                foreach (Content_Type ct in types)
                {
                    // The choice rests on IsDefault alone, so an entry becomes a Default element
                    // whatever IsOverride holds.
                    if (ct.IsDefault)
                    {
                        // The child takes the root's namespace, so it is saved without its own
                        // declaration.
                        XmlNode dE1 = doc.CreateElement(s_Default, element.NamespaceURI);
                        // Attributes are created without a namespace, so they are saved
                        // unprefixed. A null Extension or PartName is written as an empty
                        // attribute value.
                        XmlAttribute attr1 = doc.CreateAttribute(s_ContentType);
                        attr1.Value = ct.ContentType;
                        dE1.Attributes.Append(attr1);
                        XmlAttribute attr2 = doc.CreateAttribute(s_Extension);
                        attr2.Value = ct.Extension;
                        dE1.Attributes.Append(attr2);
                        element.AppendChild(dE1);
                    } else
                    {
                        // Same pattern as Default, but PartName replaces Extension.
                        XmlNode oE1 = doc.CreateElement(s_Override, element.NamespaceURI);
                        XmlAttribute attr1 = doc.CreateAttribute(s_ContentType);
                        attr1.Value = ct.ContentType;
                        oE1.Attributes.Append(attr1);
                        XmlAttribute attr2 = doc.CreateAttribute(s_PartName);
                        attr2.Value = ct.PartName;
                        oE1.Attributes.Append(attr2);
                        element.AppendChild(oE1);
                    }
                }

                // XmlDocument.Save does not validate. This schema set is only checked if Validate
                // is called on the document.
                doc.Schemas.Add(Content_Types_Schema.xmlSchema_ContentTypes);
                // Overwrites Filename with the rebuilt document.
                doc.Save(Filename);
            }
            catch (Exception e1)
            {
                // A failure while building or saving lands here after the backup step, so the
                // backup can exist even though the new file was not written.
                Log = Log + "\n\tException writing file: " + e1.Message;
                RepackageMsix.DumpToEventlog(EventType.EventError, Filename + " save file exception: " + e1.Message, (int)PriorityType.ErrorPriority);
            }
            // Logged on success and failure alike, so this line alone does not mean the save
            // worked.
            Log = Log + "\n\t" + Filename + " closed.";
        }

        /// <summary>
        /// Local names for the elements and attributes. The reading switch compares them against
        /// reader.Name, and WriteFile uses them to build the same names.
        /// </summary>
        private const string s_Types = "Types";
        private const string s_Default = "Default";
        private const string s_Override = "Override";
        private const string s_ContentType = "ContentType";
        private const string s_Extension = "Extension";
        private const string s_PartName = "PartName";
    }
}
