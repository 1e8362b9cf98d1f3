/*
 * Holds an in-process COM class reference from a com4 manifest: a GUID Id, a Virtualization value
 * and any XML comments inside it. The constructor parses the given node, flags IsBadEntry and logs
 * an event for unknown attributes, rejected values and exceptions. DeepClone copies Id and
 * Virtualization into an empty instance. CreateNode writes the element in the com4 namespace under
 * the caller's element name, and HasClsidReference matches Id against a CLSID, ignoring case.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;


namespace RepackageMsix.IPackage.Com4
{
	public class InProcessClassReference
	{
		public bool IsBadEntry = false;
		public List<string> XmlCommentList { get; set; } = new List<string>();


		private string _Id;
		public string Id
		{
			get { return _Id; }
			set 
			{
				// A value rejected by the GUID validator is ignored, leaving Id as it was.
				if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
					this._Id = value;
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
		/// A null node gives the empty instance that DeepClone starts from.
		/// </summary>
		public InProcessClassReference(XmlNode node)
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
			Virtualization = null;
		}


		/// <summary>
		/// Values pass back through the validating setters. Comments and IsBadEntry are not copied.
		/// </summary>
		public InProcessClassReference DeepClone()
		{
			var ns = new InProcessClassReference(null);

			if (_Id != null)
				ns.Id = (string)_Id.Clone();
			if (_Virtualization != null)
				ns.Virtualization = (string)_Virtualization.Clone();

			return ns;
		}




		/// <summary>
		/// The caller supplies the element name, and the shared namespace table may gain a com4
		/// entry here.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string NodeName)
		{
			// get namespace

			var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// Registers the com4 prefix for the namespace URI on first use, then looks it up again
			// so ns is set.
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
			if (this.Virtualization != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Virtualization");
				attrFullManifest.Value = this.Virtualization;
				node.Attributes.Append(attrFullManifest);
			}

			// Saved comments become the element's only children.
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
		/// Both sides are lowercased before comparing, so "{AB}" and "{ab}" match.
		/// </summary>
		public bool HasClsidReference(string clsid)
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
								// A rejected Id or Virtualization leaves the property different
								// from the attribute text, and that difference flags the entry.
								Id = attribute.Value;
								if (!attribute.Value.Equals(Id))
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


						// Any attribute other than Id and Virtualization flags the entry.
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

						// An unknown child element is logged only; IsBadEntry is unchanged.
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
		/// No attribute is required here, so this check always passes and a reference without an Id
		/// is still accepted.
		/// </summary>
		private bool VerifyRequirements()
		{
			return true;
		}
	}
}
