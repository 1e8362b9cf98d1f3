/*
 * Models a COM Interface element: it parses the interface id, proxy-stub and sync/async interface
 * GUIDs, the universal-marshaler flag and an optional TypeLib child from an XmlNode, and writes
 * them back. Every GUID setter validates and keeps its old value on rejection; parsing detects
 * that by comparing the raw attribute with the stored one, then logs a bad value and flags
 * IsBadEntry. Unknown attributes or children, exceptions, and a missing Id also flag the entry.
 * CreateNode always places the element in the com namespace and registers that namespace first if
 * it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using RepackageMsix.IPackage.GeneralTypes;
using RepackageMsix.IPackage.Uap;
using RepackageMsix.Statics;

namespace RepackageMsix.IPackage.Com
{
	public class Interface
	{
		// Esrtandard site element
		public bool IsBadEntry;

		public List<string> XmlCommentList { get; set; } = new List<string>();
		// attributes
		private string _Id;
		private string _ProxyStubClsid;
		private string _SynchronousInterface;
		private string _AsynchronousInterface;
		public string Id
		{
			get { return _Id; }
			// Id, ProxyStubClsid, SynchronousInterface and AsynchronousInterface share this rule:
			// a non-null value is stored only if Validate_GUID_String accepts it.
			set { if (value is null || GeneralTypes.Statics.Validate_GUID_String(value)) _Id = value; }
		}
		/// <summary>
		/// Null means the attribute was absent; CreateNode then omits it rather than writing false.
		/// </summary>
		public bool? UseUniversalMarshaler { get; set; } // Deafult value false
		public string ProxyStubClsid
		{
			get { return _ProxyStubClsid; }
			set { if (value is null || GeneralTypes.Statics.Validate_GUID_String(value)) _ProxyStubClsid = value; }
		}
		public string SynchronousInterface
		{
			get { return _SynchronousInterface; }
			set { if (value is null || GeneralTypes.Statics.Validate_GUID_String(value)) _SynchronousInterface = value; }
		}
		public string AsynchronousInterface
		{
			get { return _AsynchronousInterface; }
			set { if (value is null || GeneralTypes.Statics.Validate_GUID_String(value)) _AsynchronousInterface = value; }
		}
		// attributes - done

		//elements
		public TypelibRef TypelibRef { get; set; } // optional

		//elements - done



		public Interface(XmlNode node)
		{
			Clear();
			if (node != null)
			{
				ReadInXmlNodeData(node);
			}
		}

		public void Clear()
		{
			IsBadEntry = false;
			XmlCommentList.Clear();

			Id = null;
			UseUniversalMarshaler = null;
			SynchronousInterface = null;
			AsynchronousInterface = null;
			TypelibRef = null;
		}

		public Interface DeepClone()
		{
			// UseUniversalMarshaler is a nullable value type, so plain assignment copies it;
			// TypelibRef is cloned through its own DeepClone.
			var NewObj = new Interface(null);
			if (_Id != null) NewObj.Id = (string)_Id.Clone();
			if (_ProxyStubClsid != null) NewObj.ProxyStubClsid = (string)_ProxyStubClsid.Clone();
			if (_SynchronousInterface != null) NewObj.SynchronousInterface = (string)_SynchronousInterface.Clone();
			if (_AsynchronousInterface != null) NewObj.AsynchronousInterface = (string)_AsynchronousInterface.Clone();
			NewObj.UseUniversalMarshaler = UseUniversalMarshaler;
			if (TypelibRef != null) NewObj.TypelibRef = TypelibRef.DeepClone();

			return NewObj;
		}

		// ------------------------------- Generate This Elements XML Output ---------------------------------
		// Depends upon the very well documented use case that the WriteManifestDoc, NameSpaces, and NamesSpace objects already exist.
		// The Node_Ns already exists inside of NameSpaceDefinitions. THIS is how the element is attached to a proper prefix. One for
		// the application, one for com, one for uap, uap10, etc.
		public XmlNode CreateNode(XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
		{
			var Node_NsCom = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri);
			// If the com namespace is not yet registered, it is added under the "com" prefix and
			// fetched again, so Node_NsCom is not null below.
			if (Node_NsCom is null) { NameSpaceDefinitions.AddToList("com", DeclareNameSpace.uri); Node_NsCom = NameSpaceDefinitions.FindByUrl(DeclareNameSpace.uri); }

			var interfaceNode = WriteManifestDoc.CreateNode(XmlNodeType.Element, Node_NsCom.Key, "Interface", Node_NsCom.Value);

			if (Id != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("Id");
				attrib.Value = Id;
				_ = interfaceNode.Attributes.Append(attrib);
			}
			if (ProxyStubClsid != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("ProxyStubClsid");
				attrib.Value = ProxyStubClsid;
				_ = interfaceNode.Attributes.Append(attrib);
			}
			if (UseUniversalMarshaler != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("UseUniversalMarshaler");
				// bool.ToString gives "True" or "False"; lowercasing writes "true" or "false".
				attrib.Value = UseUniversalMarshaler.ToString().ToLower();
				_ = interfaceNode.Attributes.Append(attrib);
			}
			if (SynchronousInterface != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("SynchronousInterface");
				attrib.Value = SynchronousInterface;
				_ = interfaceNode.Attributes.Append(attrib);
			}
			if (AsynchronousInterface != null)
			{
				var attrib = WriteManifestDoc.CreateAttribute("AsynchronousInterface");
				attrib.Value = AsynchronousInterface;
				_ = interfaceNode.Attributes.Append(attrib);
			}

			// The TypeLib child is appended before any comments, so comments come last in the
			// output.
			if (TypelibRef != null)
			{
				var typelibNode = TypelibRef.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				interfaceNode.AppendChild(typelibNode);
			}

			if (XmlCommentList != null)
			{
				foreach (var item in XmlCommentList)
				{
					var comment = WriteManifestDoc.CreateComment(item);
					_ = interfaceNode.AppendChild(comment);
				}
			}
			return interfaceNode;
		}

		// ------------------------------- Parse This Elements XML Input ---------------------------------
		// INTERNAL - PARSE - Create the object. If element is missing create defaults.
		private void ReadInXmlNodeData(XmlNode node) // Classes are completely manual driven.
		{
			// The switch uses Trim_NS on the attribute name, and each attribute has its own try so
			// one failure does not stop the loop.
			foreach (XmlAttribute attra in node.Attributes) // If any element attribute's prefix is unknown, it is because namespace was not declared, and this is inside wrong XmlElement.
			{
				try
				{
					switch (attra.Name.Trim_NS())
					{
						case "Id":
							{
								Id = attra.Value;
								// If the validator rejects the value, Id stays null, Equals
								// returns false, and the bad value is logged and flagged.
								if (!attra.Value.Equals(Id)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attra.Name, attra.Value); }
								break;
							}
						case "UseUniversalMarshaler":
							{
								// This attribute has no mismatch check; whatever
								// Convert_To_Boolean returns is stored.
								UseUniversalMarshaler = GeneralTypes.Statics.Convert_To_Boolean(attra.Value);
								break;
							}
						case "SynchronousInterface":
							{
								SynchronousInterface = attra.Value;
								if (!attra.Value.Equals(SynchronousInterface)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attra.Name, attra.Value); }
								break;
							}
						case "AsynchronousInterface":
							{
								AsynchronousInterface = attra.Value;
								if (!attra.Value.Equals(AsynchronousInterface)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attra.Name, attra.Value); }
								break;
							}
						case "ProxyStubClsid":
							{
								ProxyStubClsid = attra.Value;
								if (!attra.Value.Equals(ProxyStubClsid)) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, attra.Name, attra.Value); }
								break;
							}
						default:
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attra.Name, attra.Value, node.Name);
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

			foreach (XmlNode childnode in node.ChildNodes)
			{
				try
				{
					switch (childnode.Name.Trim_NS())
					{
						case "TypeLib":
							{
								// TypelibRef is assigned before the check, so a bad TypeLib stays
								// attached while the entry is flagged; a second TypeLib child
								// replaces the first.
								TypelibRef = new TypelibRef(childnode); if (TypelibRef.IsBadEntry) { IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, childnode.Name, childnode.InnerXml); break; }
								break;
							}
						// The comment text goes through FormatComment before it is stored and
						// later written back by CreateNode.
						case "#comment": XmlCommentList.Add(StaticClass.FormatComment(childnode.InnerText)); break;
						default: IsBadEntry = true; RepackageMsix.DumpManifestEventToEventLog_UnknownElement(node.Name, childnode.Name); break;
					}
				}
				catch (Exception e)
				{
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_Exception(e, node.Name);
				}
			}

			if (!VerifyRequirements())
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Requirements(node.Name, "Missing Requirements.", node.InnerText);
			}
		}


		// INTERNAL - PARSE - Verify requirements are met. DO NOT FIX HERE.
		private bool VerifyRequirements() // Must call here if remove wrong entry.
		{
			// Only Id is required; the other GUIDs and the TypeLib are optional, and a rejected Id
			// also fails here because it left Id null.
			if (Id == null) return false;
			return true;
		}
	}
}
