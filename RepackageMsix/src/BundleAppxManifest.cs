using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix
{
    /// <summary>
    /// Bundle  manifest class
    /// </summary>
    public class BundleAppXManifest
    {
        /// <summary>
        /// This flag is never set in this class; it only starts out false.
        /// </summary>
        public Boolean HasChanged = false;

        //Bundle AppxManifest schema read from file
        private BundleManifestSchema BundleAppxSchema;

        //Bundle AppxManifest read from file
        public XmlDocument BundleManifestDocument;

        //Bundle AppxManifest read from file
        public IBundle.IBundle IBundleManifestPackage;

        /// <summary>
        /// Validation and read problems build up here as lines that each start with a newline and a
        /// tab. The constructor resets the text, but UpdateBundleManifestFromString appends to it.
        /// </summary>
        public string Log = "";

        /// <summary>
        /// Constructor, loading the file has validation on
        /// </summary>
        /// <param name="Filename"></param>
        public BundleAppXManifest(String Filename)
        {
            Log = "";

            BundleAppxSchema = new BundleManifestSchema();

            XmlReaderSettings settingsApp = new XmlReaderSettings();
            // Add the schemas to the schema set of the reader
            //Add them all in, we just need the correct one!
            foreach (XmlSchema schema in BundleAppxSchema.GetSchemas())
            {
                // Every bundle schema version is added so that whichever namespace the manifest
                // uses can be validated. Versions whose resource failed to load are already left
                // out by GetSchemas.
                settingsApp.Schemas.Add(schema);
            }

            // Register the event handler to check the manifest according to the specified schemas
            settingsApp.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
            // Without this flag, schema warnings would not reach the handler and only errors would
            // be logged.
            settingsApp.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
            settingsApp.ValidationType = ValidationType.Schema;

            // Create a reader and parse the manifest
            XmlReader readerOnlyConfigdata = XmlReader.Create(Filename, settingsApp);
            if (readerOnlyConfigdata != null)
            {
                BundleManifestDocument = new XmlDocument();
                // Validation problems go to the handler and do not stop the load, but XML that is
                // not well formed throws here, and this constructor does not catch it.
                BundleManifestDocument.Load(readerOnlyConfigdata);

                // The parsed model is tied to the same schema instance that is later passed to
                // CreateNewManifestDoc.
                IBundleManifestPackage = new IBundle.IBundle(BundleAppxSchema);

                if (IBundleManifestPackage.ReadFromManifest(BundleManifestDocument))
                {
                }
                else
                {
                    Log += "\n\tIssue detected reading bundle manifest file: ";
                    RepackageMsix.DumpToEventlog(1, Filename + " Issue detected reading bundle manifest file.", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.warning);
                }
                // The reader is only closed on this path; if Load or ReadFromManifest throws, it
                // stays open.
                readerOnlyConfigdata.Close();
            }
            else
            {
                Log += "\n\tError opening bundle manifest file.";
                RepackageMsix.DumpToEventlog(1, Filename + " Error opening bundle manifest file.", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }

        }

        //**************************************************************************
        // Routine Name: Clear()
        // Input: None
        // Output: None
        // Description: To clear the elements of AppxManifest structures.
        //**************************************************************************
        public void Clear()
        {
            if (IBundleManifestPackage != null)
            {
                IBundleManifestPackage.Clear();
                IBundleManifestPackage = null;
            }

            if (BundleAppxSchema != null)
            {
                // Dropping these references makes the members that use them throw until the object
                // is reloaded.
                BundleAppxSchema = null;
            }

            if (BundleManifestDocument != null)
            {
                BundleManifestDocument = null;
            }
        }

        //******************************************************************
        // Routine Name: UpdateBundleManifestFromString
        // Input: XML text of the bundle manifest
        // Output: True if the manifest was parsed
        // Description: Reload the bundle manifest from edited text
        //****************************************************************** 
        public Boolean UpdateBundleManifestFromString(String sDoc)
        {
            Boolean updated = false;
            try
            {
                // The schemas are imported again on every edit, so each call reads all embedded
                // .xsd resources once more.
                BundleAppxSchema = new BundleManifestSchema();

                XmlReaderSettings settingsApp = new XmlReaderSettings();
                // Add the schemas to the schema set of the reader
                //Add them all in, we just need the correct one!
                foreach (XmlSchema schema in BundleAppxSchema.GetSchemas())
                {
                    settingsApp.Schemas.Add(schema);
                }

                // Register the event handler to check the manifest according to the specified schemas
                settingsApp.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
                settingsApp.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
                settingsApp.ValidationType = ValidationType.Schema;

                // Create a reader and parse the manifest
                XmlReader readerOnlyConfigdata = XmlReader.Create(new StringReader(sDoc), settingsApp);
                if (readerOnlyConfigdata != null)
                {
                    BundleManifestDocument = new XmlDocument();
                    BundleManifestDocument.Load(readerOnlyConfigdata);

                    IBundleManifestPackage = new IBundle.IBundle(BundleAppxSchema);

                    // The result of ReadFromManifest is the return value. Validation errors
                    // reported to the handler do not make this false.
                    updated = IBundleManifestPackage.ReadFromManifest(BundleManifestDocument);
                    if (updated)
                    {
                        updated = true;
                    }
                    else
                    {
                        Log += "\n\tIssue detected reading bundle manifest file: ";
                        RepackageMsix.DumpToEventlog(1, " Issue detected parsing edited bundle manifest file.", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.warning);
                        updated = false;
                    }
                    readerOnlyConfigdata.Close();
                }
                else
                {
                    Log += "\n\tError opening bundle manifest file.";
                    RepackageMsix.DumpToEventlog(1, " Error opening bundle manifest file.", (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
                    updated = false;
                }
            }
            catch (Exception exc)
            {
                // Every exception, including XML that is not well formed, ends up here, so callers
                // see false and the message in Log.
                Log = Log + "\n\tException processing file: " + exc.Message;
                ZalsaTia.ZalsaTia_PROVIDER.EventWriteManifestException("BundleManifest", exc.Message);
                updated = false;
            }

            return updated;
        }

        /// <summary>
        /// CurrentBundleManifestToString
        /// </summary>
        /// <returns></returns>
        public String CurrentBundleManifestToString()
        {
            try
            {
                // Passing false asks for the document without the pretty-print option; the exact
                // meaning is up to CreateNewManifestDoc.
                XmlDocument oDoc = IBundleManifestPackage.CreateNewManifestDoc(BundleAppxSchema, false);

                // Setting this after the document is built does not change its nodes. The line
                // breaks come only from the Replace below.
                oDoc.PreserveWhitespace = false;
                // A newline is put after every '>', so "<a><b/></a>" becomes "<a>\n<b/>\n</a>\n".
                // A '>' inside attribute text also gets a newline.
                return oDoc.OuterXml.Replace(">", ">\n");
            }
            catch (Exception exc)
            {
                // On failure the error text is returned in place of XML, so callers must not treat
                // the result as a valid manifest.
                return "***** Data to create manifest is invalid ***\n\n" + exc.Message;
            }
        }

        /// <summary>
        /// BundleManifestDocToPrettyString
        /// </summary>
        /// <param name="doc"></param>
        /// <returns></returns>
        public String BundleManifestDocToPrettyString(XmlDocument doc)
        {
            try
            {
                StringBuilder sb = new StringBuilder();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                // Writing to a StringBuilder still produces UTF-16 text; this setting only affects
                // the encoding named in the XML declaration.
                settings.Encoding = Encoding.UTF8;
                using (XmlWriter writer = XmlWriter.Create(sb, settings))
                {
                    doc.Save(writer);
                }
                // Empty default namespace declarations that come from building the tree are
                // removed from the text. Any literal xmlns="" anywhere in the output is removed
                // too.
                return sb.ToString().Replace("xmlns=\"\"", "");
            }
            catch
            {
                // The fallback output is not indented; it uses the same break after every '>' as
                // the plain output.
                doc.PreserveWhitespace = true;
                return doc.OuterXml.Replace(">", ">\n");
            }
        }

        /// <summary>
        /// CurrentBundleManifestToPrettyString
        /// </summary>
        /// <returns></returns>
        public String CurrentBundleManifestToPrettyString()
        {
            // IBundleManifestPackage is null after Clear, and this line then throws. The method
            // does not catch that.
            XmlDocument oDoc = IBundleManifestPackage.CreateNewManifestDoc(BundleAppxSchema, true);
            if (oDoc != null)
            {
                return BundleManifestDocToPrettyString(oDoc);
            }
            return "";
        }


        /// <summary>
        /// settings_ValidationEventHandler
        /// Validation ...
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            // Display any warnings or errors
            if (e.Severity == XmlSeverityType.Warning)
            {
                // Each message is added to Log and also written to the event log, so one
                // validation pass can add many lines.
                Log = Log + "\n\tValidation Warning: The following validation warning occurred: " + e.Message;
                RepackageMsix.DumpToEventlog(1, " AppXManifest parsing validation warning: " + e.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.warning);
            }
            else if (e.Severity == XmlSeverityType.Error)
            {
                Log = Log + "\n\tValidation Error: The following critical validation errors occurred: " + e.Message;
                RepackageMsix.DumpToEventlog(1, " AppXManifest parsing validation error: " + e.Message, (int)ZalsaTia.Common.Constants.EVENTLOG_TYPE.error);
            }
        }


    }
}
