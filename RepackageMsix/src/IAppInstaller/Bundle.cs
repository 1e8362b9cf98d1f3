/*
 * Holds one dependency bundle reference as four string attributes and converts it to and from an
 * XML element. ReadXml resets the object, copies the known attributes by case-insensitive name,
 * then runs ValidateNode and caches the outcome in elementIsValid, which Dependencies checks
 * later. WriteToXml emits the current values without consulting that flag.
 */
using System.Xml;

namespace RepackageMsix.IAppInstaller
{

    public class Bundle
    {
        public string Name { get; set; } = null;
        public string Publisher { get; set; } = null;
        public string Version { get; set; } = null;
        public string Uri { get; set; } = null;

        /// <summary>
        /// ReadXml sets this from parsing and validation together; Clear and the constructor reset
        /// it to true, so an object filled in by hand reports true until ReadXml runs.
        /// </summary>
        public bool elementIsValid { get; internal set; } = true;

        public Bundle()
        {
            Clear();
        }

        public void Clear()
        {
            Name = null;
            Publisher = null;
            Version = null;
            Uri = null;

            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            // True means no problem so far; any step that finds a problem clears it.
            bool fail = true;
            Clear();

            foreach (XmlAttribute attr in xmlNode.Attributes)
            {
                try
                {
                    switch (attr.Name.ToLower())
                    {
                        case "name":
                            Name = attr.Value;
                            break;

                        case "publisher":
                            Publisher = attr.Value;
                            break;

                        case "version":
                            Version = attr.Value;
                            break;

                        case "uri":
                            Uri = attr.Value;
                            break;

                        // An attribute outside the four known names marks the element invalid,
                        // though the loop still reads the remaining attributes.
                        default:
                            fail = false;
                            break;
                    }
                }
                catch
                {
                    fail = false;
                }
            }

            // Both parsing and range checks must pass; e.g. Name="ab" parses fine but fails the 3
            // to 50 character check, so the result is false.
            elementIsValid = fail && ValidateNode();

            return elementIsValid;
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            // All four attributes are written in this fixed order whether or not they were read or
            // passed validation.
            XmlElement xe = xDoc.CreateElement("Bundle");

            XmlAttribute xa = xDoc.CreateAttribute("Name");
            xa.Value = Name;
            xe.Attributes.Append(xa);

            xa = xDoc.CreateAttribute("Publisher");
            xa.Value = Publisher;
            xe.Attributes.Append(xa);

            xa = xDoc.CreateAttribute("Version");
            xa.Value = Version;
            xe.Attributes.Append(xa);

            xa = xDoc.CreateAttribute("Uri");
            xa.Value = Uri;
            xe.Attributes.Append(xa);

            return xe;
        }

        public bool ValidateNode()
        {
            bool fail = true;
            // Limits: Name 3 to 50 characters, Publisher 1 to 8192, Version 1 to 50 plus
            // StaticClass.ValidateVersion, Uri 1 to 2025. Every check runs, so one failure does
            // not skip the others.
            if (Name == null || Name.Length < 3 || Name.Length > 50)
            {
                fail = false;
            }

            if (Publisher == null || Publisher.Length < 1 || Publisher.Length > 8192)
            {
                fail = false;
            }

            if (Version == null || Version.Length < 1 || Version.Length > 50)
            {
                fail = false;
            }
            else
            {
                fail &= StaticClass.ValidateVersion(Version);
            }

            if (Uri == null || Uri.Length < 1 || Uri.Length > 2025)
            {
                fail = false;
            }

            return fail;
        }
    }

}
