/*
 * Wraps the text of an UpdateUri element. ReadXml clears the object, takes the node's inner text,
 * validates it and caches the result in elementIsValid. WriteToXml writes Value back as the
 * element's text.
 */
using System.Xml;


namespace RepackageMsix.IAppInstaller
{
    public class S4_UpdateUri
    {
        public string Value { get; set; } = null;

        public bool elementIsValid { get; internal set; } = true;

        public S4_UpdateUri()
        {
            Clear();
        }

        public void Clear()
        {
            Value = null;
            elementIsValid = true;
        }

        public bool ReadXml(XmlNode xmlNode)
        {
            bool fail = true;
            Clear();

            if (xmlNode == null)
            {
                fail = false;
            }
            else
            {
                if (xmlNode.InnerText == null)
                {
                    fail = false;
                }
                else
                {
                    // An empty element yields an empty string here, which ValidateNode then
                    // rejects.
                    Value = xmlNode.InnerText;
                }
            }

            elementIsValid = fail && ValidateNode();

            return elementIsValid;
        }

        public XmlNode WriteToXml(XmlDocument xDoc)
        {
            XmlElement xe = xDoc.CreateElement("UpdateUri");
            xe.InnerText = Value;
            return xe;
        }

        public bool ValidateNode()
        {
            bool fail = true;
            // Accepts 1 to 2048 characters that also pass StaticClass.ValidateUri; e.g. a
            // 3000-character value fails before the URI check runs.
            if (Value == null)
            {
                fail = false;
            }
            else if (Value.Length == 0 || Value.Length > 2048)
            {
                fail = false;
            }
            else
            {
                fail = StaticClass.ValidateUri(Value);
            }

            return fail;
        }

    }
}
