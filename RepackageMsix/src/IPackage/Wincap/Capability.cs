/*
 * Reads a manifest Capability element into a validated Name plus its child comments, and writes it
 * back as an element. The constructor resets state, then parses attributes and children. Unknown
 * attributes, rejected names, exceptions and a missing Name set IsBadEntry and log an event.
 * CreateNode adds the wincap namespace to the shared NameSpaces collection if it is absent, then
 * builds the element.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Xml;

using RepackageMsix;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;


namespace RepackageMsix.IPackage.Wincap
{
	public class Capability
	{
		/// <summary>
		/// Set by any parse or requirement failure; only Clear resets it.
		/// </summary>
		public bool			IsBadEntry;

		private string _Name;
		public string Name
		{
			get { return _Name; }
			// A non-null value that fails the validator is silently dropped and the old name is
			// kept; null is always accepted so Clear can reset.
			set
			{
				if (value == null || GeneralTypes.Statics.Validate_Capability_Windows_Restricted_Party_String(value))
				{
					_Name = value;
				}
			}
		}

		public List<string> XmlCommentList
		{
			get; set;
		} = new List<string>();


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

		/// <summary>
		/// Copies only Name; comments and IsBadEntry start fresh in the clone.
		/// </summary>
		public Capability DeepClone()
		{
			Capability ret = new Capability(null);

			if(_Name != null)
			{
				ret.Name = (string)this._Name.Clone();
			}

			return ret;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			// Registers the wincap prefix for this URI, then looks it up again so ns holds the
			// stored entry.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode requires = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "Capability", ns.Value);

			// An empty name writes no Name attribute.
			if (Name != null && Name.Length > 0)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("Name");
				attr.Value = Name;
				requires.Attributes.Append(attr);
			}


			if (XmlCommentList != null)
			{		// <! comment !><new line>
				foreach (string s in XmlCommentList)
				{
					XmlComment comment = WriteManifestDoc.CreateComment(s);
					requires.AppendChild(comment);
				}
			}

			return requires;
		}


		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(attr.Name))
					{
						case "Name":
							Name = attr.Value;

							// The setter may have rejected the value, leaving Name unchanged; a
							// mismatch here is how that rejection is detected.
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
					}
				}
				catch (Exception ex)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}

			foreach (XmlNode n in node.ChildNodes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(n.Name))
					{
						// Comments are kept so CreateNode can write them back; other child
						// elements are logged but do not mark the entry bad.
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(n.InnerText));
							break;

						default:
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, n.Name);
							break;
					}
				}
				catch (Exception ex)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		/// <summary>
		/// is all required pieces of data present.
		/// </summary>
		/// <returns>true - all ok, false - required data missing.</returns>
		private bool VerifyRequirements()
		{
			// Null means the attribute was absent or its value was rejected by the setter.
			if (Name == null)
			{
				return false;
			}

			return true;
		}

	}
}
