using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
	/// <summary>
	/// One programmatic identifier entry, which names a CLSID by reference and may carry a current
	/// version.
	/// </summary>
	public class ProgId
	{
		// Esrtandard site element
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();
		// attributes
		private string _Id;
		private string _Clsid;
		private string _CurrentVersion;


		public string Id
		{
			get { return _Id; }
			set { if (value is null || GeneralTypes.Statics.Validate_ProgId_String(value)) _Id = value; }
		}
		public string Clsid
		{
			get { return _Clsid; }
			set { if (value is null || GeneralTypes.Statics.Validate_GUID_String(value)) _Clsid = value; }
		}
		public string CurrentVersion
		{
			get { return _CurrentVersion; }
			// CurrentVersion is checked with the same rule as a ProgId, since it names another
			// ProgId.
			set { if (value is null || GeneralTypes.Statics.Validate_ProgId_String(value)) _CurrentVersion = value; }
		}
		// attributes - done


		public ProgId(XmlNode node)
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

			Id = null;
			Clsid = null;
			CurrentVersion = null;
		}

		public ProgId DeepClone()
		{
			var NewObj = new ProgId(null);
			if (_Id != null) NewObj.Id = (string)_Id.Clone();
			if (_Clsid != null) NewObj.Clsid = (string)_Clsid.Clone();
			if (_CurrentVersion != null) NewObj.CurrentVersion = (string)_CurrentVersion.Clone();
			return NewObj;
		}

		//	A Clsid can not be defined inside a ProgId element, only referenced.
		public bool HasClsidReference(string clsid)
		{
			if (Clsid != null && clsid != null && Clsid.ToLower().Equals(clsid.ToLower()))
			{
				return true;
			}
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			return false;
		}

		public bool HasFilePathDefinition(string clsid)
		{
			return false;
		}

		public bool HasProgIdDefinition(string progid)
		{
			if (Id != null && progid != null && Id.Equals(progid,StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}
			return false;
		}

		// Depends upon the very well documented use case that the WriteManifestDoc, NameSpaces, and NamesSpace objects already exist.
		// The Node_Ns already exists inside of NameSpaceDefinitions. THIS is how the element is attached to a proper prefix. One for
		// the application, one for com, one for uap, uap10, etc.
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, NameSpace Node_Ns)
		{
			var Node_NsCom = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// The com prefix is registered if missing, but the element itself is created under the
			// caller's Node_Ns.
			if (Node_NsCom is null) { NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri); _ = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

			var progIdNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, "ProgId", Node_Ns.Value);

			if (Id != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Id");
				attrib.Value = Id;
				_ = progIdNode.Attributes.Append(attrib);
			}
			if (Clsid != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Clsid");
				attrib.Value = Clsid;
				_ = progIdNode.Attributes.Append(attrib);
			}
			if (CurrentVersion != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("CurrentVersion");
				attrib.Value = CurrentVersion;
				_ = progIdNode.Attributes.Append(attrib);
			}

			if (XmlCommentList != null)
			{
				foreach (var item in XmlCommentList)
				{
					var comment = WriteManifestDoc.CreateComment(item);
					_ = progIdNode.AppendChild(comment);
				}
			}
			return progIdNode;
		}


		// INTERNAL - PARSE - Create the object. If element is missing create defaults.
		private void ReadInXmlNodeData(XmlNode node) // Classes are completely manual driven.
		{
			foreach (XmlAttribute attra in node.Attributes) // If any element attribute's prefix is unknown, it is because namespace was not declared, and this is inside wrong XmlElement.
			{
				try
				{
					switch (attra.Name.Trim_NS())
					{
						case "Id": Id = attra.Value; if (!attra.Value.Equals(Id)) IsBadEntry = true; break;
						case "Clsid": Clsid = attra.Value; if (!attra.Value.Equals(Clsid)) IsBadEntry = true; break;
						case "CurrentVersion": CurrentVersion = attra.Value; if (!attra.Value.Equals(CurrentVersion)) IsBadEntry = true; break;
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attra.Name, attra.Value, node.Name);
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

			foreach (XmlNode childnode in node.ChildNodes)
			{
				try
				{
					// Compared without stripping a prefix; any non-comment child marks the entry
					// bad and is dropped.
					if (childnode.Name == "#comment") XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText));
					else { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); }
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		// INTERNAL - PARSE - Verify requirements are met. DO NOT FIX HERE.
		private bool VerifyRequirements() // Must call here if remove wrong entry.
		{
			if (Id == null) return false; // Require a Progid element to function since it is the sole reason to create this Com Structure, other than to create a 'file extension' PRocess.
			// Id passed this check in the setter; it is repeated so the requirement holds even if
			// Id is set another way.
			if (!GeneralTypes.Statics.Validate_ProgId_String(Id)) return false;
			return true;
		}
	}
}
