/*
 * Holds a resources element: an optional Default flag and up to 200 Resource children. Reading
 * converts Default with Convert.ToBoolean, then walks the child nodes, storing comments and each
 * valid Resource. A Resource that comes back bad is logged and left out. VerifyRequirements
 * accepts any result, including an element with no children. CreateNode writes Default and then
 * the Resource children, which share this element's namespace.
 */
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IBundle.Bundle2017
{
	using Statics = global::RepackageMsix.IPackage.GeneralTypes.Statics;

    public class Resources
	{
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();

		/// <summary>
		/// Null when the attribute is absent or could not be converted. CreateNode then omits it.
		/// </summary>
		public bool? Default { get; set; } = null;

		public List<Resource> ResourceList { get; set; } = new List<Resource>();

		public Resources(XmlNode node)
		{
			Clear();

			if (node != null) ReadInXmlNodeData(node);
		}
		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			Default = null;
			ResourceList.Clear();
		}
		public Resources DeepClone()
		{
			var Dup = new Resources(null);
			// A nullable bool is copied by value. Each Resource is cloned below so the lists share
			// no entries.
			Dup.Default = Default;
			foreach (var value in ResourceList)
			{
				Dup.ResourceList.Add(value.DeepClone());
			}
			return Dup;
		}
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions, string Node_Name, NameSpace Node_Ns)
		{
			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_Ns.Key, Node_Name, Node_Ns.Value);
			if (Default != null)
			{
				var attr = WriteManifestDoc.CreateAttribute("Default");
				// Written as lowercase "true" or "false", whatever case was
				// read in.
				attr.Value = XmlConvert.ToString(Default.Value);
				node.Attributes.Append(attr);
			}
			foreach (var value in ResourceList)
			{
				var tNode = value.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Resource", Node_Ns);
				node.AppendChild(tNode);
			}
			return node;
		}
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attr in node.Attributes)
			{
				try
				{
					switch (Statics.Trim_NS(attr.Name))
					{
						case "Default":
							{
								try
								{
									// Convert.ToBoolean accepts "true" or "false" in any letter
									// case, with surrounding whitespace. Other text throws, and
									// the catch sets Default to null without flagging the entry.
									bool tempDefault = Convert.ToBoolean(attr.Value);
									Default = tempDefault;
								}
								catch
								{
									Default = null;
								}
								break;
							}
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, node.Name);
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

			foreach (XmlNode subNode in node.ChildNodes)
			{
				try
				{
					// Child nodes are read only after Default, and only Resource elements and
					// comments are accepted.
					switch (Statics.Trim_NS(subNode.Name))
					{
						case "#comment":
							{
								XmlCommentList.Add(StaticClass.FormatComment(subNode.InnerText));
								break;
							}
						case "Resource":
							{

								var temp = new Resource(subNode);
								if (temp.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, subNode.Name, subNode.InnerXml);
									// This break skips the add below, so a bad Resource is
									// reported but not kept, unlike a bad Package in the other
									// lists.
									break;
								}
								// Only valid resources count toward the cap of 200. The 201st
								// valid one is logged as too many and dropped.
								if (ResourceList.Count < 200) ResourceList.Add(temp);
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
			return true;
		}
	}
}
