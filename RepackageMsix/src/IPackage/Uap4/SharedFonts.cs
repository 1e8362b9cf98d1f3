using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// A collection of fonts for sharing.
	/// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-sharedfonts
	/// </summary>
	public class SharedFonts
	{
		public bool IsBadEntry = false;
		
		public List<string> XmlCommentList { get; set; } = new List<string>();

		/// <summary>
		/// Holds only fonts that read without error; bad fonts are logged and left out.
		/// </summary>
		public List<Font> Fonts { get; set; } = new List<Font>();
		
		/// <summary>
		/// Specifies how the AppxManifest.xml output of an element of type SharedFonts is structured.
		/// </summary>
		/// <param name="node"></param>
		public SharedFonts(XmlNode node)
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

			this.Fonts.Clear();
		}

		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns></returns>
		public SharedFonts DeepClone()
		{
			// Each font is cloned separately so the copy shares no Font instances with this one;
			// comments are not copied.
			SharedFonts copy = new SharedFonts(null);
			foreach (Font NextItem in this.Fonts)
				copy.Fonts.Add(NextItem.DeepClone());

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
		
		/// <summary>
		/// Returns a boolean whether there is a declaration of this class ID in the package manifest.
		/// </summary>
		/// <param name="clsid"></param>
		/// <returns></returns>
		public bool HasClsidDefinition(string clsid)
		{
			return false;
		}
		
		/// <summary>
		/// Creates a new XML Node storing this instance data.
		/// </summary>
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			NameSpace ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);

			if (ns == null)
			{
				NameSpaceDefinitions.AddToList("uap4", DeclareNameSpace.uri);
				ns = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			}

			XmlNode XmlNodeToAdd = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, @"SharedFonts", ns.Value);
			
			// Each font is written with only its File attribute; a null File writes an empty Font
			// element.
			if (this.Fonts != null)
			{
				foreach (Font NextFont in this.Fonts)
				{
					XmlNode ChildNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, ns.Key, @"Font", ns.Value);
					if (NextFont.File != null)
					{
						XmlAttribute attribute_File = WriteManifestDoc.CreateAttribute("File");
						attribute_File.Value = NextFont.File;
						ChildNode.Attributes.Append(attribute_File);
					}
					XmlNodeToAdd.AppendChild(ChildNode);
				}
			}
			
			// Comments follow all Font children in the output.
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
						default:
							this.IsBadEntry = true;	// Unknown Attribute
							// Every attribute is unknown here but is logged as a bad value rather
							// than as an unknown attribute.
							RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextAttribute.Name, NextAttribute.Value);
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
						case "Font":
							Font local_Font = new Font(NextNode);
							// A bad Font marks the whole collection bad, though the remaining
							// fonts are still read.
							if (local_Font.IsBadEntry == true)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextNode.Name, NextNode.InnerXml);
							}
							else
								this.Fonts.Add(local_Font);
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
			// Nothing is required, so an empty SharedFonts element passes.
			return true;
		}
	}

}
