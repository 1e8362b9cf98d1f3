using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	/// <summary>
	/// Holds the Url children of a ManagedUrls element. Between 1 and 200 entries are needed.
	/// </summary>
	public class ManagedUrls
	{
		#region Global Variables

		public List<String> XmlCommentList { get; set; } = new List<String>();

		public List<Url> UrlList { get; set; } = new List<Url>();

		public Boolean IsBadEntry = false;

		#endregion Global Variables

		//
		// Class Constructor
		//

		#region Constructor & Destructors

		public ManagedUrls(XmlNode node)
		{
			Clear();

			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}

		#endregion Constructor & Destructors

		//
		// Functions
		//

		#region Functions

		public void Clear()
		{
			IsBadEntry = false;

			XmlCommentList.Clear();

			UrlList.Clear();
		}

		public ManagedUrls DeepClone()
		{
			// Only the Url list is copied; comments and the bad-entry flag are not.
			ManagedUrls ManagedUrls = new ManagedUrls(null);

			foreach (var Url_Value in UrlList)
			{
				ManagedUrls.UrlList.Add(Url_Value.DeepClone());
			}

			return ManagedUrls;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// Add namespaces into the namespace stack file.
			NameSpace NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			if (NameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
				NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// Create Base XML Node
			XmlNode BaseNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpace.Key, "ManagedUrls", NameSpace.Value);
			// -

			//
			// Create Xml Child Nodes
			//
			if (UrlList != null)
			{
				// Comments that were read in are written back out ahead of the Url entries.
				foreach (var Comment in XmlCommentList)
				{
					BaseNode.AppendChild(WriteManifestDoc.CreateComment(Comment));
				}

				foreach (var Url in UrlList)
				{
					XmlNode XmlNode = Url.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					BaseNode.AppendChild(XmlNode);
				}
			}

			return BaseNode;
		}

		private void ReadInXmlNodeData(XmlNode node)
		{
			//
			// Verify no xml attributes exist, attributes are not expected.
			// If attributes are detected then mark the entry as something that will need to be purged.
			//
			foreach (XmlAttribute XmlAttribute in node.Attributes)
			{
				try
				{
					switch (GeneralTypes.Statics.Trim_NS(XmlAttribute.Name))
					{
						// Unknown Attribute
						default:
							{
								IsBadEntry = true;

								// Dump Manifest File Event.
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(XmlAttribute.Name, XmlAttribute.Value, node.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;

					// Dump Manifest File Event.
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// -

			//
			// Read in the node's contents
			//
			foreach (XmlNode XmlChildNode in node.ChildNodes)
			{
				try
				{
					switch
						(
						// Get the Node Name
						GeneralTypes.Statics.Trim_NS(XmlChildNode.Name)
						)
					{
						//
						// Xml Comment
						//
						case "#comment":
							{
								XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(XmlChildNode.InnerText));
								break;
							}

						//
						// Url
						//
						case "Url":
							{
								Url Url = new Url(XmlChildNode);

								// A bad Url is logged and left out, so it does not count toward
								// the 200 limit.
								if (Url.IsBadEntry)
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlChildNode.Name, XmlChildNode.InnerXml);
								}
								else
								{
									// Limit is 200
									if (UrlList.Count() < 200)
									{
										UrlList.Add(Url);
									}
									else
									{
										IsBadEntry = true;

										// Dump Manifest File Event.
										RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Too many entries.", XmlChildNode.Name);
									}
								}

								break;
							}

						//
						// Unknown Xml Node Child Key
						//
						default:
							{
								IsBadEntry = true;

								// Dump Manifest File Event.
								RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, XmlChildNode.Name);
								break;
							}
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;

					// Dump Manifest File Event.
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// -

			//
			// Verify Requirements
			//
			if (!VerifyRequirements())
			{
				IsBadEntry = true;

				// Dump Manifest File Event.
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}

		private Boolean VerifyRequirements()
		{
			//
			// Check the child elements are there and the element collection is at least of length 1,
			// and 200 maximum.
			//
			if (UrlList.Count < 1 || UrlList.Count > 200)
			{
				return false;
			}

			return true;
		}

		#endregion Functions
	}
}
