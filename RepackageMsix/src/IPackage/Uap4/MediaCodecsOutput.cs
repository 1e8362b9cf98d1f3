using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// An output of a media codec.
	/// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-outputtype
	/// </summary>
	public class MediaCodecsOutput
	{
		/// <summary>
		/// Set when any attribute, child element or required value fails during reading; it is
		/// never cleared except by Clear.
		/// </summary>
		public bool IsBadEntry = false;

		private string _SubType;
		
		/// <summary>
		/// GUID that uniquely identifies the media attribute. Decoders must be enumerated in the manifest file of the app package, for proof of intention.
		/// </summary>
		public string SubType
		{
			get { return this._SubType; }
			// Invalid non-null values are silently dropped, leaving the previous value; the reader
			// detects this by comparing the stored value with the input.
			set { if (value == null || GeneralTypes.Statics.Validate_MediaCodecSubType_String(value) == true) this._SubType = value; }
		}
		
		public List<string> XmlCommentList { get; set; } = new List<string>();
		
		/// <summary>
		/// Specifies how the AppxManifest.xml output of an element of type MediaCodecsOutput is structured.
		/// </summary>
		/// <param name="node"></param>
		public MediaCodecsOutput(XmlNode node)
		{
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

			this._SubType = null;
		}
		
		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns></returns>
		public MediaCodecsOutput DeepClone()
		{
			// Passing null skips reading, so the copy starts empty; comments and IsBadEntry are
			// not copied.
			MediaCodecsOutput copy = new MediaCodecsOutput(null);
			if (this._SubType != null)
				copy.SubType = (string)this.SubType.Clone();

			return copy;
		}
		
		/// <summary>
		/// Returns a boolean whether there is a reference to this class ID in the package manifest.
		/// </summary>
		/// <param name="clsid"></param>
		/// <returns></returns>
		public bool HasClsidReference(string clsid)
		{
			return false;
		}

		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			// The uap4 namespace is registered on first use, so the written manifest always
			// declares the prefix it emits.
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode XmlNodeToAdd = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, @"OutputType", ns.Value);
			
			// A null SubType writes an OutputType element with no SubType attribute.
			if (this.SubType != null)
			{
				XmlAttribute attribute_SubType = WriteManifestDoc.CreateAttribute("SubType");
				attribute_SubType.Value = this.SubType;
				XmlNodeToAdd.Attributes.Append(attribute_SubType);
			}
			
			// Comments are appended after the attribute, so they appear as children of the written
			// element.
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
					switch (NextAttribute.Name)
					{
						case "SubType":
							this.SubType = NextAttribute.Value;
							// The setter rejects an invalid value without throwing, so a mismatch
							// here is the only sign that validation failed.
							if (NextAttribute.Value.Equals(this.SubType) == false)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextAttribute.Name, NextAttribute.Value);
							}
							break;
						default:
							// Any attribute other than SubType marks the entry bad but reading
							// continues with the next attribute.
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
					// The namespace prefix is removed first, so a prefixed child is matched by its
					// local name.
					string local_ChildNodeName = GeneralTypes.Statics.Trim_NS(NextNode.Name);
					switch (local_ChildNodeName)
					{
						case "#comment":
							this.XmlCommentList.Add(global::RepackageMsix.Statics.StaticClass.FormatComment(NextNode.InnerText));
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
			// Runs after all attributes, so a rejected or absent SubType is reported here as well
			// as by the bad-value check.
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

			if (this.SubType == null)
				DoesPass = false;

			return DoesPass;
		}
	}
}
