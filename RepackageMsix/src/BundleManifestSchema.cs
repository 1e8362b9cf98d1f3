/*
 * Loads the bundle manifest XSDs embedded in the assembly into XmlSchema objects, in two shapes.
 * BundleManifestSchemaVersions builds a list of records that pair a schema with a name, a prefix
 * and OS fields. BundleManifestSchema keeps each schema in its own field, and its GetSchemas gives
 * the loaded ones to callers such as BundleAppXManifest, which adds them all to one validating
 * reader's schema set. Both classes load through their own ImportSchema, which reads resource text
 * via AppXBlockMapSchemaVersions.GetResourceFileAsString and parses it with XmlSchema.Read. A
 * missing or empty resource is logged and gives a null schema rather than an exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;
using RepackageMsix.Statics;

namespace RepackageMsix
{
    /// <summary>
    /// One record per bundle schema entry. LoadedSchema is null when its resource could not be
    /// read.
    /// </summary>
    public class BundleManifestSchemaVersion
    {
        public String Name { get; set; }
        public String Prefix { get; set; }
        public String ReqOsBuild { get; set; }
        public String ReqOsCommonName { get; set; }
        public XmlSchema LoadedSchema { get; set; }
    }

    public class BundleManifestSchemaVersions
    {
        /// <summary>
        /// Filled once by the constructor, in the order of the Add calls below.
        /// </summary>
        public List<BundleManifestSchemaVersion> SchemaList = new List<BundleManifestSchemaVersion>();

        /// <summary>
        /// Constructor
        /// </summary>
        public BundleManifestSchemaVersions()
        {
            // The resource name comes from the runtime type's full name, so here each schema
            // resolves to RepackageMsix.BundleManifestSchemaVersions.<name>.xsd. A failed load
            // only leaves that entry's LoadedSchema null and does not stop the following entries.
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2013", Prefix = "", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2013") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2014", Prefix = "b1", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2014") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2016", Prefix = "b2", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2016") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2017", Prefix = "b3", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2017") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2018", Prefix = "b4", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2018") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2019", Prefix = "b5", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2019") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BundleManifestSchema2019", Prefix = "b5", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BundleManifestSchema2019") });
            SchemaList.Add(new BundleManifestSchemaVersion { Name = "BuildSchema", Prefix = "build", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BuildSchema") });

        }

        /// <summary>
        /// Import XSD onto XMLSchema from the resource of this application
        /// </summary>
        /// <param name="basename"></param>
        /// <param name="year"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private XmlSchema ImportSchema(String basename, String year, String name)
        {
            XmlSchema loadedSchema = null;
            // GetType() returns the runtime type, so the resource prefix depends on the object
            // making the call, and a subclass would look under its own full name.
            String filedata = AppXBlockMapSchemaVersions.GetResourceFileAsString(GetType(), basename, year, name + ".xsd");
            if (filedata != null && filedata.Length > 0)
            {
                loadedSchema = XmlSchema.Read(XmlReader.Create(new StringReader(filedata)), ValidationCallback);
            }
            else
            {
                // Reached for a missing resource as well as an empty one; in the missing case
                // GetResourceFileAsString has already logged the lookup exception.
                RepackageMsix.DumpToEventlog(1, "Schema " + basename + "." + year + "." + name + ".xsd: " + "Unexpected exception occurred finding resource: " + "Content_Types", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
            return loadedSchema;
        }

        /// <summary>
        /// Logs warnings and errors raised while reading a schema
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            // Warnings and errors go to the event log at matching levels; loading of the remaining
            // schemas continues either way.
            if (args.Severity == XmlSeverityType.Warning)
            {
                RepackageMsix.DumpToEventlog(1, "Schema Warning:" + args.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.warning);
            }
            else if (args.Severity == XmlSeverityType.Error)
            {
                RepackageMsix.DumpToEventlog(1, "Schema Error:" + args.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
        }

    }

    public class BundleManifestSchema
    {
        /// <summary>
        /// Not assigned by the constructor, so it stays null and GetSchemas skips it unless a
        /// caller sets this public field.
        /// </summary>
        public XmlSchema xmlSchema_2015_BundleManifestSchema2013;
        public XmlSchema xmlSchema_2015_BundleManifestSchema2014;
        public XmlSchema xmlSchema_2016_BundleManifestSchema2016;
        public XmlSchema xmlSchema_2017_BundleManifestSchema2017;
        public XmlSchema xmlSchema_2018_BundleManifestSchema2018;
        public XmlSchema xmlSchema_2019_BundleManifestSchema2019;
        /// <summary>
        /// Each schema field is null when its resource could not be loaded.
        /// </summary>
        public XmlSchema xmlSchema_AppxManifestTypes;
        public XmlSchema xmlSchema_2015_BuildSchema;

        /// <summary>
        /// Import All schemas
        /// </summary>
        public BundleManifestSchema()
        {
            // Resources are looked up as RepackageMsix.BundleManifestSchema.<name>.xsd, because
            // GetType() here is BundleManifestSchema.
            xmlSchema_2015_BundleManifestSchema2014 = ImportSchema("", null, "BundleManifestSchema2014");
            xmlSchema_2016_BundleManifestSchema2016 = ImportSchema("", null, "BundleManifestSchema2016");
            xmlSchema_2017_BundleManifestSchema2017 = ImportSchema("", null, "BundleManifestSchema2017");
            xmlSchema_2018_BundleManifestSchema2018 = ImportSchema("", null, "BundleManifestSchema2018");
            xmlSchema_2019_BundleManifestSchema2019 = ImportSchema("", null, "BundleManifestSchema2019");

            // Loaded with the bundle schemas so that GetSchemas returns it and it ends up in the
            // same reader schema set.
            xmlSchema_AppxManifestTypes = ImportSchema("", null, "AppxManifestTypes");

            xmlSchema_2015_BuildSchema = ImportSchema("", null, "BuildSchema");
        }

        /// <summary>
        /// Get All Loaded schemas
        /// </summary>
        /// <returns></returns>
        public List<XmlSchema> GetSchemas()
        {
            // A new list is built on every call, so callers can add to or clear it without
            // touching the fields, though the XmlSchema objects in it are the same instances the
            // fields hold.
            List<XmlSchema> schemas = new List<XmlSchema>();
            // The null checks drop schemas that failed to load, so the list can be shorter than
            // the number of fields, or empty when no resource was found.
            if (xmlSchema_2015_BundleManifestSchema2013 != null) schemas.Add(xmlSchema_2015_BundleManifestSchema2013);
            if (xmlSchema_2015_BundleManifestSchema2014 != null) schemas.Add(xmlSchema_2015_BundleManifestSchema2014);
            if (xmlSchema_2016_BundleManifestSchema2016 != null) schemas.Add(xmlSchema_2016_BundleManifestSchema2016);
            if (xmlSchema_2017_BundleManifestSchema2017 != null) schemas.Add(xmlSchema_2017_BundleManifestSchema2017);
            if (xmlSchema_2018_BundleManifestSchema2018 != null) schemas.Add(xmlSchema_2018_BundleManifestSchema2018);
            if (xmlSchema_2019_BundleManifestSchema2019 != null) schemas.Add(xmlSchema_2019_BundleManifestSchema2019);
            if (xmlSchema_AppxManifestTypes != null) schemas.Add(xmlSchema_AppxManifestTypes);
            if (xmlSchema_2015_BuildSchema != null) schemas.Add(xmlSchema_2015_BuildSchema);

            return schemas;
        }

        /// <summary>
        /// Import XSD onto XMLSchema from the resource of this application
        /// </summary>
        /// <param name="basename"></param>
        /// <param name="year"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private XmlSchema ImportSchema(String basename, String year, String name)
        {
            XmlSchema loadedSchema = null;
            // Same lookup and parse path as in BundleManifestSchemaVersions, but keyed to this
            // class's full name.
            String filedata = AppXBlockMapSchemaVersions.GetResourceFileAsString(GetType(), basename, year, name + ".xsd");
            if (filedata != null && filedata.Length > 0)
            {
                loadedSchema = XmlSchema.Read(XmlReader.Create(new StringReader(filedata)), ValidationCallback);
            }
            else
            {
                RepackageMsix.DumpToEventlog(1, "Schema " + basename + "." + year + "." + name + ".xsd: " + "Unexpected exception occurred finding resource: " + "Content_Types", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
            return loadedSchema;
        }

        /// <summary>
        /// Logs warnings and errors raised while reading a schema
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            // Only Warning and Error severities are logged; a schema that raised errors is still
            // assigned to its field and returned by GetSchemas if not null.
            if (args.Severity == XmlSeverityType.Warning)
            {
                RepackageMsix.DumpToEventlog(1, "Schema Warning:" + args.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.warning);
            }
            else if (args.Severity == XmlSeverityType.Error)
            {
                RepackageMsix.DumpToEventlog(1, "Schema Error:" + args.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
        }

    }
}
