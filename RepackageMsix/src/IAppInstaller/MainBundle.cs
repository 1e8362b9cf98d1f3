/*
 * Models the MainBundle element: ReadXml copies its four attributes into properties, ValidateNode
 * checks their lengths and formats, and WriteToXml rebuilds the element from those properties. A
 * read succeeds only when every attribute is recognized and validation passes, and that result is
 * kept in elementIsValid.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class MainBundle
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string Version { get; set; }
        public string Uri { get; set; }
        public bool elementIsValid { get; internal set; } = true;

        public MainBundle()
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

        /// <summary>
        /// Attribute names match in any letter case but without a prefix, so s4:name counts as
        /// unknown and makes the read false; the known values are still stored.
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
        /// Writes all four attributes whether or not their properties are set, in the order Name,
        /// Publisher, Version, Uri.
        /// </summary>
        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlElement bundleElement = xDoc.CreateElement("MainBundle");

            XmlAttribute attr = xDoc.CreateAttribute("Name");
            attr.Value = Name;
            bundleElement.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Publisher");
            attr.Value = Publisher;
            bundleElement.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Version");
            attr.Value = Version;
            bundleElement.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Uri");
            attr.Value = Uri;
            bundleElement.Attributes.Append(attr);

            return bundleElement;
        }

        /// <summary>
        /// Each field is checked on its own, so the result covers all of them. The StaticClass
        /// check runs only after the length check passes, which keeps null away from it.
        /// </summary>
        public bool ValidateNode()
        {
            bool valid = true;

            // Name needs 3 to 50 characters, so a two-letter name fails on length before
            // ValidatePackageName is reached.
            if (Name == null || Name.Length < 3 || Name.Length > 50)
            { valid = false; }
            else
            {
                if (!StaticClass.ValidatePackageName(Name))
                { valid = false; }
            }

            // Publisher allows 1 to 8192 characters, Version 1 to 50 and Uri 1 to 2048.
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
