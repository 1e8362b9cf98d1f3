/*
 * Models a Package entry with five attributes. ReadXml stores the recognized attributes and flags
 * unknown ones, and ValidateNode applies length limits and StaticClass format checks. The combined
 * result is kept in elementIsValid for the lists that hold these objects, and WriteToXml turns the
 * properties back into an element.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class Package
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string Version { get; set; }
        public string ProcessorArchitecture { get; set; }
        public string Uri { get; set; }
        /// <summary>
        /// OptionalPackages and RelatedPackages read this flag during their validation instead of
        /// calling ValidateNode.
        /// </summary>
        public bool elementIsValid { get; internal set; } = true;

        public Package()
        {
            Clear();
        }

        /// <summary>
        /// Resets all properties to null, so a field missing from the next read stays null instead
        /// of keeping its old value.
        /// </summary>
        public void Clear()
        {
            Name = null;
            Publisher = null;
            Version = null;
            ProcessorArchitecture = null;
            Uri = null;
            elementIsValid = true;
        }

        /// <summary>
        /// Matching ignores letter case but not prefixes. An unrecognized attribute still lets the
        /// rest be read, but the method returns false.
        /// </summary>
        public bool ReadXml(XmlNode xmlNode)
        {
            bool rtn = true;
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
                        case "processorarchitecture":
                            ProcessorArchitecture = attr.Value;
                            break;
                        case "uri":
                            Uri = attr.Value;
                            break;
                        default:
                            rtn = false;
                            break;
                    }

                }
                catch
                {
                    rtn = false;
                }
            }
            elementIsValid = (rtn && ValidateNode());
            return (elementIsValid);
        }

        /// <summary>
        /// Name, Publisher and Version are always written; ProcessorArchitecture and Uri are
        /// written only when non-empty.
        /// </summary>
        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlNode rootNode = xDoc.CreateElement("Package");

            XmlAttribute attr = xDoc.CreateAttribute("Name");
            attr.Value = Name;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Publisher");
            attr.Value = Publisher;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Version");
            attr.Value = Version;
            rootNode.Attributes.Append(attr);

            // So a Package filled in code without an architecture still serializes, although
            // ValidateNode would reject it because it requires that value.
            if (ProcessorArchitecture != null && ProcessorArchitecture.Length > 0)
            {
                attr = xDoc.CreateAttribute("ProcessorArchitecture");
                attr.Value = ProcessorArchitecture;
                rootNode.Attributes.Append(attr);
            }

            if (Uri != null && Uri.Length > 0)
            {
                attr = xDoc.CreateAttribute("Uri");
                attr.Value = Uri;
                rootNode.Attributes.Append(attr);
            }

            return rootNode;
        }

        /// <summary>
        /// All five fields are required here, while WriteToXml treats two of them as optional. Each
        /// field is length-checked before its StaticClass check, so null never reaches those
        /// checks, and every check runs even after a failure.
        /// </summary>
        public bool ValidateNode()
        {
            bool valid = true;

            // Name needs 3 to 50 characters, so a two-letter name fails on length alone.
            if (Name == null || Name.Length < 3 || Name.Length > 50)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidatePackageName(Name))
                { valid = false; }
            }

            if (Publisher == null ||
                Publisher.Length < 1 || Publisher.Length > 8192)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidatePublisher(Publisher))
                { valid = false; }
            }

            if (Version == null ||
                Version.Length < 1 || Version.Length > 50)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidateVersion(Version))
                { valid = false; }
            }

            // ProcessorArchitecture must have 1 to 50 characters, Uri 1 to 2048, Publisher 1 to
            // 8192 and Version 1 to 50.
            if (ProcessorArchitecture == null ||
                ProcessorArchitecture.Length < 1 || ProcessorArchitecture.Length > 50)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidateProcessorArchitecture(ProcessorArchitecture))
                { valid = false; }
            }

            if (Uri == null ||
                Uri.Length < 1 || Uri.Length > 2048)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidateUri(Uri))
                { valid = false; }
            }

            return valid;
        }
    }
}
