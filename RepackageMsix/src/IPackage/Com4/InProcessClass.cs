/*
 * Holds one in-process COM class entry from a com4 manifest: a GUID Id, an optional display name,
 * a Virtualization value and any XML comments inside it. Reading happens in the constructor:
 * attributes first, then comment children, then a check that Id is present. Each problem is logged
 * and recorded in IsBadEntry. CreateNode writes the element under an element name the caller
 * passes. The two CLSID queries compare Id with a given CLSID, ignoring case.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;


namespace RepackageMsix.IPackage.Com4
{
	public class InProcessClass
	{
		public bool IsBadEntry = false;
		public List<string> XmlCommentList { get; set; } = new List<string>();


		private string _Id;
		public string Id
		{
			get { return _Id; }
			set 
			{
				// A rejected value leaves the previous Id in place, and the read-back in
				// ReadInXmlNodeData uses this to spot rejections.
				if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
					this._Id = value;
			}
		}

		private string _DisplayName;
		public string DisplayName
		{
			get { return _DisplayName; }
			set 
			{
				// Trimming comes before validation and whitespace-only input becomes null, so a
				// name of only spaces clears the property.
				var ns = value;
				if (ns != null)
				{
					ns = ns.Trim();
					if (ns.Length == 0)
						ns = null;
				}

				if (ns == null || GeneralTypes.Statics.Validate_DisplayName_String(ns))
					this._DisplayName = ns;
			}
		}

		private string _Virtualization;
		public string Virtualization
		{
			get { return _Virtualization; }
			set 
			{
				// Same keep-previous-value rule as Id, using the Virtualization validator.
				if (value == null || Statics.Validate_Virtualization_String(value))
					this._Virtualization = value;
			}
		}

		
		/// <summary>
		/// Passing null gives an empty instance, which is how DeepClone starts.
		/// </summary>
		public InProcessClass(XmlNode node)
		{
			Clear();
			if (node != null)
				ReadInXmlNodeData(node);
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			Id = null;
			DisplayName = null;
			Virtualization = null;
		}


		/// <summary>
		/// Values are copied through the setters, so they are validated again. Comments and
		/// IsBadEntry are left in their cleared state.
		/// </summary>
		public InProcessClass DeepClone()
		{
			var ns = new InProcessClass(null);

			if (_Id != null)
				ns.Id = (string)_Id.Clone();
			if (_DisplayName != null)
				ns.DisplayName = (string)_DisplayName.Clone();
			if (_Virtualization != null)
				ns.Virtualization = (string)_Virtualization.Clone();

			return ns;
		}



		/// <summary>
		/// The element name comes from the caller rather than being fixed here.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
		{
			// get namespace

			var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// If the com4 namespace URI is not registered yet, it is added under the prefix com4
			// and looked up again.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, NodeName, ns.Value);

			if (this.Id != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Id");
				attrFullManifest.Value = this.Id;
				node.Attributes.Append(attrFullManifest);
			}
			if (this.DisplayName != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("DisplayName");
				attrFullManifest.Value = this.DisplayName;
				node.Attributes.Append(attrFullManifest);
			}
			if (this.Virtualization != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Virtualization");
				attrFullManifest.Value = this.Virtualization;
				node.Attributes.Append(attrFullManifest);
			}

			// Comments are written after the attributes and are the element's only children.
			if (XmlCommentList != null)
			{
				foreach (var cmt in XmlCommentList)
				{
					var childNode = WriteManifestDoc.CreateComment(cmt);
					node.AppendChild(childNode);
				}
			}

			return node;
		}



		/// <summary>
		/// Both CLSID queries lowercase each side before comparing, so an Id of "{AB}" matches
		/// "{ab}".
		/// </summary>
		public bool HasClsidReference(string clsid)
		{
			if (Id.ToLower().Equals(clsid.ToLower()))
				return true;
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			if (Id.ToLower().Equals(clsid.ToLower()))
				return true;
			return false;
		}



		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
					{
						case ("Id"):
							{
								// Reading the property back reveals a rejection, because a refused
								// Id stays null and no longer equals the attribute text.
								Id = attribute.Value;
								if (!attribute.Value.Equals(Id))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}

						case ("DisplayName"):
							{
								DisplayName = attribute.Value;
								// DisplayName reads back in its trimmed form, so surrounding
								// spaces in the attribute also fail this comparison and flag the
								// entry.
								if (!attribute.Value.Equals(DisplayName))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}

						case ("Virtualization"):
							{
								Virtualization = attribute.Value;
								if (!attribute.Value.Equals(Virtualization))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}


						// Any attribute besides the three known ones flags the entry.
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attribute.Name, attribute.Value, node.Name);
								break;
							}
					}
				}
				catch (Exception err)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
				}
			}


			foreach (XmlNode childNode in node.ChildNodes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(childNode.Name))
					{
						case ("#comment"):
							{
								XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));
								break;
							}

						// An unknown child element is logged but does not flag the entry.
						default:
							{
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childNode.Name);
								break;
							}
					}
				}
				catch (Exception err)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(err, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		/// <summary>
		/// Only Id is required; DisplayName and Virtualization may be missing.
		/// </summary>
		private bool VerifyRequirements()
		{
			if (this.Id == null)
				return false;

			return true;
		}
	}
}
