/*
 * Model two Uap4 capability entries of an app manifest, CustomCapability and Capability, each
 * reading itself from an XmlNode and writing itself back out as an element. The constructor runs
 * Clear and then, for a non-null node, ReadInXmlNodeData. That reader fills Name, keeps XML
 * comments, and sets IsBadEntry while logging anything it can't accept. CreateNode later rebuilds
 * the element under the namespace found in, or added to, the shared NameSpaceDefinitions, so that
 * list can grow as a side effect. The two classes differ only in the validator behind Name and the
 * element name they write.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap4
{
    using IPackage = global::RepackageMsix.IPackage;
	public class CustomCapability
	{
		/// <summary>
		/// Set to true when any attribute, child or requirement check fails during reading; only
		/// Clear sets it back to false.
		/// </summary>
		public bool IsBadEntry = false;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			// Null is always stored; any other value is stored only if the Uap4 custom capability
			// validator accepts it, and a rejected value is dropped silently, leaving the previous
			// Name in place.
			set { if (value == null || IPackage.GeneralTypes.Statics.Validate_CustomCapability_Uap4_String(value)) _Name = value; }
		}

		/// <summary>
		/// Text of XML comments found among the element's children, written back as comment
		/// children by CreateNode.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();


		public CustomCapability(XmlNode node)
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

			// Goes through the setter, which always accepts null.
			Name = null;
		}


		public CustomCapability DeepClone()
		{
			// A null node makes the constructor skip reading, so the copy starts cleared and only
			// Name is carried over.
			CustomCapability rv = new CustomCapability(null);
			// Assigning through the setter runs the validator again on the copied text.
			if (_Name != null) rv.Name = (string)_Name.Clone();
			return rv;
		}


		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// Look up the prefix for this namespace; if it isn't registered yet, add it and look
			// again, so ns1 is the entry now held in NameSpaceDefinitions.
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// ns1.Key is used as the element prefix and ns1.Value as its namespace URI.
			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "CustomCapability", ns1.Value);

			// An empty Name is left out, the same as a null one.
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
					// Attributes are matched on their name after Trim_NS; each one has its own
					// try, so one failure does not stop the rest.
					switch (attr.Name.Trim_NS())
					{
						// The setter may refuse the value, and comparing the raw text with what
						// was stored detects that: a rejected "x" leaves Name at null,
						// "x".Equals(null) is false, and the entry is flagged.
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
						// Comments are kept so CreateNode can write them back.
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
						break;

						// Unknown child elements are logged but, unlike unknown attributes, do not
						// set IsBadEntry.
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

			// Runs after both loops so it sees the final Name.
			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		private bool VerifyRequirements()
		{
			// Name is the only required value; a missing Name attribute and a refused one both end
			// here.
			if (Name == null) return false;

			return true;
		}



	}
}
namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// Same shape as CustomCapability, but Name is checked by the Uap4 capability validator and the
	/// element written is Capability.
	/// </summary>
	public class Capability
	{
		public bool IsBadEntry = false;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			// Same rule as CustomCapability.Name, but with the Uap4 capability validator.
			set { if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_Capability_Uap4_String(value)) _Name = value; }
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
			if (Name == null) return false;

			return true;
		}



	}
}
