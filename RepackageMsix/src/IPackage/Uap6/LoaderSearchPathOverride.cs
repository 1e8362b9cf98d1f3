/*
 * Models a uap6 LoaderSearchPathOverride element and its LoaderSearchPathEntry children, each of
 * which carries one FolderPath. Reading the override builds one LoaderSearchPathEntry per matching
 * child and keeps at most five. The override is marked bad if any entry is bad, the limit is
 * passed, or anything unknown turns up. Writing emits the override, then each kept entry's own
 * element, then the saved comments, all under the uap6 namespace taken from or added to the shared
 * NameSpaceDefinitions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.Statics;
using RepackageMsix.IPackage.GeneralTypes;

namespace RepackageMsix.IPackage.Uap6
{
    using IPackage = global::RepackageMsix.IPackage;
	public class LoaderSearchPathOverride
	{
		public bool IsBadEntry = false;

		public List<string> XmlCommentList { get; set; } = new List<string>();
		/// <summary>
		/// Holds the parsed entries in document order; ReadInXmlNodeData stops adding once five are
		/// held.
		/// </summary>
		public List<IPackage.Uap6.LoaderSearchPathEntry> LoaderSearchPathEntryList { get; set; } = new List<IPackage.Uap6.LoaderSearchPathEntry>(); // max instances: 5


		public LoaderSearchPathOverride(XmlNode node)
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
		}

		public LoaderSearchPathOverride DeepClone()
		{
			LoaderSearchPathOverride rv = new LoaderSearchPathOverride(null);

			// Each entry is cloned on its own, so the two lists share no entry objects.
			foreach (IPackage.Uap6.LoaderSearchPathEntry item in LoaderSearchPathEntryList)
			{
				rv.LoaderSearchPathEntryList.Add(item.DeepClone());
			}
			return rv;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "LoaderSearchPathOverride", ns1.Value);

			// Entries are written before comments, so the comments end up after the last entry
			// element.
			if (LoaderSearchPathEntryList != null)
			{
				foreach (IPackage.Uap6.LoaderSearchPathEntry item in LoaderSearchPathEntryList)
				{
					XmlNode sub = item.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					newNode.AppendChild(sub);
				}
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
					// This element takes no attributes, so every one is logged as unknown and
					// flags the entry.
					switch (attr.Name.Trim_NS())
					{
						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
						break;
					} // node name switch
				}
				catch (Exception x)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			} // foreach (XmlNode attr in node.Attribute)

			foreach (XmlNode child in node.ChildNodes)
			{
				try
				{
					switch (child.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
						break;

						case "LoaderSearchPathEntry":
							LoaderSearchPathEntry newLoaderSearchPathEntry = new LoaderSearchPathEntry(child);
							// A bad entry is still kept if there is room; it only marks the
							// override bad.
							if (newLoaderSearchPathEntry.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, child.InnerText);
							}
							// Caps the list at five: with five held, a sixth entry finds Count()
							// at 5, so it is dropped and logged as too many; if that sixth entry
							// was also bad, it is logged twice.
							if (LoaderSearchPathEntryList.Count() < 5)
							{
								LoaderSearchPathEntryList.Add(newLoaderSearchPathEntry);
							}
							else
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, child.Name, "Too many entries.");
							}
						break;

						default:
							IsBadEntry = true;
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


		/// <summary>
		/// No requirement is checked, so the override passes here even with zero entries.
		/// </summary>
		private bool VerifyRequirements()
		{
			return true;
		}


	}

	/// <summary>
	/// Models one LoaderSearchPathEntry element, whose only attribute, FolderPath, is required.
	/// </summary>
	public class LoaderSearchPathEntry
	{
		public bool IsBadEntry = false;
		private string _FolderPath;
		public string FolderPath
		{
			get { return _FolderPath; }
			set
			{
				// Null is always stored; other text only if
				// GeneralTypes.Statics.Validate_FileNameOrEmpty_String accepts it, otherwise the
				// previous FolderPath stays.
				if (value == null || IPackage.GeneralTypes.Statics.Validate_FileNameOrEmpty_String(value)) _FolderPath = value;
			}
		}

		public List<string> XmlCommentList { get; set; } = new List<string>();

		public LoaderSearchPathEntry(XmlNode node)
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

			FolderPath = null;
		}


		public LoaderSearchPathEntry DeepClone()
		{
			// Only FolderPath is copied; the copy's flag and comments come from Clear.
			LoaderSearchPathEntry rv = new LoaderSearchPathEntry(null);
			if (_FolderPath != null) rv.FolderPath = (string)_FolderPath.Clone();
			return rv;
		}


		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns1 == null)
			{
				NameSpaceDefinitions.AddToList(DeclareNameSpace.prefix, DeclareNameSpace.uri);
				ns1 = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode newNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns1.Key, "LoaderSearchPathEntry", ns1.Value);

			// Unlike the Name attributes in the other elements, any non-null FolderPath is
			// written, so an empty string still yields the attribute.
			if (FolderPath != null)
			{
				XmlAttribute attr = WriteManifestDoc.CreateAttribute("FolderPath");
				attr.Value = FolderPath;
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
						case "FolderPath": FolderPath = attr.Value;
							// A refused value leaves FolderPath unchanged, so the comparison with
							// the raw text flags it.
							if (!attr.Value.Equals(FolderPath))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							}
						break;

						default:
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
						break;
					} // node name switch
				}
				catch (Exception x)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(x, node.Name);
				}
			} // foreach (XmlNode attr in node.Attribute)

			foreach (XmlNode child in node.ChildNodes)
			{
				try
				{
					// Matched on the raw child name, without Trim_NS; any child other than a
					// comment is unknown and flags the entry.
					switch (child.Name)
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(child.InnerText));
						break;

						default:
							IsBadEntry = true;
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
			// FolderPath must be present; an empty string still passes this check.
			if (FolderPath == null) return false;

			return true;
		}


	}


}
