/*
 * Models a uap6 Capability element with a single Name attribute. The constructor clears and, given
 * a node, reads it, flagging IsBadEntry and logging unknown attributes, refused values and a
 * missing Name. CreateNode writes the element back under the uap6 namespace, registering that
 * namespace in NameSpaceDefinitions if needed, and appends the saved comments as children.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap6
{
	public class Capability
	{
		public bool IsBadEntry = false;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			// Null is always stored; other text only if the Uap6 capability validator accepts it,
			// otherwise the old value stays.
			set { if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Capability_Uap6_String(value)) _Name = value; }
		}

		public List<string> XmlCommentList { get; set; } = new List<string>();


		public Capability(XmlNode node)
		{
			Clear();

			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}

		public void Clear()
		{
			IsBadEntry = false;

			XmlCommentList.Clear();

			Name = null;
		}


		public Capability DeepClone()
		{
			// The copy starts from Clear, so only Name is carried across.
			Capability rv = new Capability(null);
			if (_Name != null) rv.Name = (string)_Name.Clone();
			return rv;
		}


		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "Capability", ns1.Value);

			// Empty and null Names both omit the attribute.
			if (Name != null && Name.Length > 0)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
				attr.Value = Name;
				newNode.Attributes.Append(attr);
			}
			if (XmlCommentList != null)
			{
				foreach (string s in XmlCommentList)
				{
					XmlComment comment = WriteManifestDoc.CreateComment(s);
					newNode.AppendChild(comment);
				}
			}
			return newNode;
		}


		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (attr.Name.Trim_NS())
					{
						// If the setter refused the text, Name still differs from it, which is how
						// a refused value is detected.
						case "Name": Name = attr.Value;
							if (!attr.Value.Equals(Name))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							}
						break;

						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
						break;
					} // node name switch
				}
				catch (Exception x)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			} // foreach (XmlNode attr in node.Attribute)

			foreach (XmlNode child in node.ChildNodes)
			{
				try
				{
					switch (child.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
						break;

						// Unknown children are logged without marking the entry bad.
						default:
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, child.Name);
						break;
					}
				}
				catch (Exception x)
				{
					IsBadEntry = true;

					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		private bool VerifyRequirements()
		{
			// Name is the only required value.
			if (Name == null) return false;

			return true;
		}



	}
}
