/*
 * Holds the list of Package entries of a 2017 bundle's packages element. Reading takes only child
 * nodes: comments go to XmlCommentList, each Package child is parsed and stored, and anything else
 * marks the entry bad. Attributes are not read. VerifyRequirements then needs at least one
 * package. CreateNode writes each Package back in this element's namespace, and DeepClone clones
 * each one.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2017
{
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class Packages
	{
		public bool IsBadEntry;
		public List<string> XmlCommentList { get; set; } = new List<string>();

		private List<Package> PackageList = new List<Package>();

		public Packages(XmlNode node)
		{
			Clear();

			if (node != null) ReadInXmlNodeData(node);
		}
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			PackageList.Clear();
		}
		public Packages DeepClone()
		{
			// The null node skips reading, so the copy starts with an empty list and IsBadEntry
			// false.
			var Dup = new Packages(null);
			foreach (var value in PackageList)
			{
				Dup.PackageList.Add(value.DeepClone());
			}
			return Dup;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			foreach (var value in PackageList)
			{
				var tNode = value.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Package", Node_Ns);
				node.AppendChild(tNode);
			}
			return node;
		}
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlNode subNode in node.ChildNodes)
			{
				try
				{
					switch (Statics.Trim_NS(subNode.Name))
					{
						case "#comment":
							{
								XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
								break;
							}
						case "Package":
							{

								// The Package constructor parses the whole subtree, including its
								// Resources and Dependencies.
								var temp = new Package(subNode);
								if (temp.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
								}
								// A bad Package is still stored. Because of the cap of 10000, the
								// 10001st Package child is logged and dropped.
								if (PackageList.Count < 10000) PackageList.Add(temp);
								else
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", subNode.Name);
								}
								break;
							}
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, subNode.Name);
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

			if (VerifyRequirements() == false)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
		private bool VerifyRequirements()
		{
			// An element with no Package children, or with only comments, fails here and is
			// reported as missing requirements.
			if ((PackageList.Count < 1) || (PackageList.Count > 10000)) return false;
			return true;
		}
	}
}
