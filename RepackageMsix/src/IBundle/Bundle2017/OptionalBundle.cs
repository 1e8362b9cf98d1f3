/*
 * Reads and writes an optional-bundle element: Name, Publisher, Version and FileName attributes
 * plus a list of Package children. ReadInXmlNodeData first walks the attributes through the
 * validating setters, then the child nodes, and last calls VerifyRequirements. In the child loop
 * it keeps XML comments, builds a Package for each Package child and stops adding at 1000. Any
 * problem sets IsBadEntry and is logged while reading goes on. CreateNode writes the attributes in
 * a fixed order, then each Package in this element's namespace. DeepClone copies the strings and
 * clones each Package.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2017
{
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class OptionalBundle
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();
		private string _Name;
		public string Name { get { return _Name; } set { if (value == null || Statics.Validate_PackageName_String(value)) _Name = value; } }
		private string _Publisher;
		public string Publisher { get { return _Publisher; } set { if (value == null || Statics.Validate_Publisher_2010_v2_String(value)) _Publisher = value; } }
		private string _Version;
		public string Version { get { return _Version; } set { if (value == null || Statics.Validate_VersionQuad_String(value)) _Version = value; } }
		private string _FileName;
		public string FileName { get { return _FileName; } set { if (value == null || Statics.Validate_FileName_String(value)) _FileName = value; } }

		/// <summary>
		/// Packages in document order. CreateNode writes them back in this order.
		/// </summary>
		private List<Package> PackageList = new List<Package>();

		public OptionalBundle(XmlNode node)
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
			_FileName = null;
			PackageList.Clear();
		}
		public OptionalBundle DeepClone()
		{
			// The null node leaves the copy cleared, so IsBadEntry and XmlCommentList are not
			// carried over.
			var Dup = new OptionalBundle(null);
			if (Name != null) Dup.Name = (string)_Name.Clone();
			if (Publisher != null) Dup.Publisher = (string)_Publisher.Clone();
			if (_Version != null) Dup.Version = (string)_Version.Clone();
			if (_FileName != null) Dup.FileName = (string)_FileName.Clone();
			foreach (var value in PackageList)
			{
				Dup.PackageList.Add(value.DeepClone());
			}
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
			if (FileName != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("FileName");
				attr.Value = FileName;
				node.Attributes.Append(attr);
			}
			foreach (var value in PackageList)
			{
				// Each child Package is written in this element's namespace rather than one of its
				// own.
				var tNode = value.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
				node.AppendChild(tNode);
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
								// Same rejected-value test as for the other attributes: a refused
								// value leaves the property unequal to the attribute text.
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

						case "FileName":
							{
								FileName = attr.Value;
								if (attr.Value.Equals(FileName) == false) IsBadEntry = true;
								break;
							}

						default:
							{
								// An attribute outside the four known names is logged and flags
								// the entry, but it is not stored.
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			// Child nodes are read after the attributes. Nodes other than comments and Package,
			// such as text, fall to the default case and mark the entry bad.
			foreach (XmlNode subNode in node.ChildNodes)
			{
				try
				{
					switch (Statics.Trim_NS(subNode.Name))
					{
						case "#comment":
							{
								// The formatted comment text is kept only in XmlCommentList.
								// CreateNode does not write it back.
								XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
								break;
							}
						case "Package":
							{

								// A bad Package is logged but still kept in the list below, so its
								// other data survives for the caller.
								var temp = new Package(subNode);
								if (temp.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
								}
								// At most 1000 packages are kept. With 1000 already stored, the
								// next one and each one after it is logged as too many and
								// dropped.
								if (PackageList.Count < 1000) PackageList.Add(temp);
								else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
								}
								break;
							}
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			// Checked after both loops, so the package count is final.
			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
		/// <summary>
		/// Version and FileName are not required here, only Name, Publisher and at least one
		/// package. An empty optional bundle fails.
		/// </summary>
		private bool VerifyRequirements()
		{
			var packages = PackageList.Count;
			if (Name == null) return false;
			if (Publisher == null) return false;
			if ((packages < 1) || (packages > 10000)) return false;
			return true;
		}
	}
}
