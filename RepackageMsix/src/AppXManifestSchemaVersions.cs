/*
 * Builds a catalogue of manifest schema records, each pairing a name, a namespace prefix, a
 * required OS build and a release label with an XmlSchema parsed from text. The constructor fills
 * SchemaList in a fixed order, calling ImportSchema once per entry. ImportSchema asks
 * AppXBlockMapSchemaVersions.GetResourceFileAsString for the text of "<name>.xsd" and parses it
 * with XmlSchema.Read, with ValidationCallback logging any schema warnings or errors. A null or
 * empty text is logged and leaves that entry's LoadedSchema null, so code reading SchemaList must
 * handle null schemas. All loading happens eagerly in the constructor, so each new instance
 * repeats every lookup and parse.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using static RepackageMsix.Statics.StaticClass;

namespace RepackageMsix
{
	/// <summary>
	/// One catalogue record. Its four strings are descriptive, and only LoadedSchema holds parsed
	/// content.
	/// </summary>
	public class AppXManifestSchemaVersion
	{
		/// <summary>
		/// A label for the entry. It is not used to find the schema text; ImportSchema is given a
		/// separate name argument.
		/// </summary>
		public string Name { get; set; }
		/// <summary>
		/// The XML namespace prefix associated with the schema. Every Prefix in the constructor's
		/// list is distinct, so it can serve as a lookup key.
		/// </summary>
		public string Prefix { get; set; }
		public string ReqOsBuild { get; set; }
		public string ReqOsCommonName { get; set; }
		/// <summary>
		/// Null when the schema text could not be found, because ImportSchema returns null in that
		/// case.
		/// </summary>
		public XmlSchema LoadedSchema { get; set; }
	}

	/// <summary>
	/// Holds the full list of known manifest schema records, loaded once per instance.
	/// </summary>
	public class AppXManifestSchemaVersions
	{
		/// <summary>
		/// Entries stay in the order the constructor adds them. It is a public mutable field, so
		/// callers can change the list after construction.
		/// </summary>
		public List<AppXManifestSchemaVersion> SchemaList = new List<AppXManifestSchemaVersion>();

		/// <summary>
		/// Adds 49 entries in a fixed order. Each entry parses its schema immediately, so a slow or
		/// failing lookup delays every later one; failures only log and do not stop the remaining
		/// entries.
		/// </summary>
		public AppXManifestSchemaVersions()
		{
			// Every call passes an empty basename and a null year, so only the third argument
			// chooses the file, here AppxManifestTypes.xsd.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "AppxManifestTypes", Prefix = "t", ReqOsBuild = "10.0.10240.0", ReqOsCommonName = "1507", LoadedSchema = ImportSchema("", null, "AppxManifestTypes") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "AppxPhoneManifestSchema2014", Prefix = "pm", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "AppxPhoneManifestSchema2014") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "BuildSchema", Prefix = "build", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "BuildSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ComManifestSchema", Prefix = "com", ReqOsBuild = "10.0.15063.0", ReqOsCommonName = "1703", LoadedSchema = ImportSchema("", null, "ComManifestSchema") });
			// Builds are not always ".0"-terminated; this one ends in ".15", so parsing must
			// accept any fourth part.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ComManifestSchema_v2", Prefix = "com2", ReqOsBuild = "10.0.16299.15", ReqOsCommonName = "1709", LoadedSchema = ImportSchema("", null, "ComManifestSchema_v2") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ComManifestSchema_v3", Prefix = "com3", ReqOsBuild = "10.0.19041.0", ReqOsCommonName = "2004", LoadedSchema = ImportSchema("", null, "ComManifestSchema_v3") });
			// This entry and the next share the same build and label, so ReqOsBuild does not
			// single out one schema.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ComManifestSchema_v4", Prefix = "com4", ReqOsBuild = "10.0.20000.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "ComManifestSchema_v4") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ComManifestSchema_v5", Prefix = "com5", ReqOsBuild = "10.0.20000.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "ComManifestSchema_v5") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema", Prefix = "desktop", ReqOsBuild = "10.0.14393.0", ReqOsCommonName = "1607", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v2", Prefix = "desktop2", ReqOsBuild = "10.0.15063.0", ReqOsCommonName = "1703", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v2") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v3", Prefix = "desktop3", ReqOsBuild = "10.0.16299.0", ReqOsCommonName = "1709", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v3") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v4", Prefix = "desktop4", ReqOsBuild = "10.0.17134.0", ReqOsCommonName = "1803", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v4") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v5", Prefix = "desktop5", ReqOsBuild = "10.0.17763.0", ReqOsCommonName = "1809", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v5") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v6", Prefix = "desktop6", ReqOsBuild = "10.0.18362.0", ReqOsCommonName = "1903", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v6") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v7", Prefix = "desktop7", ReqOsBuild = "10.0.20348.0", ReqOsCommonName = "1121H2", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v7") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v8", Prefix = "desktop8", ReqOsBuild = "10.0.20348.0", ReqOsCommonName = "1121H2", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v8") });
			// Name and the file name differ here; the text loaded is DesktopManifestSchema_v9.xsd,
			// taken from the third argument.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "ByAlex_DesktopManifestSchema_v9", Prefix = "desktop9", ReqOsBuild = "10.0.22000.0", ReqOsCommonName = "1121H2", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v9") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v10", Prefix = "desktop10", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v10") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "DesktopManifestSchema_v11", Prefix = "desktop11", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "DesktopManifestSchema_v11") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "FoundationManifestSchema", Prefix = "f", ReqOsBuild = "10.0.10240.0", ReqOsCommonName = "1507", LoadedSchema = ImportSchema("", null, "FoundationManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "IotManifestSchema", Prefix = "iot", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "IotManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "MobileManifestSchema", Prefix = "mobile", ReqOsBuild = "10.0.10240.0", ReqOsCommonName = "1507", LoadedSchema = ImportSchema("", null, "MobileManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema", Prefix = "rescap", ReqOsBuild = "10.0.10240.0", ReqOsCommonName = "1507", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema") });
			// The file name here ends in "_2" while Name ends in "_v2"; the same pattern holds for
			// the "_3" to "_6" entries that follow.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema_v2", Prefix = "rescap2", ReqOsBuild = "10.0.14393.0", ReqOsCommonName = "1607", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_2") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema_v3", Prefix = "rescap3", ReqOsBuild = "10.0.15063.0", ReqOsCommonName = "1703", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_3") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema_v4", Prefix = "rescap4", ReqOsBuild = "10.0.17134.0", ReqOsCommonName = "1803", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_4") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema_v5", Prefix = "rescap5", ReqOsBuild = "10.0.17763.0", ReqOsCommonName = "1809", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_5") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "RestrictedCapabilitiesManifestSchema_v6", Prefix = "rescap6", ReqOsBuild = "10.0.18362.0", ReqOsCommonName = "1903", LoadedSchema = ImportSchema("", null, "RestrictedCapabilitiesManifestSchema_6") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema", Prefix = "uap", ReqOsBuild = "10.0.10240.0", ReqOsCommonName = "1507", LoadedSchema = ImportSchema("", null, "UapManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v2", Prefix = "uap2", ReqOsBuild = "10.0.10586.0", ReqOsCommonName = "1511", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v2") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v3`", Prefix = "uap3", ReqOsBuild = "10.0.14393.0", ReqOsCommonName = "1607", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v3") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v4", Prefix = "uap4", ReqOsBuild = "10.0.15063.0", ReqOsCommonName = "1703", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v4") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v5", Prefix = "uap5", ReqOsBuild = "10.0.16299.15", ReqOsCommonName = "1709", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v5") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v6", Prefix = "uap6", ReqOsBuild = "10.0.17134.0", ReqOsCommonName = "1803", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v6") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v7", Prefix = "uap7", ReqOsBuild = "10.0.17763.0", ReqOsCommonName = "1809", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v7") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v8", Prefix = "uap8", ReqOsBuild = "10.0.18362.0", ReqOsCommonName = "1903", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v8") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v10", Prefix = "uap10", ReqOsBuild = "10.0.19041.0", ReqOsCommonName = "2004", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v10") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v11", Prefix = "uap11", ReqOsBuild = "10.0.19645.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v11") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v12", Prefix = "uap12", ReqOsBuild = "10.0.20348.0", ReqOsCommonName = "1121H2", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v12") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v13", Prefix = "uap13", ReqOsBuild = "10.0.22000.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v13") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v15", Prefix = "uap15", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v15") });
			// Prefixes are not all a base plus a number: "uap15a" sits beside "uap15" as a
			// separate entry with its own file.
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v15a", Prefix = "uap15a", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v15a") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v16", Prefix = "uap16", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v16") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "UapManifestSchema_v17", Prefix = "uap17", ReqOsBuild = "10.0.22621.0", ReqOsCommonName = "None", LoadedSchema = ImportSchema("", null, "UapManifestSchema_v17") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "VirtualizationManifestSchema", Prefix = "virtualization", ReqOsBuild = "10.0.19043.0", ReqOsCommonName = "21H1", LoadedSchema = ImportSchema("", null, "VirtualizationManifestSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "WindowsCapabilitiesSchema", Prefix = "wincap", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "WindowsCapabilitiesSchema") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "WindowsCapabilitiesSchema_v2", Prefix = "wincap2", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "WindowsCapabilitiesSchema_v2") });
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "WindowsCapabilitiesSchema_v3", Prefix = "wincap3", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "WindowsCapabilitiesSchema_v3") });
			// As with every entry, the file read comes from the third argument, so this one loads
			// genTemplate.xsd, while Name and Prefix are both "getTemplate".
			SchemaList.Add(new AppXManifestSchemaVersion() { Name = "getTemplate", Prefix = "getTemplate", ReqOsBuild = "10.0.0.0", ReqOsCommonName = "Any", LoadedSchema = ImportSchema("", null, "genTemplate") });
		}

		/// <summary>
		/// Returns the parsed schema, or null when no text was obtained. The basename and year are
		/// passed through to the lookup and also appear in the log message.
		/// </summary>
		private XmlSchema ImportSchema(string basename, string year, string name)
		{
			XmlSchema schema = null;
			string schemaText = AppXBlockMapSchemaVersions.GetResourceFileAsString(GetType(), basename, year, $"{name}.xsd");

			// Null and empty text are treated alike: both skip parsing and log an error.
			if ((schemaText != null) && (schemaText.Length > 0))
			{
				// Because a handler is given, schema problems reported during the read go to
				// ValidationCallback and are logged, so the schema is still returned.
				schema = XmlSchema.Read(XmlReader.Create(new StringReader(schemaText)), ValidationCallback);
			}
			else
			{
				// With the empty basename and null year every constructor call passes, the logged
				// name reads "..UapManifestSchema.xsd", since a null string concatenates as empty.
				RepackageMsix.DumpToEventlog(1, "Schema " + basename + "." + year + "." + name + ".xsd: Unexpected exception occurred finding resource: Content_Types", (int)RepackageMsix.RepackagingResult.Repackaging_Error);
			}

			return schema;
		}

		/// <summary>
		/// Static because it uses no instance state. It maps warnings and errors to the warning and
		/// error result codes in the event log, and returns nothing to the caller.
		/// </summary>
		static void ValidationCallback(object sender, ValidationEventArgs args)
		{
			if (args.Severity == XmlSeverityType.Warning)
			{
				RepackageMsix.DumpToEventlog(1, "Schema Warning:" + args.Message, (int)RepackageMsix.RepackagingResult.Repackaging_Warning);
			}
			else if (args.Severity == XmlSeverityType.Error)
			{
				RepackageMsix.DumpToEventlog(1, "Schema Error:" + args.Message, (int)RepackageMsix.RepackagingResult.Repackaging_Error);
			}
		}
	}
}
