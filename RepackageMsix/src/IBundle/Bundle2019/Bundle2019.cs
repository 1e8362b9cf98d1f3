/*
 * Models two elements of the 2019 bundle manifest schema, an identity and a package entry, as
 * objects read from an XmlNode and written back into a new XmlDocument. Each constructor calls
 * Clear and then, given a node, walks its attributes and child elements, sending every value
 * through a validating property setter. A rejected, unknown, duplicated or missing value sets
 * IsBadEntry and is logged instead of thrown. Writing goes the other way through CreateNode, which
 * emits only non-null values and registers the 2018 namespace in the shared NameSpaceDefinitions
 * when a package carries dependencies. DeepClone rebuilds an instance through the same setters.
 */
using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Xml; 

namespace RepackageMsix.IBundle.Bundle2019
{
    using IBundle = global::RepackageMsix.IBundle;
	using global::RepackageMsix.IPackage.GeneralTypes;

	/// <summary>
	/// Namespace constants for the 2019 bundle schema; other code finds this schema's entry in a
	/// NameSpaces list by uri.
	/// </summary>
	static public class DeclareNameSpace
	{
		static public string uri = "http://schemas.microsoft.com/appx/2019/bundle";
		/// <summary>
		/// Static field initializers run in textual order, so uri is already set here; moving this
		/// line above uri would run ToUpper on null and fail type initialization.
		/// </summary>
		static public string URI = uri.ToUpper();
		static public string prefix = "b5";
	}
	/// <summary>
	/// Holds the Name, Publisher and Version attributes; all three are required, as
	/// VerifyRequirements checks once reading is done.
	/// </summary>
	public class Identity
	{
		/// <summary>
		/// A summary flag that reading sets on any problem and only Clear resets; the details go to
		/// the event log through the RepackageMsix logging calls.
		/// </summary>
		public bool IsBadEntry = false;
		/// <summary>
		/// Identity reads no child nodes, so its own reader never adds to this list.
		/// </summary>
		public List<string> XmlCommentList { get; set; } = new List<string>();
		//-------- Attributes Type(Restrictions)
		public string _Name = null;
		public string _Publisher = null;
		public string _Version = null;
		/// <summary>
		/// Each setter stores a value only when it is null or passes its Statics validator; a
		/// rejected value is dropped silently and the previous value stays. The public _Name,
		/// _Publisher and _Version fields skip this check when written directly.
		/// </summary>
		public string Name
		{
			get { return _Name; }
			set
			{
				if ((value == null) || Statics.Validate_PackageName_String(value))
				{ _Name = value; }
			}
		}

		public string Publisher
		{
			get { return _Publisher; }
			set
			{
				if ((value == null) || Statics.Validate_Publisher_2010_v2_String(value))
				{ _Publisher = value; }
			}
		}

