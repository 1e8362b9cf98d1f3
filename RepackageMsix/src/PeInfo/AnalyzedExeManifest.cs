using System.Xml;

namespace RepackageMsix.PeInfo
{
    /// <summary>
    /// Holds manifest settings read for an executable; only the run level and uiAccess are written
    /// out by CreateExternalManifestFile.
    /// </summary>
    public class AnalyzedExeManifest
    {
        public ManifestTypes ManifestType;
        public string ActiveCodePage { get; set; }

        public ManifestRunLevels ManifestHasElevation;
        public ManifestUIAccesses ManifestUIAccess = ManifestUIAccesses.NotSpecified;
        public System.Collections.Generic.List<AnalyzedExeManifestDependencyAssembly> dependentAssemblyList = new System.Collections.Generic.List<AnalyzedExeManifestDependencyAssembly>();

        /// <summary>
        /// creates an external manifest file
        /// </summary>
        /// <param name="ExternalManifestName">path of the manifest file to write</param>
        public bool CreateExternalManifestFile(string ExternalManifestName)
        {
            bool bSucceeded = true;

            try
            {
                // create Manifest xml
                // <assembly xmlns="urn:schemas-microsoft-com:asm.v1" xmlns:amsv3="urn:schemas-microsoft-com:asm.v3" manifestVersion="1.0">
                //     <trustInfo xmlns="urn:schemas-microsoft-com:asm.v3">
                //        <security>
                //           <requestedPrivileges>
                //              <requestedExecutionLevel level="asInvoker" uiAccess="false" />
                //           </requestedPrivileges>
                //        </security>
                //     </trustInfo>
                //  </assembly>

                System.Xml.XmlWriterSettings settings = new System.Xml.XmlWriterSettings();
                settings.Indent = true;
                settings.IndentChars = "\t";
                settings.NewLineChars = "\n";  // only LF for Linux friendly xml

                
                // XmlWriter.Create overwrites an existing file at this path; the using block
                // disposes the writer even when a write throws, so the file handle is released
                // before the catch runs.
                using (System.Xml.XmlWriter writer = System.Xml.XmlWriter.Create(ExternalManifestName, settings))
                {
                    writer.WriteStartElement("assembly", "urn:schemas-microsoft-com:asm.v1");

                    // Declares the amsv3 prefix on the root; no element below uses it.
                    writer.WriteAttributeString("xmlns", "amsv3", null, "urn:schemas-microsoft-com:asm.v3");
                    writer.WriteAttributeString("manifestVersion", "1.0");
                    writer.WriteStartElement("trustInfo", "urn:schemas-microsoft-com:asm.v3");

                    // security, requestedPrivileges and requestedExecutionLevel get no namespace
                    // argument, so they inherit the asm.v3 default namespace declared by
                    // trustInfo.
                    writer.WriteStartElement("security");

                    writer.WriteStartElement("requestedPrivileges");
                    writer.WriteStartElement("requestedExecutionLevel");

                    // write the requested run level if one is set
                    switch (ManifestHasElevation)
                    { 
                    case PeInfo.ManifestRunLevels.AsInvoker :
                        writer.WriteAttributeString("level", "asInvoker");
                        break;
                    case PeInfo.ManifestRunLevels.HighestAvailable:
                        writer.WriteAttributeString("level", "highestAvailable");
                        break;
                    case PeInfo.ManifestRunLevels.RequireAdministrator:
                        writer.WriteAttributeString("level", "requireAdministrator");
                        break;
                    }

                    // send uiAccess if it is specifically defined
                    switch(ManifestUIAccess)
                    {
                    case ManifestUIAccesses.False:
                            writer.WriteAttributeString("uiAccess", "false");
                        break;
                    case ManifestUIAccesses.True:
                        writer.WriteAttributeString("uiAccess", "true");
                        break;
                    case ManifestUIAccesses.NotSpecified:
                        // write none for not specified
                        break;
                    }


                    // The four end calls must match the four open elements in reverse order:
                    // requestedExecutionLevel, requestedPrivileges, security, trustInfo, then
                    // assembly.
                    writer.WriteEndElement(); // write end RequestedExecutionLevel
                    writer.WriteEndElement();  // write end RequestedPrivileges
                    writer.WriteEndElement(); // write end Security

                    writer.WriteEndElement();  // end trustinfo
                    writer.WriteEndElement();  // end assembly
                    writer.Flush();

                }
            }
            catch(System.Exception)
            {
                // Any exception, such as a bad path, a denied write or an invalid XML state,
                // becomes a false result; a partly written file may remain on disk.
                bSucceeded = false;     // this can fail for a number of reasons
            }

            return bSucceeded;
        }
    }
}
