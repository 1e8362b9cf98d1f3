using System;
using System.Collections.Generic;
using System.Xml;

namespace RepackageMsix.IPackage.Uap4
{
	/// <summary>
	/// A loopback access rule.
	/// https://learn.microsoft.com/en-us/uwp/schemas/appxpackage/uapmanifestschema/element-loopbackaccessrule
	/// </summary>
	public class Rule
	{
		public bool IsBadEntry = false;
		
		private string _Direction;
		private string _PackageFamilyName;
		
		/// <summary>
		/// Lets you specify the direction of traffic to which the rule applies.
		/// </summary>
		public string Direction
		{
			get { return this._Direction; }
			// Only "in" or "out" are stored; other strings leave the previous value unchanged.
			set { if (value == null || Statics.Validate_LoopbackAccessDirection_String(value) == true) this._Direction = value; }
		}
		
		/// <summary>
		/// A package family name.
		/// </summary>
		public string PackageFamilyName
		{
			get { return this._PackageFamilyName; }
			// Non-empty validation applies only to non-null values; null is accepted and clears
			// the name.
			set { if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value) == true) this._PackageFamilyName = value; }
		}

		public List<string> XmlCommentList { get; set; } = new List<string>();
		
		/// <summary>
		/// Specifies how the AppxManifest.xml output of an element of type Rule is structured.
		/// </summary>
		/// <param name="node"></param>
		public Rule(XmlNode node)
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

			this._Direction					= null;
			this._PackageFamilyName				= null;
		}
		
		/// <summary>
		/// Returns a copy of this instance.
		/// </summary>
		/// <returns></returns>
		public Rule DeepClone()
		{
			// Cloning goes through the setters, which accept the values already stored, so the
			// copy holds the same Direction and PackageFamilyName.
			Rule copy = new Rule(null);
			if (this._Direction != null)
				copy.Direction = (string)this.Direction.Clone();
			if (this._PackageFamilyName != null)
				copy.PackageFamilyName = (string)this.PackageFamilyName.Clone();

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
		
		private void ReadInXmlNodeData(XmlNode node)
		{
			foreach (XmlAttribute NextAttribute in node.Attributes)
			{
				try
				{
					switch (NextAttribute.Name)
					{
						case "Direction":
							this.Direction = NextAttribute.Value;
							// The setter drops an invalid value without throwing, so this
							// comparison is how a rejected Direction is detected.
							if (NextAttribute.Value.Equals(this.Direction) == false)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextAttribute.Name, NextAttribute.Value);
							}
							break;
						case "PackageFamilyName":
							this.PackageFamilyName = NextAttribute.Value;
							// Same check for the family name; an empty value is rejected by the
							// setter and caught here.
							if (NextAttribute.Value.Equals(this.PackageFamilyName) == false)
							{
								this.IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(node.Name, NextAttribute.Name, NextAttribute.Value);
							}
							break;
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
						// Unknown child elements are logged but do not mark this entry bad.
						default:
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
			bool DoesPass = true;

			// Both attributes are required; a missing or rejected one fails the rule.
			if (this.Direction == null || this.PackageFamilyName == null)
				DoesPass = false;

			return DoesPass;
		}
	}

}
