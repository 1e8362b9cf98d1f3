/*
 * Holds the Name, Publisher and Version attributes of an identity element in a 2017 bundle
 * manifest, read from an XmlNode and written back as a new element. Reading sends each value
 * through its validating property setter. A value the setter rejects leaves the field unchanged,
 * and the mismatch between the attribute text and the stored value marks IsBadEntry. Child nodes
 * are not read, so XmlCommentList stays empty here.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2017
{
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class Identity
	{
		/// <summary>
		/// Set by ReadInXmlNodeData for a rejected value, an unknown attribute, an exception or a
		/// missing required attribute. Callers check it after construction.
		/// </summary>
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();
		public string _Name;
		/// <summary>
		/// A value that fails the validator is ignored and the old value stays. Null always passes
		/// and clears the field.
		/// </summary>
		public string Name { get { return _Name; } set { if (value == null || Statics.Validate_PackageName_String(value)) _Name = value; } }
		public string _Publisher;
		public string Publisher { get { return _Publisher; } set { if (value == null || Statics.Validate_Publisher_2010_v2_String(value)) _Publisher = value; } }
		public string _Version;
		public string Version { get { return _Version; } set { if (value == null || Statics.Validate_VersionQuad_String(value)) _Version = value; } }

		public Identity(XmlNode node)
		{
			Clear();

			if (node != null) ReadInXmlNodeData(node);
		}
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			_Name = null;
			_Publisher = null;
			_Version = null;
		}
		public Identity DeepClone()
		{
			// Passing null skips reading, so the copy starts cleared: IsBadEntry is false and the
			// comment list is empty.
			var Dup = new Identity(null);
			if (_Name != null) Dup.Name = (string)_Name.Clone();
			if (_Publisher != null) Dup.Publisher = (string)_Publisher.Clone();
			if (_Version != null) Dup.Version = (string)_Version.Clone();
			return Dup;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			if (Name != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Name");
				attr.Value = Name;
				node.Attributes.Append(attr);
			}
			if (Publisher != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Publisher");
				attr.Value = Publisher;
				node.Attributes.Append(attr);
			}
			if (Version != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Version");
				attr.Value = Version;
				node.Attributes.Append(attr);
			}
			return node;
		}
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (Statics.Trim_NS(attr.Name))
					{
						case "Name":
							{
								Name = attr.Value;
								// Detects a value the setter refused. If the validator rejects the
								// text, Name keeps its earlier value (null on a fresh read), so
								// the Equals test is false and the entry is flagged.
								if (attr.Value.Equals(Name) == false) IsBadEntry = true;
								break;
							}

						case "Publisher":
							{
								Publisher = attr.Value;
								if (attr.Value.Equals(Publisher) == false) IsBadEntry = true;
								break;
							}

						case "Version":
							{
								Version = attr.Value;
								if (attr.Value.Equals(Version) == false) IsBadEntry = true;
								break;
							}

						default:
							{
								// Any other attribute is logged and marks the entry bad, but the
								// loop goes on with the remaining attributes.
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					// Catching per attribute lets one failing attribute be logged without losing
					// the ones after it.
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			// Runs after all attributes, so the check sees the final state. All three attributes
			// are required.
			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
		private bool VerifyRequirements()
		{
			if (Name == null) return false;
			if (Publisher == null) return false;
			if (Version == null) return false;
			return true;
		}
	}
}
