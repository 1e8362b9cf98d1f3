/*
 * Wraps the single RepairUri child of a RepairUris element. ReadXml looks for that child with or
 * without the s4 prefix and uses its result as the outcome, so an element without one is invalid.
 * WriteToXml always writes the container with the s4 prefix.
 */
using System;
using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    public class S4_RepairUris
    {
        /// <summary>
        /// Private and set only by ReadXml, so an instance made in code writes an empty container
        /// and fails ValidateNode.
        /// </summary>
        private S4_RepairUri S4_RepairUriElement { get; set; }
        public bool elementIsValid { get; internal set; } = true;

        public S4_RepairUris()
        {
            Clear();
        }

        public void Clear()
        {
            S4_RepairUriElement = null;
            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            // Starts false so that a missing RepairUri fails. If there are several, the last one
            // replaces the earlier ones and alone decides the result.
            bool rtn = false;
            Clear();
            foreach (XmlNode childNode in xmlNode.ChildNodes)
            {
                // Text, comments and other non-element nodes are skipped.
                if (childNode.NodeType == XmlNodeType.Element)
                {
                    string elementName = childNode.Name.ToLower();

                    if (elementName == "repairuri" ||
                        elementName == "s4:repairuri")
                    {
                        S4_RepairUriElement = new S4_RepairUri();
                        rtn = S4_RepairUriElement.ReadXml(childNode);
                    }
                }
            }
            elementIsValid = (rtn && ValidateNode());
            return (elementIsValid);
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlNode rootNode = xDoc.CreateElement("s4", "RepairUris", @"http://schemas.microsoft.com/appx/appinstaller/2021");

            if (S4_RepairUriElement != null)
            {
                XmlNode wNode = S4_RepairUriElement.WriteToXml(xDoc);
                rootNode.AppendChild(wNode);
            }

            return rootNode;
        }

        public bool ValidateNode()
        {
            bool valid = true;

            if (S4_RepairUriElement != null)
            {
                valid = S4_RepairUriElement.ValidateNode();
            }
            else { valid = false; }

            return valid;
        }
    }
}
