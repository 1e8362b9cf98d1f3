using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage
{
    /// <summary>
    /// A manifest element that the model keeps as it was read: its attributes and children stay in
    /// Element and are written back unchanged, so nothing is lost on a round trip. Properties of the
    /// derived classes read and set the attributes by name. A null node gives an empty element of
    /// the kind the derived class stands for.
    /// </summary>
    public abstract class ManifestElement
    {
        public bool IsBadEntry;
        public List<string> XmlCommentList { get; set; } = new List<string>();
        protected XmlElement Element;
        private readonly string Prefix;
        private readonly string Uri;

        protected ManifestElement(XmlNode node, string prefix, string uri, string name)
        {
            Prefix = prefix;
            Uri = uri;
            XmlDocument store = new XmlDocument();
            if (node is XmlElement)
            {
                // The element is kept under the name and namespace it was read with.
                Element = (XmlElement)store.ImportNode(node, true);
            }
            else
            {
                // Only an element can be kept; anything else gives an empty one.
                IsBadEntry = node != null;
                Element = store.CreateElement(prefix, name, uri);
            }
        }

        protected string Get(string attribute) => Element.HasAttribute(attribute) ? Element.GetAttribute(attribute) : null;

        protected void Set(string attribute, string value)
        {
            if (value == null)
                Element.RemoveAttribute(attribute);
            else
                Element.SetAttribute(attribute, value);
        }

        protected string GetChild(string localName)
        {
            foreach (XmlNode child in Element.ChildNodes)
            {
                if (child.LocalName == localName)
                    return child.InnerText;
            }
            return null;
        }

        protected void SetChild(string prefix, string uri, string localName, string value)
        {
            foreach (XmlNode child in Element.ChildNodes)
            {
                if (child.LocalName == localName)
                {
                    if (value == null)
                        Element.RemoveChild(child);
                    else
                        child.InnerText = value;
                    return;
                }
            }
            if (value != null)
                Element.AppendChild(Element.OwnerDocument.CreateElement(prefix, localName, uri)).InnerText = value;
        }

        /// <summary>The attributes as name=value and the text of the element.</summary>
        protected string Text()
        {
            List<string> parts = new List<string>();
            foreach (XmlAttribute a in Element.Attributes)
                parts.Add(a.Name + "=" + a.Value);
            parts.Add(Element.InnerText);
            return string.Join(" ", parts).Trim();
        }

        /// <summary>Declares the element's namespace on demand and returns a copy for WriteManifestDoc.</summary>
        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
        {
            if (NameSpaceDefinitions.FindByUrl(Uri) == null)
            {
                NameSpaceDefinitions.AddToList(Prefix, Uri);
            }
            XmlNode node = WriteManifestDoc.ImportNode(Element, true);
            foreach (string comment in XmlCommentList)
            {
                node.AppendChild(WriteManifestDoc.CreateComment(comment));
            }
            return node;
        }

        public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name) => CreateNode(WriteManifestDoc, NameSpaceDefinitions);

        /// <summary>True when an attribute anywhere in the element names the CLSID.</summary>
        public bool HasClsidReference(string clsid)
        {
            string id = Statics.StaticClass.Guid_RemoveBrackets(clsid);
            foreach (XmlAttribute a in Element.SelectNodes("descendant-or-self::*/@*"))
            {
                if (id != null && Statics.StaticClass.Guid_RemoveBrackets(a.Value).Equals(id, StringComparison.OrdinalIgnoreCase))
                    return true;
            }
            return false;
        }

        /// <summary>These elements define no COM class.</summary>
        public bool HasClsidDefinition(string clsid) => false;

        protected T CloneInto<T>(T clone) where T : ManifestElement
        {
            clone.Element = (XmlElement)Element.CloneNode(true);
            return clone;
        }
    }
}
