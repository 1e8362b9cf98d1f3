/*
 * Models a uap4 MediaCodec element that must contain one MediaEncodingProperties child, and passes
 * CLSID queries on to that child. Reading rejects all attributes and any child other than comments
 * and MediaEncodingProperties. A child that parses as bad is dropped and flags this codec, and a
 * missing child fails the final requirements check. Writing emits the child element first and the
 * saved comments after it. DeepClone copies only the child element, not the comments.
 */
using System.Collections.Generic;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Uap4
{
	public class MediaCodec
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		public MediaEncodingProperties MediaEncodingPropertiesElement { get; set; }

		// No unique key.


		public MediaCodec(XmlNode node)
		{
			Clear();

			if (node != null)
				ReadInXmlNodeData(node);
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			MediaEncodingPropertiesElement = null;
		}


		public MediaCodec DeepClone()
		{
			MediaCodec ret = new MediaCodec(null);

			if (MediaEncodingPropertiesElement != null)
				ret.MediaEncodingPropertiesElement = MediaEncodingPropertiesElement.DeepClone();

			return ret;
		}


		public bool HasClsidReference(string clsid)
		{
			// Without a child element there is nothing to hold a CLSID, so the answer is false.
			if (MediaEncodingPropertiesElement != null)
				if (MediaEncodingPropertiesElement.HasClsidReference(clsid))
					return true;

			return false;
		}


		public bool HasClsidDefinition(string clsid)
		{
			if (MediaEncodingPropertiesElement != null)
				if (MediaEncodingPropertiesElement.HasClsidDefinition(clsid))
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

			XmlNode node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "MediaCodec", ns.Value);


			if (MediaEncodingPropertiesElement != null)
			{
				// The child receives the same NameSpaceDefinitions, so any namespace it needs is
				// registered into the shared set.
				XmlNode h = MediaEncodingPropertiesElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				node.AppendChild(h);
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

						case "MediaEncodingProperties":
							// A second MediaEncodingProperties child replaces the first, because
							// only one reference is kept.
							MediaEncodingProperties i = new MediaEncodingProperties(cNode);
							if (i.IsBadEntry)
							{ IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, cNode.Name, cNode.InnerXml); }
							else
								MediaEncodingPropertiesElement = i;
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
			// This also fails when the only child was dropped as bad, so that case is logged
			// twice: once as a bad value and once as missing requirements.
			if (MediaEncodingPropertiesElement == null)
				return false;

			return true;
		}

	}
}
