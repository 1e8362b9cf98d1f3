/*
 * Reads a uap4 MediaEncodingProperties manifest element into an object and writes it back as XML.
 * The constructor clears all state and then parses the node. Each InputTypes or OutputTypes child
 * is handed to MediaCodecsInputs or MediaCodecsOutputs, and it is kept only if that object reports
 * no bad entry. Unknown attributes or elements, exceptions, rejected children and a missing input
 * or output part all set IsBadEntry and log an event, but parsing goes on. CreateNode rebuilds the
 * element under the uap4 namespace with its inputs first, then its outputs, then its comments.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// Properties of the audio/video encoding process.
	/// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-mediaencodingproperties
	/// </summary>
	public class MediaEncodingProperties
	{
		/// <summary>
		/// Once this flag is set during parsing, only Clear sets it back to false.
		/// </summary>
		public bool IsBadEntry = false;

		public MediaCodecsInputs MediaCodecsInputsElement { get; set; }

		public MediaCodecsOutputs MediaCodecsOutputsElement { get; set; }

		public List<string> XmlCommentList { get; set; } = new List<string>();
		
		/// <summary>
		/// Specifies how the AppxManifest.xml output of an element of type MediaEncodingProperties is structured.
		/// </summary>
		/// <param name="node"></param>
		public MediaEncodingProperties(XmlNode node)
		{
			// Clearing first means a null node gives an empty, unflagged instance, which DeepClone
			// uses as its starting point.
			this.Clear();
			if (node != null)
				this.ReadInXmlNodeData(node);
		}
		
		/// <summary>
		/// Resets this instance.
		/// </summary>
		public void Clear()
		{
			this.IsBadEntry = false;
			this.XmlCommentList.Clear();

			this.MediaCodecsInputsElement			= null;
			this.MediaCodecsOutputsElement			= null;
		}

		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns></returns>
		public MediaEncodingProperties DeepClone()
		{
			// The copy starts empty and only the two child elements are cloned onto it.
			MediaEncodingProperties copy = new MediaEncodingProperties(null);
			if (this.MediaCodecsInputsElement != null)
				copy.MediaCodecsInputsElement = this.MediaCodecsInputsElement.DeepClone();
			if (this.MediaCodecsOutputsElement != null)
				copy.MediaCodecsOutputsElement = this.MediaCodecsOutputsElement.DeepClone();

			return copy;
		}
		
		/// <summary>
		/// Returns a boolean whether there is a reference to this class ID in the package manifest.
		/// </summary>
		/// <param name="clsid"></param>
		/// <returns></returns>
		public bool HasClsidReference(string clsid)
		{
			// This returns true as soon as either child reports the class ID; a null child counts
			// as no reference.
			if (this.MediaCodecsInputsElement != null && this.MediaCodecsInputsElement.HasClsidReference(clsid) == true)
				return true;
			if (this.MediaCodecsOutputsElement != null && this.MediaCodecsOutputsElement.HasClsidReference(clsid) == true)
					return true;
			return false;
		}
		
		/// <summary>
		/// Returns a boolean whether there is a declaration of this class ID in the package manifest.
		/// </summary>
		/// <param name="clsid"></param>
		/// <returns></returns>
		public bool HasClsidDefinition(string clsid)
		{
			if (this.MediaCodecsInputsElement != null && this.MediaCodecsInputsElement.HasClsidDefinition(clsid) == true)
				return true;
			if (this.MediaCodecsOutputsElement != null && this.MediaCodecsOutputsElement.HasClsidDefinition(clsid) == true)
					return true;
			return false;
		}
		
		/// <summary>
		/// Creates a new XML Node storing this instance data.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			// If the uap4 namespace is not registered yet, it is added under the "uap4" prefix and
			// looked up again, so ns is set for the CreateNode call below.
			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			// XmlDocument.CreateNode takes the prefix from ns.Key and the namespace URI from
			// ns.Value.
			XmlNode XmlNodeToAdd = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, @"MediaEncodingProperties", ns.Value);
			
			if (this.MediaCodecsInputsElement != null)
			{
				XmlNode MediaCodecsInputs_Node = this.MediaCodecsInputsElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				XmlNodeToAdd.AppendChild(MediaCodecsInputs_Node);
			}
			if (this.MediaCodecsOutputsElement != null)
			{
				XmlNode MediaCodecsOutputs_Node = this.MediaCodecsOutputsElement.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				XmlNodeToAdd.AppendChild(MediaCodecsOutputs_Node);
			}
			// Comments are appended after the child elements, so their position relative to the
			// inputs and outputs is not kept on output.
			if (this.XmlCommentList != null)
			{
				foreach (string NextComment in this.XmlCommentList)
				{
					XmlComment NewXmlComment = WriteManifestDoc.CreateComment(NextComment);
					XmlNodeToAdd.AppendChild(NewXmlComment);
				}
			}
			
			return XmlNodeToAdd;
		}
		
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute NextAttribute in node.Attributes)
			{
				try
				{
					// No attribute is recognised for this element, so every attribute falls into
					// the default case and flags the entry.
					switch (NextAttribute.Name)
					{
						default:
							this.IsBadEntry = true;	// Unknown Attribute
							RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(NextAttribute.Name, NextAttribute.Value, node.Name);
							break;
					}
				}
				catch (Exception e)
				{
					this.IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			
			foreach (XmlNode NextNode in node.ChildNodes)
			{
				try
				{
					string local_ChildNodeName = GeneralTypes.Statics.Trim_NS(NextNode.Name);
					switch (local_ChildNodeName)
					{
						case "#comment":
							this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(NextNode.InnerText));
							break;
						// A rejected child is not stored. Its field stays null, or keeps an
						// earlier valid child of the same name, because a later valid one replaces
						// the earlier one.
						case "InputTypes":
							MediaCodecsInputs LocalMediaCodecsInputs = new MediaCodecsInputs(NextNode);
							if (LocalMediaCodecsInputs.IsBadEntry == true)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextNode.Name, NextNode.InnerXml);
							}
							else
								this.MediaCodecsInputsElement = LocalMediaCodecsInputs;
							break;
						case "OutputTypes":
							MediaCodecsOutputs LocalMediaCodecsOutputs = new MediaCodecsOutputs(NextNode);
							if (LocalMediaCodecsOutputs.IsBadEntry == true)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextNode.Name, NextNode.InnerXml);
							}
							else
								this.MediaCodecsOutputsElement = LocalMediaCodecsOutputs;
							break;
						default:
							this.IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, NextNode.Name);
							break;
					}
				}
				catch (Exception e)
				{
					this.IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}
			// This runs after all children are read. For example, a node with only an InputTypes
			// child leaves MediaCodecsOutputsElement null, so the check fails and the entry is
			// flagged.
			if (this.VerifyRequirements() == false)
			{
				this.IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}
	
		/// <summary>
		/// Verifies required settings are present.
		/// </summary>
		/// <returns>Whether the final settings are acceptable.</returns>
		private bool VerifyRequirements()
		{
			bool DoesPass = true;

			// Both parts are required. A missing or rejected InputTypes or OutputTypes child makes
			// the whole element fail.
			if (this.MediaCodecsInputsElement == null || this.MediaCodecsOutputsElement == null)
				DoesPass = false;

			return DoesPass;
		}
	}

}
