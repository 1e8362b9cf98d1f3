/*
 * Models a uap4 KindMap element as an ordered list of Kind children plus its own XML comments.
 * Reading accepts only Kind children and comments and rejects every attribute. A Kind is added
 * only when it parsed cleanly and fewer than 100 are already held. Writing creates the KindMap
 * element in the uap4 namespace, appends each Kind's node in list order, then appends the saved
 * comments, so comments end up after the Kind elements. DeepClone copies each Kind through its own
 * DeepClone, but not this map's comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class KindMap
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		public List<Kind> KindList { get; set; } = new List<Kind>();

		// No unique key.

		public KindMap(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			KindList.Clear();
		}

		public KindMap DeepClone()
		{
			KindMap ret = new KindMap(null);

			foreach (Kind i in KindList)
				ret.KindList.Add(i.DeepClone());

			return ret;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "KindMap", ns.Value);


			foreach (Kind i in KindList)
			{
				// Each Kind gets the same NameSpaceDefinitions, so a namespace registered by one
				// child is found by the next.
				XmlNode inode = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				node.AppendChild(inode);
			}


			if (XmlCommentList != null)
			{
				foreach (string comment in XmlCommentList)
				{
					XmlComment XComment = WriteManifestDoc.CreateComment(comment);
					node.AppendChild(XComment);
				}
			}


			return node;
		}

		private void ReadInXmlNodeData(XmlNode node)
		{

			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (attr.Name)
					{
						// The element defines no attributes, so any attribute present flags the
						// entry.
						default:
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attr.Name, attr.Value);
							break;
					}
				}
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
			}


			foreach (XmlNode cNode in node.ChildNodes)
			{
				try
				{
					switch (cNode.Name.Trim_NS())
					{
						case "#comment":
							XmlCommentList.Add(StaticClass.FormatComment(cNode.InnerText));
							break;

						case "Kind":
							// A flagged Kind is dropped and also flags this map, so a single bad
							// child marks the parent bad.
							Kind i = new Kind(cNode);
							if (i.IsBadEntry)
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cNode.Name, cNode.InnerXml); }
							else
                            {
								// The count is checked before adding, so the list stops at 100.
								// The 101st clean Kind is rejected, flagged and logged as too many
								// entries.
								if (KindList.Count() < 100)
									KindList.Add(i);
								else
									{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", cNode.Name); }
							}
							break;

						default:
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, cNode.Name);
							break;
					}
				}
				catch (System.Exception ex)
				{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Exception(ex, node.Name); }
			}


			if (!VerifyRequirements())
			{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText); }
		}

		private bool VerifyRequirements()
		{
			// An empty list passes. The limit can only fail if more than 100 were placed in
			// KindList directly, because reading stops at 100.
			if (KindList.Count > 100)
				return false;

			return true;
		}
	}
}
