/*
 * Models a uap6 LocalExperiencePack element whose only attribute, Language, is required. The
 * constructor clears and then reads the node, flagging IsBadEntry and logging unknown attributes
 * or children, a refused Language and a missing one. CreateNode writes the element and its saved
 * comments back under the uap6 namespace. It answers false to both CLSID queries, so
 * ApplicationExtension's CLSID checks rest only on its other child.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap6
{
	public class LocalExperiencePack
	{
		public bool IsBadEntry = false;
		private string _Language;
		public string Language
		{
			get { return _Language; }
			// Null is always stored; other text only if Validate_NonEmpty_String accepts it,
			// otherwise the old value stays.
			set { if (value == null || global::RepackageMsix.IPackage.GeneralTypes.Statics.Validate_NonEmpty_String(value)) _Language = value; }
		}

		public List<string> XmlCommentList { get; set; } = new List<string>();


		public LocalExperiencePack(XmlNode node)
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

			Language = null;
		}

		public LocalExperiencePack DeepClone()
		{
			// Only Language is copied; the comments and the flag start from Clear.
			LocalExperiencePack rv = new LocalExperiencePack(null);
			if (_Language != null)
			{
				rv.Language = (string)_Language.Clone();
			}
			return rv;
		}

		/// <summary>
		/// Holds no CLSID, so this method and HasClsidDefinition return false for any input.
		/// </summary>
		public bool HasClsidReference(string clsid)
		{
			return false;
		}

		public bool HasClsidDefinition(string clsid)
		{
			return false;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "LocalExperiencePack", ns1.Value);

			// A non-null Language is always written, even if empty.
			if (Language != null)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("Language");
				attr.Value = Language;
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
						case "Language": Language = attr.Value;
							// A refused value leaves Language as before, so it no longer equals
							// the raw text and the entry is flagged.
							if (!attr.Value.Equals(Language))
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
				catch (Exception x)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			}

			foreach (XmlNode child in node.ChildNodes)
			{
				try
				{
					// Switches on the raw child name; any non-comment child flags the entry.
					switch (child.Name)
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
						break;

						default: IsBadEntry = true;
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
			// Language is required after reading.
			if (Language == null)
			{
				return false;
			}
			return true;
		}


	}
}
