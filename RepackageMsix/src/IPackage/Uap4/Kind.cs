/*
 * Models a uap4 Kind element, whose single Value can come from a Value attribute or from the
 * element's text, and writes it back as an element carrying a Value attribute. Reading handles
 * attributes first, then child nodes, then requires a non-null Value. Because text nodes come
 * after attributes, valid text content replaces an attribute value. The Value setter keeps its old
 * value when validation fails, so the reader compares before and after to set IsBadEntry. KindMap
 * builds these and keeps only the ones that are not flagged.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class Kind
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		private string _Value;

		public string Value
		{
			get
			{
				return _Value;
			}

			set
			{
				if (value == null || Statics.Validate_KindValue_String(value))
					_Value = value;
			}
		}

		public Kind(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}


		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			Value = null;
		}

		public Kind DeepClone()
		{
			// Passing null skips parsing and gives an empty instance. Only Value is copied, so
			// comments and the bad flag are not carried over.
			Kind ret = new Kind(null);

			if (_Value != null)
				ret.Value = (string)_Value.Clone();

			return ret;
		}



		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// The uap4 namespace is registered in the shared definitions on first use, then looked
			// up again so ns refers to the stored entry. Its Key and Value are passed to
			// CreateNode as prefix and namespace URI.
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Kind", ns.Value);


			// A null Value writes no attribute, so a cleared Kind produces a bare Kind element.
			if (Value != null)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("Value");
				attr.Value = Value;
				node.Attributes.Append(attr);
			}


			if (XmlCommentList != null)
			{
				foreach (string comment in XmlCommentList)
				{
					XmlComment XComment = WriteManifestDoc.CreateComment(comment);
					node.AppendChild(XComment);
				}
			}


			return node;
		}

		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (attr.Name)
					{
						case "Value":
							// A rejected value leaves Value null, so the comparison below fails
							// and flags the entry.
							Value = attr.Value;
							if (!attr.Value.Equals(Value))
							{
								IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							}
							break;

						default:
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							break;
					}
				}
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
			}


			foreach (XmlNode cNode in node.ChildNodes)
            {
				try
				{
					switch (cNode.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(cNode.InnerText));
							break;

						case "#text":
							// Text goes through the same validator, but a rejected text is not
							// flagged here and the earlier Value stays. If no value was stored at
							// all, the requirements check still catches it.
							Value = cNode.InnerText;
							break;

						default:
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cNode.Name);
							break;
                    }
                }
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
            }


			if (!VerifyRequirements())
			{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}

		private bool VerifyRequirements()
		{
			if (Value == null)
				return false;

			return true;
		}



	}
}
