/*
 * Models the MainPackage element, with five required attributes and an optional ResourceId.
 * ReadXml clears the object, stores each recognized attribute and fails on any other, then
 * combines that with ValidateNode into elementIsValid. WriteToXml rebuilds the element from the
 * same properties.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class MainPackage
    {
        public string Name { get; set; }
        public string Publisher { get; set; }
        public string Version { get; set; }
        public string ProcessorArchitecture { get; set; }
        public string Uri { get; set; }
        public string ResourceId { get; set; }
        /// <summary>
        /// Only Clear and ReadXml set this, so a new object reports true even if it never received
        /// any attributes.
        /// </summary>
        public bool elementIsValid { get; internal set; } = true;

        public MainPackage()
        {
            Clear();
        }

        /// <summary>
        /// Puts every attribute back to null so that a second ReadXml on the same object starts
        /// empty.
        /// </summary>
        public void Clear()
        {
            Name = null;
            Publisher = null;
            Version = null;
            ProcessorArchitecture = null;
            Uri = null;
            ResourceId = null;
            elementIsValid = true;
        }

        /// <summary>
        /// Names are compared in lower case, so ProcessorArchitecture and processorarchitecture
        /// both match. An unknown or prefixed attribute makes the result false, but reading
        /// continues.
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
                        case "resourceid":
                            ResourceId = attr.Value;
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
        /// ResourceId is the only attribute left out when null; the others are always written.
        /// </summary>
        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlNode rootNode = xDoc.CreateElement("MainPackage");

            XmlAttribute attr = xDoc.CreateAttribute("Name");
            attr.Value = Name;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Publisher");
            attr.Value = Publisher;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Version");
            attr.Value = Version;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("ProcessorArchitecture");
            attr.Value = ProcessorArchitecture;
            rootNode.Attributes.Append(attr);

            attr = xDoc.CreateAttribute("Uri");
            attr.Value = Uri;
            rootNode.Attributes.Append(attr);

            if (ResourceId != null)
            {
                attr = xDoc.CreateAttribute("ResourceId");
                attr.Value = ResourceId;
                rootNode.Attributes.Append(attr);
            }

            return rootNode;
        }

        /// <summary>
        /// Every rule runs even after one fails. Each required field must be non-null and within
        /// its length range before it is passed to its StaticClass check, so those checks never see
        /// null.
        /// </summary>
        public bool ValidateNode()
        {
            bool valid = true;

            // Name takes 3 to 50 characters, Publisher 1 to 8192, Version 1 to 50 and Uri 1 to
            // 2048.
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

            // ProcessorArchitecture needs 1 to 50 characters before ValidateProcessorArchitecture
            // is consulted.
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

            // ResourceId is optional; when present it may have at most 30 characters, so 31 fails
            // and an empty string passes.
            if (ResourceId != null)
            {
                if (ResourceId.Length > 30)
                { valid = false; }
            }

            return valid;
        }
    }
}
