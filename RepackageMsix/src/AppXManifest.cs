/*
 * Loads an app package manifest from a file or an edited string, validating it against the schemas
 * from AppXManifestSchema, and keeps both the parsed XmlDocument and an IPackage model filled by
 * ReadFromManifest. Schema warnings and errors do not stop loading; the shared validation handler
 * appends them to Log and writes them to the event log. The text output methods rebuild a document
 * from the IPackage model through CreateNewManifestDoc, not from ManifestDocument.
 * UpdateManifestWithBackup tries to copy the source manifest to a sibling backup folder, sets the
 * package comment and writes the model back through WriteToManifest.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Schema;

namespace RepackageMsix
{
	public class AppXManifest
	{
		/// <summary>
		/// Each message is appended with a leading newline and tab, and the text is never reset
		/// after construction, so it grows across calls to UpdateManifestFromString.
		/// </summary>
		public string Log = "";
		public bool HasChanged;

		/// <summary>
		/// Passed to CreateNewManifestDoc and WriteToManifest. It is replaced on every reload and
		/// set to null by Clear.
		/// </summary>
		private AppXManifestSchema AppxSchema;
		public XmlDocument ManifestDocument;
		public IPackage.IPackage IManifestPackage;
		/// <summary>
		/// Kept so UpdateManifestFromString can give ReadFromManifest the same folder the
		/// constructor used.
		/// </summary>
		private string _unpackfolder;

		/// <summary>
		/// Problems do not throw out of here: exceptions are caught and logged, so callers must
		/// inspect Log, and after a failure ManifestDocument and IManifestPackage may still be
		/// null.
		/// </summary>
		public AppXManifest(string Filename, string unpackfolder)
		{
			Log = "";
			_unpackfolder = unpackfolder;
			try
			{
				AppxSchema = new AppXManifestSchema();

				//Schema settings
				XmlReaderSettings settings = new XmlReaderSettings();

				foreach (XmlSchema schema in AppxSchema.GetSchemas())
				{
					settings.Schemas.Add(schema);
				}

				//Handle validation issues
				settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);

				// Without this flag, schema warnings would not be raised to the handler at all.
				settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;

				//We don't want just XMl validation (which is just well-formedness), but actually validation of the schema
				settings.ValidationType = ValidationType.Schema;

				//And going
				XmlReader reader = XmlReader.Create(Filename, settings);

				if (reader != null)
				{
					ManifestDocument = new XmlDocument();
					ManifestDocument.Load(reader);
					IManifestPackage = new IPackage.IPackage();
					// A false result only logs a warning; the loaded document and package are
					// kept.
					if (!IManifestPackage.ReadFromManifest(ManifestDocument, unpackfolder))
					{
						Log += "\n\tIssue detected reading manifest file: ";
						RepackageMsix.DumpToEventlog(1, Filename + " Issue detected reading manifest file.", (int)RepackageMsix.RepackagingResult.Repackaging_Warning);
					}
					reader.Close();
				}
				else
				{
					Log += "\n\tError opening manifest file.";
					RepackageMsix.DumpToEventlog(1, Filename + " Error opening manifest file.", (int)RepackageMsix.RepackagingResult.Repackaging_Error);
				}
			}
			catch (Exception ex)
			{
				Log += "\n\tException processing file: " + ex.Message;
				ZalsaTia.ZalsaTia_PROVIDER.EventWriteManifestException("Manifest", ex.Message);
			}
		}

		/// <summary>
		/// After this, CurrentManifestToString catches the resulting failure and returns its error
		/// text, while CurrentManifestToPrettyString does not catch and would throw on the null
		/// package.
		/// </summary>
		public void Clear()
		{
			if (IManifestPackage != null)
			{
				IManifestPackage.Clear();
				IManifestPackage = null;
			}
			if (AppxSchema != null)
			{
				AppxSchema = null;
			}
			if (ManifestDocument != null)
			{
				ManifestDocument = null;
			}

		}

		/// <summary>
		/// Replaces the schema set, document and package with ones built from the edited text. It
		/// returns true only when parsing succeeds and ReadFromManifest accepts the document;
		/// validation warnings or errors reach Log but do not change the result.
		/// </summary>
		public bool UpdateManifestFromString(string sDoc)
		{
			bool status = false;
			try
			{
				AppxSchema = new AppXManifestSchema();
				XmlReaderSettings settings = new XmlReaderSettings();

				//Schema settings    
				foreach (XmlSchema schema in AppxSchema.GetSchemas())
				{
					settings.Schemas.Add(schema);
				}
				settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
				settings.ValidationFlags |= XmlSchemaValidationFlags.ReportValidationWarnings;
				settings.ValidationType = ValidationType.Schema;

				//And going
				TextReader textReader = new StringReader(sDoc);
				XmlReader reader = XmlReader.Create(textReader, settings);

				if (reader != null)
				{
					ManifestDocument = new XmlDocument();
					ManifestDocument.Load(reader);
					IManifestPackage = new IPackage.IPackage();
					status = IManifestPackage.ReadFromManifest(ManifestDocument, _unpackfolder);
					if (!status)
					{
						Log += "\n\tIssue detected reading manifest file: ";
						RepackageMsix.DumpToEventlog(1, " Issue detected parsing edited manifest file.", (int)RepackageMsix.RepackagingResult.Repackaging_Warning);
						status = false;
					}
					else
					{
						status = true;
					}
					reader.Close();
				}
				else
				{
					Log += "\n\tError opening manifest file.";
					RepackageMsix.DumpToEventlog(1, " Error opening manifest file.", (int)RepackageMsix.RepackagingResult.Repackaging_Error);
					status = false;
				}
			}
			catch (Exception ex)
			{
				Log += "\n\tException processing file: " + ex.Message;
				ZalsaTia.ZalsaTia_PROVIDER.EventWriteManifestException("Manifest", ex.Message);
				status = false;
			}
			return status;
		}

		public string CurrentManifestToString()
		{
			try
			{
				XmlDocument outHold =  IManifestPackage.CreateNewManifestDoc(AppxSchema, false);
				outHold.PreserveWhitespace = false;
				// A newline is put after every '>' to give one tag per line, e.g. "<a><b/></a>"
				// becomes "<a>\n<b/>\n</a>\n".
				return outHold.OuterXml.Replace(">", ">\n");
			}
			catch (Exception ex)
			{
				return "***** Data to create manifest is invalid ***\n\n" + ex.Message;
			}
		}

		public string ManifestDocToPrettyString(XmlDocument doc)
		{
			try
			{
				StringBuilder sb = new StringBuilder();
				XmlWriterSettings settings = new XmlWriterSettings {
										Indent = true,
										IndentChars = "\t",
										Encoding = Encoding.UTF8
									};

				// Disposing the writer at the end of the using block flushes it, so the
				// StringBuilder holds the complete document before it is read.
				using (XmlWriter writer = XmlWriter.Create(sb, settings)) {
					doc.Save(writer);
				}

				//This is an annoying issue that on some versions seemed to be ok, but on other versions put in xml bits that blanked out data
				return sb.ToString().Replace("xmlns=\"\"", "");
			}
			catch
			{
				// Fallback when writing fails: the raw OuterXml with a newline after each '>'.
				doc.PreserveWhitespace = true;
				return doc.OuterXml.Replace(">", ">\n");
			}
		}

		public string CurrentManifestToPrettyString()
		{
			XmlDocument outHold =  IManifestPackage.CreateNewManifestDoc(AppxSchema, true);
			if (outHold != null)
			{ 
				return ManifestDocToPrettyString(outHold);
			}
			return "";
		}
		 
		/// <summary>
		/// Shared by the constructor and UpdateManifestFromString; both severities are logged, and
		/// neither one stops the load.
		/// </summary>
		private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
		{
			if (e.Severity == XmlSeverityType.Warning)
			{
				Log += "\n\tValidation Warning: The following validation warning occurred: " + e.Message;
				RepackageMsix.DumpToEventlog(1, " AppXManifest parsing validation warning: " + e.Message, (int)RepackageMsix.RepackagingResult.Repackaging_Warning);
			}
			else if (e.Severity == XmlSeverityType.Error)
			{
				Log += "\n\tValidation Error: The following critical validation errors occurred: " + e.Message;
				RepackageMsix.DumpToEventlog(1, " AppXManifest parsing validation error: " + e.Message, (int)RepackageMsix.RepackagingResult.Repackaging_Error);
			}
		}

		/// <summary>
		/// For a SourceName of C:\pkg\AppxManifest.xml, the backup goes to
		/// C:\pkg.Backup\&lt;PackageName&gt;.bak. Any failure in the backup step, such as a path
		/// with no backslash, is swallowed, so the write still goes ahead.
		/// </summary>
		public bool UpdateManifestWithBackup(Ingredient ing, string updatedComment)
		{
			// First back up the original manifest.
			try
			{
				DirectoryInfo backupDir = new DirectoryInfo((ing.SourceName.Substring(0, ing.SourceName.LastIndexOf('\\'))) + ".Backup");
				if (!backupDir.Exists)
				{
					backupDir.Create();
				}

				FileInfo bakFile = new FileInfo((backupDir.FullName) + "\\" + ing.PackageName + ".bak");
				if (bakFile.Exists)
				{
					// File.Copy without an overwrite flag fails when the target exists, so the old
					// backup is removed first.
					bakFile.Delete();
				}
				File.Copy(ing.SourceName, bakFile.FullName);
			}
			catch
			{
			}

			// Move package comment to the manifest property.
			IManifestPackage.man_PackageComment = updatedComment;

			return IManifestPackage.WriteToManifest(ing.SourceName, AppxSchema);
		}
	}
}
