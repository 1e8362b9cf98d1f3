/*
 * Loads the block map XSD embedded in the assembly into an XmlSchema when an
 * AppXBlockMapSchemaVersions is constructed. The constructor calls ImportSchema, which gets the
 * resource text from the static GetResourceFileAsString and parses it with XmlSchema.Read, sending
 * schema warnings and errors to ValidationCallback. A missing or unreadable resource does not
 * throw out of the constructor; it is logged and leaves xmlSchema_Blockmap null. The bundle
 * manifest schema classes reuse GetResourceFileAsString and pass their own types, so the resource
 * name follows the caller's type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix
{
    public class AppXBlockMapSchemaVersion
    {
        public String Name { get; set; }
        public String Prefix { get; set; }
        public XmlSchema LoadedSchema { get; set; }
    }

    public class AppXBlockMapSchemaVersions
    {
        /// <summary>
        /// Stays null when the resource could not be found or read, so check it before adding it to
        /// a schema set.
        /// </summary>
        public XmlSchema xmlSchema_Blockmap;

        public List<AppXBlockMapSchemaVersion> SchemaList = new List<AppXBlockMapSchemaVersion>();

        /// <summary>
        /// Import All schemas
        /// </summary>
        public AppXBlockMapSchemaVersions()
        {
            // With an empty base name and a null folder, the resource looked up is
            // RepackageMsix.AppXBlockMapSchemaVersions.BlockMapSchema.xsd.
            xmlSchema_Blockmap = ImportSchema("", null, "BlockMapSchema");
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
            String filedata = GetResourceFileAsString(GetType(), basename, year, name + ".xsd");
            if (filedata != null && filedata.Length > 0)
            {
                // Passing ValidationCallback makes XmlSchema.Read report schema problems to that
                // handler instead of throwing for them.
                loadedSchema = XmlSchema.Read(XmlReader.Create(new StringReader(filedata)), ValidationCallback);
            }
            else
            {
                // Also reached after a failed lookup, because GetResourceFileAsString logs its
                // exception and returns an empty string, so one missing resource produces two log
                // entries.
                RepackageMsix.DumpToEventlog(1, "Schema " + basename + "." + year + "." + name + ".xsd: " +
                        "Unexpected exception occurred finding resource: " + "Content_Types", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
            return loadedSchema;
        }

        /// <summary>
        /// Get Resource File as a string
        /// </summary>
        /// <param name="ClassType"></param>
        /// <param name="basenamespace"></param>
        /// <param name="folder"></param>
        /// <param name="filename"></param>
        /// <returns></returns>
        public static string GetResourceFileAsString(Type ClassType, String basenamespace, String folder, String filename)
        {
            string sResource = string.Empty;
            Stream stream;

            try
            {
                string resourceLocation = null;
                // Empty or null parts are skipped so no doubled dots appear. For example, type
                // RepackageMsix.BundleManifestSchema, base "", folder null and file
                // BuildSchema.xsd give RepackageMsix.BundleManifestSchema.BuildSchema.xsd.
                if (basenamespace != null && basenamespace.Length > 0)
                {
                    resourceLocation = ClassType.FullName + "." + basenamespace;
                }
                else
                {
                    resourceLocation = ClassType.FullName;
                }

                if (folder != null && folder.Length > 0)
                {
                    resourceLocation += "." + folder;
                }
                resourceLocation += "." + filename;

                // GetManifestResourceStream returns null for an unknown name. The StreamReader
                // constructor then throws ArgumentNullException, which the catch below turns into
                // a log entry and an empty result.
                using (stream = ClassType.Assembly.GetManifestResourceStream(resourceLocation))
                {
                    using (StreamReader sr = new StreamReader(stream))
                    {
                        sResource = sr.ReadToEnd();
                    }
                }
            }
            catch (Exception exc)
            {
                RepackageMsix.DumpToEventlog(1, "Exception on Internal resource: " + exc.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }

            return sResource;
        }

        /// <summary>
        /// Logs warnings and errors raised while reading a schema
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        private static void ValidationCallback(object sender, ValidationEventArgs args)
        {
            // Only warnings and errors are logged, each at the matching event log level.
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
