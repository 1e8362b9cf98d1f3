using RepackageMsix.IPackage.GeneralTypes;
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap
{
	/// <summary>
	/// Holds the Rotation children of an InitialRotationPreference element, any comments inside it,
	/// and whether reading it found a problem.
	/// </summary>
	public class InitialRotationPreference
	{
		#region Global Variables

		public List<String> XmlCommentList { get; set; } = new List<String>();

		public Boolean IsBadEntry = false;

		public List<Rotation> Rotations = new List<Rotation>();

		#endregion Global Variables

		//
		// Class Constructor
		//

		#region Constructor & Destructors

		public InitialRotationPreference(XmlNode node)
		{
			// Clear runs before reading, so flags and lists always start empty even when the node
			// is null.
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

			Rotations.Clear();
		}

		public InitialRotationPreference DeepClone()
		{
			// Passing null skips parsing, so the copy starts empty with IsBadEntry false. Only the
			// rotations are copied; comments and the bad-entry flag are not carried over.
			InitialRotationPreference InitialRotationPreference = new InitialRotationPreference(null);

			foreach (var Rotation_Value in Rotations)
			{
				InitialRotationPreference.Rotations.Add(Rotation_Value.DeepClone());
			}

			return InitialRotationPreference;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// Add namespaces into the namespace stack file.
			NameSpace NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// The uap prefix is registered only the first time, so every element written shares
			// one namespace declaration.
			if (NameSpace == null)
			{
				NameSpaceDefinitions.AddToList("uap", DeclareNameSpace.uri);
				NameSpace = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// Create Base XML Node
			XmlNode BaseNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, NameSpace.Key, "InitialRotationPreference", NameSpace.Value);
			// -

			//
			// Create Xml Child Nodes
			//
			if (Rotations != null)
			{
				foreach (var Rotation in Rotations)
				{
					XmlNode XmlNode = Rotation.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
					BaseNode.AppendChild(XmlNode);
				}
			}

			//
			// Create comments.
			//
			if (XmlCommentList != null)
			{
				// Comments are written after all child Rotation nodes, so their original position
				// among the children is not kept.
				foreach (var Item in XmlCommentList)
				{
					var XmlComment = WriteManifestDoc.CreateComment(Item);
					BaseNode.AppendChild(XmlComment);
				}
			}
			// -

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
					// There is no known attribute, so every attribute falls to the default case
					// and marks the entry bad.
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
						// Rotation
						//
						case "Rotation":
							{
								Rotation Rotation = new Rotation(XmlChildNode);

								// A bad Rotation is logged and dropped rather than kept, so the
								// list only holds entries that read cleanly.
								if (Rotation.IsBadEntry)
								{
									IsBadEntry = true;

									// Dump Manifest File Event.
									RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlChildNode.Name, XmlChildNode.InnerXml);
								}
								else
								{
									Rotations.Add(Rotation);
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
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, XmlChildNode.Name, XmlChildNode.Value);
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

		/// <summary>
		/// Fails when two rotations share a Preference; an empty list passes. This is O(n squared),
		/// which is fine for the few rotations expected.
		/// </summary>
		private Boolean VerifyRequirements()
		{
			//
			// Check that each Rotation is unique.
			//
			foreach (var RotationItem in Rotations)
			{
				Int32 Count = 0;
				foreach (var Rotation in Rotations)
				{
					if (RotationItem.Preference.Equals(Rotation.Preference)) { Count++; }
				}

				// Each item always matches itself, so a count above 1 means a duplicate. For
				// example, with two "portrait" entries each count is 2.
				if (Count != 1)
				{
					return false;
				}
			}

			return true;
		}

		#endregion Functions
	}
}
