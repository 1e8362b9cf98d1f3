using System.Xml;

namespace RepackageMsix.IAppInstaller
{
    /// <summary>
    /// Has no attributes or children, so reading always succeeds.
    /// </summary>
    public class S4_AutomaticBackgroundTask
    {
        public bool elementIsValid { get; internal set; } = true;

        public S4_AutomaticBackgroundTask()
        {
            Clear();
        }

        public void Clear()
        {
            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            elementIsValid = ValidateNode();
            return (elementIsValid);
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            // The second argument is the namespace URI, not a prefix. The element is written as
            // AutomaticBackgroundTask with namespace "s4".
            XmlNode rootNode = xDoc.CreateElement("AutomaticBackgroundTask", "s4");

            return rootNode;
        }

        private bool ValidateNode()
        {
            bool valid = true;

            return valid;
        }
    }
}
