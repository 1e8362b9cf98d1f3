/*
 * Holds a com4 ImplementedCategories element: a list of ImplementedCategory children plus any XML
 * comments inside it, with no attributes of its own. Parsing runs in the constructor and records
 * problems in IsBadEntry rather than stopping. DeepClone rebuilds the list from each child's
 * clone. CreateNode writes the element in the com4 namespace, with the children first and the
 * comments after them.
 */
using RepackageMsix.Statics;
using System;
using System.Collections.Generic;
using System.Xml;


namespace RepackageMsix.IPackage.Com4
{
	public class ImplementedCategories
	{
		public bool IsBadEntry = false;
		public List<string> XmlCommentList { get; set; } = new List<string>();


		/// <summary>
		/// While reading, this list is capped at 1000 entries.
		/// </summary>
		public List<ImplementedCategory> ImplementedCategoryList { get; set; } = new List<ImplementedCategory>();



		public ImplementedCategories(XmlNode node)
		{
			Clear();
			if (node != null)
				ReadInXmlNodeData(node);
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();
			ImplementedCategoryList = new List<ImplementedCategory>();
		}


		/// <summary>
		/// Only the category list is copied; comments and IsBadEntry start out cleared in the
		/// clone.
		/// </summary>
		public ImplementedCategories DeepClone()
		{
			var ns = new ImplementedCategories(null);

			foreach (var item in ImplementedCategoryList)
			{
				ns.ImplementedCategoryList.Add(item.DeepClone());
			}

			return ns;
		}


		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute attribute in node.Attributes)
			{
				try
				{
					// This element defines no attributes, so every attribute reaches the default
					// case and flags the entry.
					switch (GeneralTypes.Statics.Trim_NS(attribute.Name))
					{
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

						case ("ImplementedCategory"):
							{
								var cat = new ImplementedCategory(childNode);
								// A category that failed its own parsing is left out, and its
								// inner XML is logged.
								if (cat.IsBadEntry)
								{
									IsBadEntry = true;
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, childNode.InnerXml);
								}
								else
								{
									// The count is checked before adding. Counts 0 through 999
									// admit an entry, so the list stops at 1000 and the 1001st
									// category is refused as too many entries.
									if (ImplementedCategoryList.Count < 1000)
										ImplementedCategoryList.Add(cat);
									else
									{
										IsBadEntry = true;
										RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childNode.Name, "Too many entries");
									}
								}
								break;
							}


						default:
							{
								// An unknown child element is logged without marking the entry
								// bad.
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
		/// The size check matches the cap applied while reading, and nothing else is required.
		/// </summary>
		private bool VerifyRequirements()
		{
			if (ImplementedCategoryList.Count > 1000)
				return false;

			return true;
		}




		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// get namespace

			var ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// On first use, registers the com4 prefix for the namespace URI so the lookup that
			// follows finds it.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("com4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			var node = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, "ImplementedCategories", ns.Value);


			foreach (var cat in ImplementedCategoryList)
			{
				var childNode = cat.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				node.AppendChild(childNode);
			}


			// Comments are written after all category children.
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
