/*
 * Holds one com4 ImplementedCategory element, whose only attribute is an Id that must pass the
 * GUID validator. The constructor parses the node when one is given. It records XML comments and
 * sets IsBadEntry for unknown attributes, a rejected value, an exception or a missing Id.
 * CreateNode writes the Id and the saved comments back into a com4-namespaced element.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;


namespace RepackageMsix.IPackage.Com4
{
	public class ImplementedCategory
	{
		public bool IsBadEntry = false;
		public List<string> XmlCommentList { get; set; } = new List<string>();


		private string _Id;
		public string Id
		{
			get { return _Id; }
			set 
			{
				// A value the validator rejects is dropped and Id keeps its previous value, which
				// is null after Clear.
				if (value == null || GeneralTypes.Statics.Validate_GUID_String(value))
					this._Id = value;
			}
		}




		public ImplementedCategory(XmlNode node)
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
		}


		/// <summary>
		/// The clone copies only Id, through the validating setter; comments are not copied.
		/// </summary>
		public ImplementedCategory DeepClone()
		{
			var ns = new ImplementedCategory(null);

			if (_Id != null)
				ns.Id = (string)_Id.Clone();

			return ns;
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
								Id = attribute.Value;
								// Comparing the attribute text with the property read back detects
								// a rejected Id, because a rejection leaves Id null.
								if (!attribute.Value.Equals(Id))
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attribute.Name, attribute.Value);
								}
								break;
							}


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
						// Comments are the only expected child content. Any other child is logged
						// but does not mark the entry bad.
						case ("#comment"):
							{
								XmlCommentList.Add(StaticClass.FormatComment(childNode.InnerText));
							}
							break;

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
		/// An Id is required, so an element without one, or with one the validator refused, is
		/// marked bad.
		/// </summary>
		private bool VerifyRequirements()
		{
			if (this.Id == null)
				return false;

			return true;
		}



		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// get namespace

			var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// Registers the com4 prefix for the namespace URI on first use, then looks it up
			// again.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ImplementedCategory", ns.Value);

			// When Id is absent, no attribute is written.
			if (this.Id != null)
			{
				var attrFullManifest = WriteManifestDoc.CreateAttribute("Id");
				attrFullManifest.Value = this.Id;
				node.Attributes.Append(attrFullManifest);
			}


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
	}
}
