/*
 * Wraps an IAppInstaller document that is read from, and written back to, one ingredient's backing
 * file, with flags that record whether a document was loaded and whether it is valid.
 * ReadFromIngredient must run first: it stores the ingredient and creates the IAppInstaller the
 * other methods use, and WriteToIngredient writes to that stored ingredient's file. Most methods
 * do nothing when no document is loaded, but AddPackageDependencyIfNotPresent needs one. Clear
 * returns the object to its unloaded state.
 */
using System.Net.NetworkInformation;
using System.Reflection.Metadata.Ecma335;


namespace RepackageMsix
{
    public class InternalAppInstaller
    {
        public bool IsFilePresentInPackage { get; set; }
        public bool IsReferencedInManifest { get; set; }
        /// <summary>
        /// After ReadFromIngredient, mirrors the loaded document's elementIsValid; false after
        /// Clear.
        /// </summary>
        public bool IsValid = false;

        public Ingredient? Ingredient { get; set; }
        public IAppInstaller.IAppInstaller? iAppInstaller { get; set; }

        public InternalAppInstaller()
        {
        }

        /// <summary>
        /// Drops the document and the ingredient, after which the null-checked methods do nothing
        /// until ReadFromIngredient runs again.
        /// </summary>
        public void Clear()
        {
            IsFilePresentInPackage = false;
            IsReferencedInManifest = false;
            IsValid = false;
            Ingredient = null;
            iAppInstaller = null;
        }

        /// <summary>
        /// Replaces any document loaded earlier with a fresh one parsed from the ingredient's
        /// SourceName.
        /// </summary>
        public void ReadFromIngredient(Ingredient ingredient)
        {
            this.Ingredient = ingredient;
            this.iAppInstaller = new IAppInstaller.IAppInstaller();
            this.iAppInstaller.ReadXml(ingredient.SourceName);
            if (this.iAppInstaller != null)
            {
                this.IsFilePresentInPackage = true;
            }
            else
            {
                this.IsFilePresentInPackage = false;
            }
            if (this.iAppInstaller.elementIsValid == true)
            {
                this.IsValid = true;
            }
            else
            {
                this.IsValid = false;
            }
        }

        /// <summary>
        /// Writes the current document to the stored Ingredient's file, then refreshes
        /// UncompressedSize from disk so the size matches the rewritten file; does nothing when no
        /// document is loaded.
        /// </summary>
        public void WriteToIngredient(Ingredient ingredient)
        {
            if (this.iAppInstaller != null)
            {
                this.iAppInstaller.WriteToXmlFile(this.Ingredient.SourceName);
                System.IO.FileInfo fi = new System.IO.FileInfo(this.Ingredient.SourceName);
                if (fi.Exists)
                {
                    this.Ingredient.UncompressedSize = fi.Length;
                }
            }
        }

        /// <summary>
        /// Returns false, with xmlString null, when no document is loaded; otherwise both the
        /// result and the string come from the document's own serializer.
        /// </summary>
        public bool WriteToXmlString(out string? xmlString)
        {
            bool result = false;
            xmlString = null;
            if (this.iAppInstaller!=null)
            {
                result = this.iAppInstaller.WriteXmlToString(out xmlString);
            }
            return result;
        }

        public void AddNameSpaces()
        {
            if (this.iAppInstaller != null)
            {
                this.iAppInstaller.AddNameSpaces();
            }
        }

