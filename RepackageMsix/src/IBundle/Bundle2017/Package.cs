/*
 * Models one package entry of a 2017 bundle manifest: Type, Version, Architecture, ResourceId,
 * FileName, Offset and Size attributes, an optional Resources child and an optional Dependencies
 * child taken from the 2018 bundle types. Reading walks the attributes through validating setters
 * or ulong parsing, then the child nodes, then checks that Version, FileName, Offset and Size were
 * found. Each fault sets IsBadEntry, and reading continues. CreateNode writes the attributes in a
 * fixed order, then Resources in this element's namespace and Dependencies in the 2018 namespace.
 * It adds that namespace with the prefix b4 when the definitions lack it. DeepClone copies the
 * values and clones both children.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;
using b4_Dependencies = RepackageMsix.IBundle.Bundle2018.Dependencies;

namespace RepackageMsix.IBundle.Bundle2017
{
    using IBundle = global::RepackageMsix.IBundle;
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class Package
	{
		public bool IsBadEntry;
		public List<string> XmlCommentList { get; set; } = new List<string>();

		private string _Type;
		public string Type { get { return _Type; } set { if (value == null || Statics.Validate_PackageType_String(value)) _Type = value; } }
		private string _Version;
		public string Version { get { return _Version; } set { if (value == null || Statics.Validate_VersionQuad_String(value)) _Version = value; } }
		private string _Architecture;
		public string Architecture { get { return _Architecture; } set { if (value == null || Statics.Validate_ArchitectureUnrestricted_String(value)) _Architecture = value; } }
		private string _ResourceId;
		public string ResourceId { get { return _ResourceId; } set { if (value == null || Statics.Validate_ResouceId_String(value)) _ResourceId = value; } }
		private string _FileName;
		public string FileName { get { return _FileName; } set { if (value == null || Statics.Validate_FileName_String(value)) _FileName = value; } }

		/// <summary>
		/// Parsed from decimal text by ulong.Parse. Stays null until a valid Offset attribute is
		/// read.
		/// </summary>
		public ulong? Offset { get; set; }

		public ulong? Size { get; set; }

		/// <summary>
		/// At most one is kept. A second Resources child is logged and dropped.
		/// </summary>
		public Resources Resources { get; set; }
		/// <summary>
		/// Uses the 2018 bundle Dependencies type. Only one Dependencies child is kept.
		/// </summary>
		public b4_Dependencies b4_Dependencies { get; set; }

		public Package(XmlNode node)
		{
			Clear();

			if (node != null) ReadInXmlNodeData(node);
		}
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			_Type = null;
			_Version = null;
			_Architecture = null;
			_ResourceId = null;
			_FileName = null;
			Offset = null;
			Size = null;
			Resources = null;
			b4_Dependencies = null;
		}
		public Package DeepClone()
		{
			var Dup = new Package(null);
			if (Type != null) Dup.Type = (string)_Type.Clone();
			if (_Version != null) Dup.Version = (string)_Version.Clone();
			if (_Architecture != null) Dup.Architecture = (string)_Architecture.Clone();
			if (_ResourceId != null) Dup.ResourceId = (string)_ResourceId.Clone();
			if (_FileName != null) Dup.FileName = (string)_FileName.Clone();
			// Nullable ulong values are copied directly, since they hold no shared state.
			Dup.Offset = Offset;
			Dup.Size = Size;
			if (Resources != null) Dup.Resources = Resources.DeepClone();
			if (b4_Dependencies != null) Dup.b4_Dependencies = b4_Dependencies.DeepClone();
			return Dup;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			if (Type != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Type");
				attr.Value = Type;
				node.Attributes.Append(attr);
			}
			if (Version != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Version");
				attr.Value = Version;
				node.Attributes.Append(attr);
			}
			if (Architecture != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Architecture");
				attr.Value = Architecture;
				node.Attributes.Append(attr);
			}
			if (ResourceId != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("ResourceId");
				attr.Value = ResourceId;
				node.Attributes.Append(attr);
			}
			if (FileName != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("FileName");
				attr.Value = FileName;
				node.Attributes.Append(attr);
			}
			if (Offset != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Offset");
				// A nullable ulong gives its plain decimal text, so 4096 becomes "4096", which
				// ulong.Parse reads back on the next load.
				attr.Value = Offset.ToString();
				node.Attributes.Append(attr);
			}
			if (Size != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Size");
				attr.Value = Size.ToString();
				node.Attributes.Append(attr);
			}
			if (Resources != null)
			{
				var tNode = Resources.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resources", Node_Ns);
				node.AppendChild(tNode);
			}
			if (b4_Dependencies != null)
			{
				// The Dependencies element needs the 2018 bundle namespace. If no definition has
				// its URI, one is added with the prefix b4 and looked up again, so targetNameSpace
				// refers to the new entry.
				var targetNameSpace = NameSpaceDefinitions.FindByUrl(IBundle.Bundle2018.DeclareNameSpace.uri);
				if (targetNameSpace == null)
				{
					NameSpaceDefinitions.AddToList("b4", IBundle.Bundle2018.DeclareNameSpace.uri);
					targetNameSpace = NameSpaceDefinitions.FindByUrl(IBundle.Bundle2018.DeclareNameSpace.uri);
				}
				var tNode = b4_Dependencies.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Dependencies", targetNameSpace);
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
						case "Type":
							{
								Type = attr.Value;
								if (attr.Value.Equals(Type) == false) IsBadEntry = true;
								break;
							}

						case "Version":
							{
								Version = attr.Value;
								if (attr.Value.Equals(Version) == false) IsBadEntry = true;
								break;
							}

						case "Architecture":
							{
								Architecture = attr.Value;
								if (attr.Value.Equals(Architecture) == false) IsBadEntry = true;
								break;
							}

						case "ResourceId":
							{
								ResourceId = attr.Value;
								if (attr.Value.Equals(ResourceId) == false) IsBadEntry = true;
								break;
							}

						case "FileName":
							{
								FileName = attr.Value;
								if (attr.Value.Equals(FileName) == false) IsBadEntry = true;
								break;
							}

						case "Offset":
							{
								try
								{
									// ulong.Parse throws on non-numeric text, a negative number or
									// a value above 18446744073709551615. The catch flags the
									// entry without logging, and Offset stays null.
									ulong val = ulong.Parse(attr.Value);
									Offset = val;
								}
								catch
								{
									IsBadEntry = true;
								}
								break;
							}

						case "Size":
							{
								try
								{
									// Parsed like Offset. A failed parse leaves Size null.
									ulong val = ulong.Parse(attr.Value);
									Size = val;
								}
								catch
								{
									IsBadEntry = true;
								}
								break;
							}

						default:
							{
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

			// Children are read after all attributes, so a fault in one attribute does not stop
			// the children from being parsed.
			foreach (XmlNode subNode in node.ChildNodes)
			{
				try
				{
					// As in the other readers, the child name is matched without its prefix, so a
					// prefixed "b3:Resources" or "b4:Dependencies" is read as well.
					switch (Statics.Trim_NS(subNode.Name))
					{
						case "#comment":
							{
								XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
								break;
							}
						case "Resources":
							{
								// A bad Resources block is logged but still stored here, together
								// with whatever valid Resource entries it kept.
								var temp = new Resources(subNode);
								if (temp.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
								}
								if (Resources == null) Resources = temp;
								else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
								}
								break;
							}
						case "Dependencies":
							{
								// The 2017 package element takes its Dependencies from the 2018
								// bundle types.
								var temp = new IBundle.Bundle2018.Dependencies(subNode);
								if (temp.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
								}
								// Only the first Dependencies child is kept. A later one is
								// reported as too many.
								if (b4_Dependencies == null) b4_Dependencies = temp;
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

			// Runs after both loops, so an Offset or Size that failed to parse is reported here
			// again as missing.
			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
		/// <summary>
		/// Type, Architecture and ResourceId are optional. For example, a Package with only Version
		/// and FileName fails because Offset and Size are null.
		/// </summary>
		private bool VerifyRequirements()
		{
			if (Version == null) return false;
			if (FileName == null) return false;
			if (Offset == null) return false;
			if (Size == null) return false;
			return true;
		}
	}
}
