/*
 * Loads an XML schema for package content types from an embedded resource and can write it back
 * out as text. The constructor gets the resource text through
 * AppXBlockMapSchemaVersions.GetResourceFileAsString and, when that text is non-empty, parses it
 * into xmlSchema_ContentTypes, sending schema warnings and errors to the console through
 * ValidationCallback. ShowSchema depends on that field, which stays null when the resource text is
 * empty; every ShowSchema call then returns a fixed message.
 */
using System;
using System.Linq;
using System.Net.NetworkInformation;
using System.Security.Policy;
using System.Text;
using System.Xml;


namespace RepackageMsix
{
    public class Content_TypesSchema
    {
        /// <summary>
        /// Null until the constructor parses the resource text; ShowSchema checks it before
        /// writing.
        /// </summary>
        public System.Xml.Schema.XmlSchema? xmlSchema_ContentTypes;

        public Content_TypesSchema()      // constructor
        {
            string resourcestring = AppXBlockMapSchemaVersions.GetResourceFileAsString(GetType(), "Content_TypesSchema", null, "opc-contentTypes.xsd");
            if (resourcestring.Length>0)
            {
                XmlReader xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(resourcestring));
                // Warnings and errors found while reading the schema are passed to
                // ValidationCallback instead of being thrown.
                this.xmlSchema_ContentTypes = System.Xml.Schema.XmlSchema.Read(xmlReader, new System.Xml.Schema.ValidationEventHandler(ValidationCallback));
            }
            else
            {
                // An empty resource string leaves xmlSchema_ContentTypes null and is only logged.
                RepackageMsix.DumpToEventlog(1, "Content_Types Schema: Unexpected exception occurred finding resource: Content_Types", (int)RepackageMsix.TMEventIDs.GeneralError);
            }
        }

        public string ShowSchema()
        {
            if (this.xmlSchema_ContentTypes != null)
            {
                string s = "";
                try
                {
                    System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                    this.xmlSchema_ContentTypes.Write(memoryStream);
                    // The written bytes are decoded as ASCII, so any byte above 127 comes back as
                    // '?'.
                    return System.Text.Encoding.ASCII.GetString(memoryStream.ToArray());
                }
                catch (Exception exc)
                {
                    // On failure the caller gets the exception message with a leading newline in
                    // place of the schema text.
                    s += "\nEXCEPTION PROCESSING: " + exc.Message;
                }
                return s;
            }
            else { return "Schema not found or other processing error."; }
        }

        // Display any warnings or errors.  
        private static void ValidationCallback(object sender, System.Xml.Schema.ValidationEventArgs args)
        {
            if (args.Severity == System.Xml.Schema.XmlSeverityType.Warning)
            {
                Console.Write("WARNING: ");
            }
            else if (args.Severity == System.Xml.Schema.XmlSeverityType.Error)
            {
                Console.Write("ERROR: ");
            }
            Console.WriteLine(args.Message);
        }
    }
}