        /// <summary>
        /// Adds the VC runtime framework-package dependency that matches the detected runtime: 2012
        /// maps to VCLibs 110 at 11.0.61135.0, 2013 to VCLibs 120 at 12.0.40653.0, and every 14.x,
        /// 2015, 2017 and 2019 value to VCLibs 140 at 14.0.32530.0. All other enum values add
        /// nothing.
        /// </summary>
        public void AddPackageDependencyIfNotPresent(Analysis.VCRuntimeVersions vCRuntimeVersion, string architecture)
        {
            // fixed VC++ Publisher strings, version numbers per https://github.com/microsoft/msix-packaging/issues/836
            string packageversion = "1.0.0.0";
            string packagepublisher = "CN=Microsoft Corporation, O=Microsoft Corporation, L=Redmond, S=Washington, C=US";
            switch (vCRuntimeVersion)
            {
                case Analysis.VCRuntimeVersions.v2012:
                    packageversion = "11.0.61135.0";
                    // The architecture must be exactly "x86" or "x64", compared case-sensitively.
                    // Null adds both, while any other string, including an empty one, adds
                    // neither.
                    if (architecture == "x86" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        // Needs ReadFromIngredient to have run first, because iAppInstaller is
                        // dereferenced directly in every branch.
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.110.00", packagepublisher, packageversion, "x86", "http://fake.address.com/file.msix");
                    }
                    if (architecture == "x64" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.110.00", packagepublisher, packageversion, "x64", "http://fake.address/file.msix");
                    }
                    break;
                case Analysis.VCRuntimeVersions.v2013:
                    packageversion = "12.0.40653.0";
                    if (architecture == "x86" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.120.00", packagepublisher, packageversion, "x86", "http://fake.address/file.msix");
                    }
                    if (architecture == "x64" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.120.00", packagepublisher, packageversion, "x64", "http://fake.address/file.msix");
                    }
                    break;
                case Analysis.VCRuntimeVersions.v14_16: case Analysis.VCRuntimeVersions.v14_29: case Analysis.VCRuntimeVersions.v14_30: case Analysis.VCRuntimeVersions.v14_31:
                case Analysis.VCRuntimeVersions.v14_32: case Analysis.VCRuntimeVersions.v14_34: case Analysis.VCRuntimeVersions.v14_36: case Analysis.VCRuntimeVersions.v14_42:
                case Analysis.VCRuntimeVersions.v2015: case Analysis.VCRuntimeVersions.v2017: case Analysis.VCRuntimeVersions.v2019:
                    packageversion = "14.0.32530.0";
                    if (architecture == "x86" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.140.00", packagepublisher, packageversion, "x86", "http://fake.address/file.msix");
                    }
                    if (architecture == "x64" || architecture == null)          // default is blank if not determined, just add both for safety I guess.. better some error rather than none
                    {
                        this.iAppInstaller.AddDependencyPackageIfNotPresent("Microsoft.VCLibs.140.00", packagepublisher, packageversion, "x64", "http://fake.address/file.msix");
                    }
                    break;
                // Unknown, the default and every listed older or unmapped version leave the
                // document unchanged.
                default:
                case Analysis.VCRuntimeVersions.Unknown:
                    break;
                case Analysis.VCRuntimeVersions.v15: break; case Analysis.VCRuntimeVersions.v16: break; case Analysis.VCRuntimeVersions.v17: break;
                case Analysis.VCRuntimeVersions.v1433: break; case Analysis.VCRuntimeVersions.v1435:break;
                case Analysis.VCRuntimeVersions.v2002: break; case Analysis.VCRuntimeVersions.v2003: break; case Analysis.VCRuntimeVersions.v2004: break; case Analysis.VCRuntimeVersions.v2005: break;
                case Analysis.VCRuntimeVersions.v2006: break; case Analysis.VCRuntimeVersions.v2007: break; case Analysis.VCRuntimeVersions.v2008: break; case Analysis.VCRuntimeVersions.v2009: break;
                case Analysis.VCRuntimeVersions.v2010: break; case Analysis.VCRuntimeVersions.v2011: break; case Analysis.VCRuntimeVersions.v2014: break; case Analysis.VCRuntimeVersions.v2016: break;
                case Analysis.VCRuntimeVersions.v2018: break;
            }
        }

        /// <summary>
        /// Hands the call to the document when one is loaded; otherwise does nothing.
        /// </summary>
        public void RemoveUpdaters()
        {
            if (this.iAppInstaller != null)
            {
                this.iAppInstaller.RemoveUpdaters();
            }
        }
    }
}