		public string Version
		{
			get { return _Version; }
			set
			{
				if ((value == null) || Statics.Validate_VersionQuad_String(value))
				{ _Version = value; }
			}
		}

		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		//class with optionalitems
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		public Identity(XmlNode node)
		{
			// Clear runs first so every field starts null; a null node gives an empty Identity,
			// which DeepClone uses as its blank copy.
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
			_Name = null;
			_Publisher = null;
			_Version = null;
		}
		/// <summary>
		/// The copied strings go back through the validating setters, and IsBadEntry and
		/// XmlCommentList start fresh on the copy.
		/// </summary>
		public Identity DeepClone()
		{
			var N = new Identity(null);
			//-------- Attributes Type(Restrictions)
			if (_Name != null) { N.Name = (string)_Name.Clone(); }
			if (_Publisher != null) { N.Publisher = (string)_Publisher.Clone(); }
			if (_Version != null) { N.Version = (string)_Version.Clone(); }
			return N;
		}
		/// <summary>
		/// Builds an element named Node_Name with prefix Node_Ns.Key in namespace Node_Ns.Value;
		/// attributes are unprefixed and written only when set, in Name, Publisher, Version order.
		/// The node is returned unattached for the caller to place.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			System.Xml.XmlNode bpv2019node = null;
			bpv2019node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			//-------- Attributes Type(Restrictions)
			if (Name != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Name"); bpv2019nodeAttribute.Value = Name; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (Publisher != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Publisher"); bpv2019nodeAttribute.Value = Publisher; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (Version != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Version"); bpv2019nodeAttribute.Value = Version; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			return bpv2019node;
		}
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		private void ReadInXmlNodeData(XmlNode node)
		{
			// An exception from one attribute is logged and the loop moves on to the next, so one
			// bad attribute does not stop the rest from being read.
			foreach (XmlAttribute item in node.Attributes)
			{
				try
				{
					// Each known case assigns through the setter and then compares: if the
					// validator rejected the text, the property keeps its old value (null after
					// Clear), Equals fails and the entry is marked bad. Any other name is logged
					// as unknown.
					switch (Statics.Trim_NS(item.Name))
					{
						//-------- Attributes Type(Restrictions)
						case ("Name"): { Name = item.Value; if (!item.Value.Equals(this.Name)) { IsBadEntry = true; } break; }
						case ("Publisher"): { Publisher = item.Value; if (!item.Value.Equals(this.Publisher)) { IsBadEntry = true; } break; }
						case ("Version"): { Version = item.Value; if (!item.Value.Equals(this.Version)) { IsBadEntry = true; } break; }
						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
							break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// This runs after all attributes are read, so a Name that was present but rejected by
			// its validator also counts as missing here.
			if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}
		private bool VerifyRequirements()
		{
			if ((this.Name == null) || (this.Publisher == null) || (this.Version == null))
			{ return false; }
			return true;
		}
	}
	/// <summary>
	/// One package entry in the bundle: Version, FileName, Offset and Size are required, while
	/// Type, Architecture, ResourceId, IsStub and both child elements are optional.
	/// </summary>
	public class Package
	{
		public bool IsBadEntry = false;
		public List<string> XmlCommentList { get; set; } = new List<string>();
		//-------- Attributes Type(Restrictions)
		private string _Type = null;
		private string _Version = null;
		private string _Architecture = null;
		private string _ResourceId = null;
		private string _FileName = null;
		public string Type
		{
			get { return _Type; }
			set
			{
				if ((value == null) || Statics.Validate_PackageType_String(value))
				{ _Type = value; }
			}
		}

		public string Version
		{
			get { return _Version; }
			set
			{
				if ((value == null) || Statics.Validate_VersionQuad_String(value))
				{ _Version = value; }
			}
		}

		public string Architecture
		{
			get { return _Architecture; }
			set
			{
				if ((value == null) || Statics.Validate_ArchitectureUnrestricted_String(value))
				{ _Architecture = value; }
			}
		}

		public string ResourceId
		{
			get { return _ResourceId; }
			set
			{
				if ((value == null) || Statics.Validate_ResouceId_String(value))
				{ _ResourceId = value; }
			}
		}

		public string FileName
		{
			get { return _FileName; }
			set
			{
				if ((value == null) || Statics.Validate_FileName_String(value))
				{ _FileName = value; }
			}
		}

		/// <summary>
		/// Null means the attribute was absent; these values are checked only by parsing, with no
		/// further range rules.
		/// </summary>
		public ulong? Offset { get; set; } = null;
		public ulong? Size { get; set; } = null;
		public bool? IsStub { get; set; } = null;

		//-------- Elements
		public IBundle.Bundle2019.Resources Resources { get; set; } = null;
		/// <summary>
		/// A child element from the 2018 schema, read and written under that schema's namespace
		/// even inside a 2019 package.
		/// </summary>
		public IBundle.Bundle2018.Dependencies b4_Dependencies { get; set; } = null;
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		//class with optionalitems
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		public Package(XmlNode node)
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
			_Type = null;
			_Version = null;
			_Architecture = null;
			_ResourceId = null;
			_FileName = null;
			Offset = null;
			Size = null;
			IsStub = null;
			this.Resources = null;
			b4_Dependencies = null;
		}
		/// <summary>
		/// Strings go back through the setters, the nullable value attributes are copied as they
		/// are, and child elements are cloned through their own DeepClone.
		/// </summary>
		public Package DeepClone()
		{
			var N = new Package(null);
			//-------- Attributes Type(Restrictions)
			if (Type != null) { N.Type = (string)_Type.Clone(); }
			if (_Version != null) { N.Version = (string)_Version.Clone(); }
			if (_Architecture != null) { N.Architecture = (string)_Architecture.Clone(); }
			if (_ResourceId != null) { N.ResourceId = (string)_ResourceId.Clone(); }
			if (_FileName != null) { N.FileName = (string)_FileName.Clone(); }
			N.Offset = Offset;
			N.Size = Size;
			N.IsStub = IsStub;
			//-------- Elements
			if (this.Resources != null) { N.Resources = this.Resources.DeepClone(); }
			if (b4_Dependencies != null) { N.b4_Dependencies = b4_Dependencies.DeepClone(); }
			return N;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			System.Xml.XmlNode bpv2019node = null;
			bpv2019node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			//-------- Attributes Type(Restrictions)
			if (Type != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Type"); bpv2019nodeAttribute.Value = Type; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (Version != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Version"); bpv2019nodeAttribute.Value = Version; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (Architecture != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Architecture"); bpv2019nodeAttribute.Value = Architecture; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (ResourceId != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("ResourceId"); bpv2019nodeAttribute.Value = ResourceId; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (FileName != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("FileName"); bpv2019nodeAttribute.Value = FileName; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			// ulong ToString writes plain decimal digits, which ulong.Parse reads back, so for
			// example an Offset of 4096 is written as "4096" and read as 4096.
			if (Offset != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Offset"); bpv2019nodeAttribute.Value = Offset.ToString(); bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			if (Size != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("Size"); bpv2019nodeAttribute.Value = Size.ToString(); bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			// The value is written as "true" or "false". bool.Parse reads these back regardless of
			// letter case.
			if (IsStub != null) { XmlAttribute bpv2019nodeAttribute = WriteManifestDoc.CreateAttribute("IsStub"); bpv2019nodeAttribute.Value = IsStub.Value ? "true" : "false"; bpv2019node.Attributes.Append(bpv2019nodeAttribute); }
			//-------- Elements
			if (this.Resources != null) { System.Xml.XmlNode n = this.Resources.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resources", Node_Ns); bpv2019node.AppendChild(n); }
			if (b4_Dependencies != null)
			{
				//Create extra Namespace if not exist
				var foundns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
				// Registering b4 changes the shared NameSpaceDefinitions, so the list collects
				// every namespace used while nodes are built; if the URL is already listed, its
				// existing prefix is reused.
				if (foundns == null)
				{
					NameSpaceDefinitions.AddToList("b4", global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
					foundns = NameSpaceDefinitions.FindByUrl(global::RepackageMsix.IBundle.Bundle2018.DeclareNameSpace.uri);
				}
				//Create extra Node
				System.Xml.XmlNode n = this.b4_Dependencies.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Dependencies", foundns);
				bpv2019node.AppendChild(n);
			}
			return bpv2019node;
		}
		// ////////////////////////////////  ////////////////////////////////  ////////////////////////////////
		private void ReadInXmlNodeData(XmlNode node)
		{
			//-------- Attributes Type(Restrictions)
			foreach (XmlAttribute item in node.Attributes)
			{
				try
				{
					switch (Statics.Trim_NS(item.Name))
					{
						case ("Type"): { Type = item.Value; if (!item.Value.Equals(this.Type)) { IsBadEntry = true; } break; }
						case ("Version"): { Version = item.Value; if (!item.Value.Equals(this.Version)) { IsBadEntry = true; } break; }
						case ("Architecture"): { Architecture = item.Value; if (!item.Value.Equals(this.Architecture)) { IsBadEntry = true; } break; }
						case ("ResourceId"): { ResourceId = item.Value; if (!item.Value.Equals(this.ResourceId)) { IsBadEntry = true; } break; }
						case ("FileName"): { FileName = item.Value; if (!item.Value.Equals(this.FileName)) { IsBadEntry = true; } break; }
						// ulong.Parse throws on empty, negative, non-numeric or over-large text;
						// the inner catch marks the entry bad and leaves Offset null, so
						// VerifyRequirements fails as well.
						case ("Offset"): { try { ulong temp = ulong.Parse(item.Value); Offset = temp; } catch { IsBadEntry = true; break; } break; }
						case ("Size"): { try { ulong temp = ulong.Parse(item.Value); Size = temp; } catch { IsBadEntry = true; break; } break; }
						// bool.Parse accepts only true or false text, so a value such as "1" or
						// "yes" throws and marks the entry bad.
						case ("IsStub"): { try { bool temp = bool.Parse(item.Value); IsStub = temp; } catch { IsBadEntry = true; break; } break; }
						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(item.Name, item.Value, node.Name);
							break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			//-------- Elements
			foreach (XmlNode item in node.ChildNodes)
			{
				try
				{
					// Children are matched on their full qualified name, so Resources is accepted
					// bare or with the b5 prefix, Dependencies only with the literal b4 prefix,
					// and XML comments are kept in XmlCommentList.
					switch (item.Name)
					{
						case ("#comment"): { XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(item.InnerText)); break; }
						case ("Resources"):
						case ("b5:Resources"):
							{
								var X = new IBundle.Bundle2019.Resources(item);
								// A child that reads as bad marks this package bad but is still
								// stored; only a second occurrence is thrown away, with a Too many
								// entries log.
								if (X.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml); }
								if (this.Resources == null) { this.Resources = X; break; }
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", item.Name); break; }
							}
						case ("b4:Dependencies"):
							{
								var X = new IBundle.Bundle2018.Dependencies(item);
								if (X.IsBadEntry) { this.IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, item.Name, item.InnerXml); }
								if (this.b4_Dependencies == null) { this.b4_Dependencies = X; break; }
								else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", item.Name); break; }
							}
						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, item.Name);
							break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// A package without Offset or Size fails here even when every other attribute parsed
			// cleanly.
			if (!VerifyRequirements()) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}
		private bool VerifyRequirements()
		{
			if ((this.Version == null) || (this.FileName == null) || (this.Offset == null) || (this.Size == null))
			{ return false; }
			return true;
		}
	}
}
