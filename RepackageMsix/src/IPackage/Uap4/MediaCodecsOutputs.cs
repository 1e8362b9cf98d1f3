/*
 * Models a uap4 OutputTypes element as a list of MediaCodecsOutput entries, one per OutputType
 * child, holding between 1 and 1000 of them. Reading rejects every attribute, keeps comments,
 * drops and flags any OutputType that parsed as bad, and stops adding once 1000 entries are held.
 * Writing creates the OutputTypes element in uap4, appends each entry's node in order, then
 * appends the saved comments. DeepClone and the CLSID queries walk the list and delegate to each
 * entry. DeepClone does not copy the comments.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class MediaCodecsOutputs
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		public List<MediaCodecsOutput> OutputTypeList { get; set; } = new List<MediaCodecsOutput>();

		// No unique key.


		public MediaCodecsOutputs(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}


		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			OutputTypeList.Clear();
		}


		public MediaCodecsOutputs DeepClone()
		{
			MediaCodecsOutputs ret = new MediaCodecsOutputs(null);

			foreach (var cond in OutputTypeList)
				ret.OutputTypeList.Add(cond.DeepClone());

			return ret;
		}


		public bool HasClsidReference(string clsid)
		{
			// Returns true at the first entry that matches. An empty list gives false.
			foreach (var cond in OutputTypeList)
				if (cond.HasClsidReference(clsid))
					return true;

			return false;
		}


		public bool HasClsidDefinition(string clsid)
		{
			foreach (var cond in OutputTypeList)
				if (cond.HasClsidReference(clsid))
					return true;

			return false;
		}


		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "OutputTypes", ns.Value);


			if (OutputTypeList != null)
			{	
				foreach (var i in OutputTypeList)
				{
					// Each entry gets the same NameSpaceDefinitions, so namespaces registered
					// while writing one entry are reused by the rest.
					XmlNode dnode = i.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					node.AppendChild(dnode);
				}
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
						default:
							IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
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

						case "OutputType":
							MediaCodecsOutput i = new MediaCodecsOutput(cNode);

							// A bad OutputType flags this list and is left out, so a list whose
							// children are all bad ends up empty. The count is checked before
							// adding, so the 1001st clean entry is rejected and logged as too
							// many.
							if (i.IsBadEntry == true)
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cNode.Name, cNode.InnerXml); }

							else if (OutputTypeList.Count < 1000)		// Max of 1000 
								OutputTypeList.Add(i);

							else
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", cNode.Name); }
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
			// An OutputTypes element with no accepted OutputType fails here, e.g. an empty element
			// or one whose only child was bad.
			if (OutputTypeList.Count < 1 || OutputTypeList.Count > 1000)
				return false;

			return true;
		}

	}
}
