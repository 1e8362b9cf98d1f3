/*
 * Models one Application element of a package manifest so it can be read, edited, queried and
 * written back. The constructor clears every validated property and then parses the XML node:
 * attributes first, then child elements, then a check that an Id is present. Each string property
 * setter stores a value only if it passes validation and otherwise keeps the old one. The reader
 * relies on this by comparing the stored value with the raw one and setting IsBadEntry on a
 * mismatch. CreateNode serialises the model, registering namespace prefixes in the shared
 * NameSpaces object as it goes. The remaining members search extensions for file types, verbs and
 * COM servers, or supply WPF values for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RepackageMsix.IPackage.Foundation;

public class Application
{
	/// <summary>
	/// Set when parsing meets a rejected value, an unknown attribute or element, an exception, or a
	/// missing Id. Clear resets it to false and DeepClone copies it.
	/// </summary>
	public bool IsBadEntry;

	/// <summary>
	/// Folder set by the constructor. The image lookups put it in front of the relative logo paths,
	/// joined with a backslash.
	/// </summary>
	private string _UnpackFolder;

	private string _Id;

	private string _Executable;

	/// <summary>
	/// Backing field of EntryPoint. It is public, so a direct write to it does not go through the
	/// setter's length and non-empty checks.
	/// </summary>
	public string _EntryPoint;

	/// <summary>
	/// Backing field of StartPage. It is public, so a direct write to it does not pass through the
	/// setter's file-name or URI check.
	/// </summary>
	public string _StartPage;

	public string _ResourceGroup;

	/// <summary>
	/// Backing fields for the three Subsystem attributes. They are kept apart because each is
	/// written under a different namespace prefix.
	/// </summary>
	public string _Desktop4_Subsystem;

	public string _Iot2_Subsystem;

	public string _Uap10_Subsystem;

	private string _Uap11_CurrentDirectoryPath;

	private string _Uap11_Parameters;

	private string _Uap16_BaseNamedObjectsIsolation;

	private string _Uap17_BaseNamedObjectsIsolation;

	private string _Desktop11_AppLifecycleBehavior;

	/// <summary>
	/// Cache for Uap_VisualElementImageSource. It is filled only when a logo is found, so a lookup
	/// that finds nothing is repeated on every read. Held as object so the class loads where WPF
	/// is absent.
	/// </summary>
	private object _imageSource;

	/// <summary>
	/// Text of the XML comments found among the child nodes, each passed through FormatComment.
	/// CreateNode appends them after every child element, so their first position among the
	/// elements is not kept.
	/// </summary>
	public List<string> XmlCommentList { get; set; } = new List<string>();

	public string Id
	{
		get
		{
			return _Id;
		}
		set
		{
			// Null always gets through, which is what lets Clear reset the field. Any other value
			// is stored only if it validates; otherwise the previous value stays and no exception
			// is thrown.
			if (value == null || GeneralTypes.Statics.Validate_ApplicationId_String(value))
			{
				_Id = value;
			}
		}
	}

	public string Executable
	{
		get
		{
			return _Executable;
		}
		set
		{
			// A rejected executable leaves the old value in place. ReadInXmlNodeData detects this
			// by comparing the stored value with the attribute text.
			if (value == null || GeneralTypes.Statics.Validate_ExecutableAnyCase_String(value))
			{
				_Executable = value;
			}
		}
	}

	public string EntryPoint
	{
		get
		{
			return _EntryPoint;
		}
		set
		{
			// Besides the non-empty check, the length must be from 1 to 32767 characters. A
			// 40000-character value is dropped and the field keeps its previous content.
			if (value == null || (GeneralTypes.Statics.Validate_NonEmpty_String(value) && value.Length > 0 && value.Length <= 32767))
			{
				_EntryPoint = value;
			}
		}
	}

	public string StartPage
	{
		get
		{
			return _StartPage;
		}
		set
		{
			// Either test is enough: a value that is a valid file name or a valid start-page URI
			// is stored.
			if (value == null || GeneralTypes.Statics.Validate_FileName_String(value) || GeneralTypes.Statics.Validate_ApplicationStartPageURI_String(value))
			{
				_StartPage = value;
			}
		}
	}

	public string ResourceGroup
	{
		get
		{
			return _ResourceGroup;
		}
		set
		{
			// Accepted only if Validate_AsciiWindowsId_String approves it; otherwise the old value
			// stays.
			if (value == null || GeneralTypes.Statics.Validate_AsciiWindowsId_String(value))
			{
				_ResourceGroup = value;
			}
		}
	}

	public string Desktop4_Subsystem
	{
		get
		{
			return _Desktop4_Subsystem;
		}
		set
		{
			// All three Subsystem properties share one validator. Each is stored separately and
			// written under its own namespace prefix.
			if (value == null || GeneralTypes.Statics.Validate_Subsystem_String(value))
			{
				_Desktop4_Subsystem = value;
			}
		}
	}

	public string Iot2_Subsystem
	{
		get
		{
			return _Iot2_Subsystem;
		}
		set
		{
			if (value == null || GeneralTypes.Statics.Validate_Subsystem_String(value))
			{
				_Iot2_Subsystem = value;
			}
		}
	}

	public string Uap10_Subsystem
	{
		get
		{
			return _Uap10_Subsystem;
		}
		set
		{
			if (value == null || GeneralTypes.Statics.Validate_Subsystem_String(value))
			{
				_Uap10_Subsystem = value;
			}
		}
	}

	/// <summary>
	/// Null means the attribute is absent and CreateNode writes nothing. A value is written as
	/// lowercase "true" or "false" under the matching prefix.
	/// </summary>
	public bool? Desktop4_SupportsMultipleInstances { get; set; }

	public bool? Iot2_SupportsMultipleInstances { get; set; }

	public bool? Uap10_SupportsMultipleInstances { get; set; }

	public string Uap11_CurrentDirectoryPath
	{
		get
		{
			return _Uap11_CurrentDirectoryPath;
		}
		set
		{
			// Only a value that Validate_FileNameFullPath_String accepts is stored. The reader
			// does not compare afterwards, so a rejected path is dropped without setting
			// IsBadEntry.
			if (value == null || GeneralTypes.Statics.Validate_FileNameFullPath_String(value))
			{
				_Uap11_CurrentDirectoryPath = value;
			}
		}
	}

	public string Uap11_Parameters
	{
		get
		{
			return _Uap11_Parameters;
		}
		set
		{
			// Both BaseNamedObjectsIsolation properties below use the same validator and differ
			// only in the namespace they are written under.
			if (value == null || GeneralTypes.Statics.Validate_NonEmpty_String(value))
			{
				_Uap11_Parameters = value;
			}
		}
	}

	public string Uap16_BaseNamedObjectsIsolation
	{
		get
		{
			return _Uap16_BaseNamedObjectsIsolation;
		}
		set
		{
			if (value == null || GeneralTypes.Statics.Validate_BaseNamedObjectsIsolation_String(value))
			{
				_Uap16_BaseNamedObjectsIsolation = value;
			}
		}
	}

	public string Uap17_BaseNamedObjectsIsolation
	{
		get
		{
			return _Uap17_BaseNamedObjectsIsolation;
		}
		set
		{
			if (value == null || GeneralTypes.Statics.Validate_BaseNamedObjectsIsolation_String(value))
			{
				_Uap17_BaseNamedObjectsIsolation = value;
			}
		}
	}

	public string Desktop11_AppLifecycleBehavior
	{
		get
		{
			return _Desktop11_AppLifecycleBehavior;
		}
		set
		{
			// A rejected value is dropped without notice. The reader assigns this property without
			// comparing the result.
			if (value == null || GeneralTypes.Statics.Validate_AppLifecycleBehavior_String(value))
			{
				_Desktop11_AppLifecycleBehavior = value;
			}
		}
	}

	/// <summary>
	/// Child objects parsed from the element's children. Each is null when its element was absent,
	/// and CreateNode emits only the non-null ones.
	/// </summary>
	public Uap7.Properties Uap7_Properties { get; set; }

	public Uap.VisualElementsChoice Uap_VisualElementsChoice { get; set; }

	public Uap3.VisualElementsChoice Uap3_VisualElementsChoice { get; set; }

	public ApplicationExtensions Extensions { get; set; }

	/// <summary>
	/// A single COM extension object held directly on the application, apart from the COM lists
	/// inside Extensions. The Find methods search it first and CreateNode writes it as its own
	/// Extensions element.
	/// </summary>
	public Com.ApplicationExtension Com_ApplicationExtensionList { get; set; }

	public Com2.ApplicationExtension Com2_ApplicationExtensionList { get; set; }

	public Com4.ApplicationExtension Com4_ApplicationExtensionList { get; set; }

	/// <summary>
	/// Created on demand by the reader when the first uap10 TrustLevel, RuntimeBehavior, HostId or
	/// Parameters attribute arrives. The later ones fill the same instance.
	/// </summary>
	public Uap10.TrustLevelGroup Uap10_TrustLevelGroup { get; set; }

	public Uap.ApplicationContentUriRules Uap_ApplicationContentUriRules { get; set; }

	/// <summary>
	/// Starts as true. Clear does not reset it, and DeepClone copies it.
	/// </summary>
	public bool NotDefault { get; set; } = true;

	public bool IsVisibility_NotDefault
	{
		get
		{
			if (NotDefault)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// With a null Id this gives just "ChangeImage_".
	/// </summary>
	public string GetAutomationId => "ChangeImage_" + Id;

	public bool GetIsThereAVisualElementsShortcut
	{
		get
		{
			// A uap VisualElements whose AppListEntry is "none" does not count here, so the check
			// falls through to the uap3 case.
			if (Uap_VisualElementsChoice != null && !Uap_VisualElementsChoice.GetIsAppListEntryNone)
			{
				return true;
			}
			// In the uap3 case the result is true whenever the wrapped uap choice exists.
			if (Uap3_VisualElementsChoice != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
			{
				_ = Uap3_VisualElementsChoice.Uap_VisualElementsChoice.GetIsAppListEntryNone;
				return true;
			}
			return false;
		}
	}

	public bool GetIsThereAVisualElementsShortcutFolder
	{
		get
		{
			// Having a uap VisualElements always gives false, even if a uap3 VisualGroup is also
			// set. Only the uap3 form with a VisualGroup yields true.
			if (Uap_VisualElementsChoice != null)
			{
				return false;
			}
			if (Uap3_VisualElementsChoice != null && Uap3_VisualElementsChoice.VisualGroup != null)
			{
				return true;
			}
			return false;
		}
	}

	public bool AnyExtensions
	{
		get
		{
			// Looks only at Extensions. The directly held COM extension objects are not counted
			// here, unlike in HasAnyExtensions().
			if (Extensions == null)
			{
				return false;
			}
			if (Extensions.HasAnyExtensions())
			{
				return true;
			}
			return false;
		}
	}

	public Application(System.Xml.XmlNode app, string unpackfolder)
	{
		// Clear runs first so every validated field starts as null. A node that lacks an attribute
		// then leaves that property null.
		Clear();
		_UnpackFolder = unpackfolder;
		// A null node gives an empty instance without the Id requirement check. DeepClone uses
		// this to get a blank object to fill.
		if (app != null)
		{
			ReadInXmlNodeData(app);
		}
	}

	/// <summary>
	/// Resets the scalar properties, Extensions, Uap7_Properties, the trust-level group and the
	/// content URI rules. The visual-element choices, the three direct COM extension objects,
	/// NotDefault and the cached image are left as they are.
	/// </summary>
	public void Clear()
	{
		IsBadEntry = false;
		XmlCommentList.Clear();
		// Null passes every setter's guard, so these assignments always take effect.
		Id = null;
		Extensions = null;
		Uap7_Properties = null;
		Executable = null;
		EntryPoint = null;
		StartPage = null;
		ResourceGroup = null;
		Desktop4_Subsystem = null;
		Iot2_Subsystem = null;
		Uap10_Subsystem = null;
		Desktop4_SupportsMultipleInstances = null;
		Iot2_SupportsMultipleInstances = null;
		Uap10_SupportsMultipleInstances = null;
		Uap10_TrustLevelGroup = null;
		Uap11_CurrentDirectoryPath = null;
		Uap11_Parameters = null;
		Uap16_BaseNamedObjectsIsolation = null;
		Uap17_BaseNamedObjectsIsolation = null;
		Desktop11_AppLifecycleBehavior = null;
		Uap_ApplicationContentUriRules = null;
	}

	public Application DeepClone()
	{
		// Gets a blank instance with the same unpack folder. A null node means no parsing and no
		// requirement check.
		Application clone = new Application(null, _UnpackFolder);
		clone.IsBadEntry = IsBadEntry;
		// A new list, so adding comments to the clone does not change the source.
		clone.XmlCommentList = new List<string>(XmlCommentList);
		// Goes through the validating setter again. The value already passed once, so it is kept.
		clone.Id = Id;
		// Each nested object is copied by its own DeepClone. A null source leaves the clone's
		// property null.
		if (Uap_VisualElementsChoice != null)
		{
			clone.Uap_VisualElementsChoice = Uap_VisualElementsChoice.DeepClone();
		}
		if (Uap3_VisualElementsChoice != null)
		{
			clone.Uap3_VisualElementsChoice = Uap3_VisualElementsChoice.DeepClone();
		}
		if (Extensions != null)
		{
			clone.Extensions = Extensions.DeepClone();
		}
		if (Com_ApplicationExtensionList != null)
		{
			clone.Com_ApplicationExtensionList = Com_ApplicationExtensionList.DeepClone();
		}
		if (Com2_ApplicationExtensionList != null)
		{
			clone.Com2_ApplicationExtensionList = Com2_ApplicationExtensionList.DeepClone();
		}
		if (Com4_ApplicationExtensionList != null)
		{
			clone.Com4_ApplicationExtensionList = Com4_ApplicationExtensionList.DeepClone();
		}
		if (Uap7_Properties != null)
		{
			clone.Uap7_Properties = Uap7_Properties.DeepClone();
		}
		// Strings are immutable and nullable booleans are values, so plain assignment is enough
		// here. The cached image source is not copied, so the clone loads its icon again on first
		// read.
		clone.Executable = Executable;
		clone.EntryPoint = EntryPoint;
		clone.StartPage = StartPage;
		clone.ResourceGroup = ResourceGroup;
		clone.Desktop4_Subsystem = Desktop4_Subsystem;
		clone.Iot2_Subsystem = Iot2_Subsystem;
		clone.Uap10_Subsystem = Uap10_Subsystem;
		clone.Desktop4_SupportsMultipleInstances = Desktop4_SupportsMultipleInstances;
		clone.Iot2_SupportsMultipleInstances = Iot2_SupportsMultipleInstances;
		clone.Uap10_SupportsMultipleInstances = Uap10_SupportsMultipleInstances;
		if (Uap10_TrustLevelGroup != null)
		{
			clone.Uap10_TrustLevelGroup = Uap10_TrustLevelGroup.DeepClone();
		}
		clone.Uap11_CurrentDirectoryPath = Uap11_CurrentDirectoryPath;
		clone.Uap11_Parameters = Uap11_Parameters;
		clone.Uap16_BaseNamedObjectsIsolation = Uap16_BaseNamedObjectsIsolation;
		clone.Uap17_BaseNamedObjectsIsolation = Uap17_BaseNamedObjectsIsolation;
		clone.Desktop11_AppLifecycleBehavior = Desktop11_AppLifecycleBehavior;
		if (Uap_ApplicationContentUriRules != null)
		{
			clone.Uap_ApplicationContentUriRules = Uap_ApplicationContentUriRules.DeepClone();
		}
		clone.NotDefault = NotDefault;
		return clone;
	}

	public System.Xml.XmlNode CreateNode(System.Xml.XmlDocument WriteManifestDoc, NameSpaces NameSpaceDefinitions)
	{
		// The uap namespace is resolved before anything else because foundNameSpace is passed to
		// the VisualElements and ApplicationContentUriRules writers further down.
		NameSpace foundNameSpace = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
		if (foundNameSpace == null)
		{
			// If the URI is not yet known it is added under a fixed prefix and looked up again, so
			// foundNameSpace is never null after this block.
			NameSpaceDefinitions.AddToList("uap", Uap.DeclareNameSpace.uri);
			foundNameSpace = NameSpaceDefinitions.FindByUrl(Uap.DeclareNameSpace.uri);
		}
		System.Xml.XmlNode applicationNode = WriteManifestDoc.CreateNode(System.Xml.XmlNodeType.Element, "Application", null);
		// Unprefixed attributes are written only when their property is non-null, in a fixed
		// order: Id, Executable, EntryPoint, StartPage, ResourceGroup.
		if (Id != null)
		{
			System.Xml.XmlAttribute idAttribute = WriteManifestDoc.CreateAttribute("Id");
			idAttribute.Value = Id;
			applicationNode.Attributes.Append(idAttribute);
		}
		if (Executable != null)
		{
			System.Xml.XmlAttribute executableAttribute = WriteManifestDoc.CreateAttribute("Executable");
			executableAttribute.Value = Executable;
			applicationNode.Attributes.Append(executableAttribute);
		}
		if (EntryPoint != null)
		{
			System.Xml.XmlAttribute entryPointAttribute = WriteManifestDoc.CreateAttribute("EntryPoint");
			entryPointAttribute.Value = EntryPoint;
			applicationNode.Attributes.Append(entryPointAttribute);
		}
		if (StartPage != null)
		{
			System.Xml.XmlAttribute startPageAttribute = WriteManifestDoc.CreateAttribute("StartPage");
			startPageAttribute.Value = StartPage;
			applicationNode.Attributes.Append(startPageAttribute);
		}
		if (ResourceGroup != null)
		{
			System.Xml.XmlAttribute resourceGroupAttribute = WriteManifestDoc.CreateAttribute("ResourceGroup");
			resourceGroupAttribute.Value = ResourceGroup;
			applicationNode.Attributes.Append(resourceGroupAttribute);
		}
		if (Desktop4_Subsystem != null)
		{
			// Prefixed attributes follow the same pattern: find the namespace by URI, add it with
			// a fixed prefix if missing, then create the attribute with the registered Key and
			// Value. If the URI was already registered under another prefix, that prefix is used.
			NameSpace foundNameSpaceD4 = NameSpaceDefinitions.FindByUrl(Desktop4.DeclareNameSpace.uri);
			if (foundNameSpaceD4 == null)
			{
				NameSpaceDefinitions.AddToList("desktop4", Desktop4.DeclareNameSpace.uri);
				foundNameSpaceD4 = NameSpaceDefinitions.FindByUrl(Desktop4.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute subsystemAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceD4.Key, "Subsystem", foundNameSpaceD4.Value);
			subsystemAttribute.Value = Desktop4_Subsystem;
			applicationNode.Attributes.Append(subsystemAttribute);
		}
		if (Iot2_Subsystem != null)
		{
			NameSpace foundNameSpaceI2 = NameSpaceDefinitions.FindByUrl(Iot2.DeclareNameSpace.uri);
			if (foundNameSpaceI2 == null)
			{
				NameSpaceDefinitions.AddToList("iot2", Iot2.DeclareNameSpace.uri);
				foundNameSpaceI2 = NameSpaceDefinitions.FindByUrl(Iot2.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute subsystemAttribute2 = WriteManifestDoc.CreateAttribute(foundNameSpaceI2.Key, "Subsystem", foundNameSpaceI2.Value);
			subsystemAttribute2.Value = Iot2_Subsystem;
			applicationNode.Attributes.Append(subsystemAttribute2);
		}
		if (Uap10_Subsystem != null)
		{
			NameSpace foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			if (foundNameSpaceU10 == null)
			{
				NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
				foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute subsystemAttribute3 = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "Subsystem", foundNameSpaceU10.Value);
			subsystemAttribute3.Value = Uap10_Subsystem;
			applicationNode.Attributes.Append(subsystemAttribute3);
		}
		// HasValue separates "not set" from false, so an explicit false is still written.
		if (Desktop4_SupportsMultipleInstances.HasValue)
		{
			NameSpace foundNameSpaceD4 = NameSpaceDefinitions.FindByUrl(Desktop4.DeclareNameSpace.uri);
			if (foundNameSpaceD4 == null)
			{
				NameSpaceDefinitions.AddToList("desktop4", Desktop4.DeclareNameSpace.uri);
				foundNameSpaceD4 = NameSpaceDefinitions.FindByUrl(Desktop4.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute smiAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceD4.Key, "SupportsMultipleInstances", foundNameSpaceD4.Value);
			// The nullable bool's ToString gives "True" or "False". ToLower turns that into the
			// "true" or "false" form used in XML.
			smiAttribute.Value = Desktop4_SupportsMultipleInstances.ToString().ToLower();
			applicationNode.Attributes.Append(smiAttribute);
		}
		if (Iot2_SupportsMultipleInstances.HasValue)
		{
			NameSpace foundNameSpaceI2 = NameSpaceDefinitions.FindByUrl(Iot2.DeclareNameSpace.uri);
			if (foundNameSpaceI2 == null)
			{
				NameSpaceDefinitions.AddToList("iot2", Iot2.DeclareNameSpace.uri);
				foundNameSpaceI2 = NameSpaceDefinitions.FindByUrl(Iot2.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute smiAttribute2 = WriteManifestDoc.CreateAttribute(foundNameSpaceI2.Key, "SupportsMultipleInstances", foundNameSpaceI2.Value);
			smiAttribute2.Value = Iot2_SupportsMultipleInstances.ToString().ToLower();
			applicationNode.Attributes.Append(smiAttribute2);
		}
		if (Uap10_SupportsMultipleInstances.HasValue)
		{
			NameSpace foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			if (foundNameSpaceU10 == null)
			{
				NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
				foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute smiAttribute3 = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "SupportsMultipleInstances", foundNameSpaceU10.Value);
			smiAttribute3.Value = Uap10_SupportsMultipleInstances.ToString().ToLower();
			applicationNode.Attributes.Append(smiAttribute3);
		}
		// The uap11 namespace is looked up again in each block, so either attribute can appear
		// without the other.
		if (Uap11_CurrentDirectoryPath != null)
		{
			NameSpace foundNameSpaceU11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
			if (foundNameSpaceU11 == null)
			{
				NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
				foundNameSpaceU11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute Uap11cdpAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU11.Key, "CurrentDirectoryPath", foundNameSpaceU11.Value);
			Uap11cdpAttribute.Value = Uap11_CurrentDirectoryPath;
			applicationNode.Attributes.Append(Uap11cdpAttribute);
		}
		if (Uap11_Parameters != null)
		{
			NameSpace foundNameSpaceU11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
			if (foundNameSpaceU11 == null)
			{
				NameSpaceDefinitions.AddToList("uap11", Uap11.DeclareNameSpace.uri);
				foundNameSpaceU11 = NameSpaceDefinitions.FindByUrl(Uap11.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute Uap11pAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU11.Key, "Parameters", foundNameSpaceU11.Value);
			Uap11pAttribute.Value = Uap11_Parameters;
			applicationNode.Attributes.Append(Uap11pAttribute);
		}
		if (Uap16_BaseNamedObjectsIsolation != null)
		{
			NameSpace foundNameSpaceU16 = NameSpaceDefinitions.FindByUrl(Uap16.DeclareNameSpace.uri);
			if (foundNameSpaceU16 == null)
			{
				NameSpaceDefinitions.AddToList("uap16", Uap16.DeclareNameSpace.uri);
				foundNameSpaceU16 = NameSpaceDefinitions.FindByUrl(Uap16.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute Uap16bniAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU16.Key, "BaseNamedObjectsIsolation", foundNameSpaceU16.Value);
			Uap16bniAttribute.Value = Uap16_BaseNamedObjectsIsolation;
			applicationNode.Attributes.Append(Uap16bniAttribute);
		}
		if (Uap17_BaseNamedObjectsIsolation != null)
		{
			NameSpace foundNameSpaceU17 = NameSpaceDefinitions.FindByUrl(Uap17.DeclareNameSpace.uri);
			if (foundNameSpaceU17 == null)
			{
				NameSpaceDefinitions.AddToList("uap17", Uap17.DeclareNameSpace.uri);
				foundNameSpaceU17 = NameSpaceDefinitions.FindByUrl(Uap17.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute Uap17bniAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU17.Key, "BaseNamedObjectsIsolation", foundNameSpaceU17.Value);
			Uap17bniAttribute.Value = Uap17_BaseNamedObjectsIsolation;
			applicationNode.Attributes.Append(Uap17bniAttribute);
		}
		if (Desktop11_AppLifecycleBehavior != null)
		{
			NameSpace foundNameSpaceD11 = NameSpaceDefinitions.FindByUrl(Desktop11.DeclareNameSpace.uri);
			if (foundNameSpaceD11 == null)
			{
				NameSpaceDefinitions.AddToList("desktop11", Desktop11.DeclareNameSpace.uri);
				foundNameSpaceD11 = NameSpaceDefinitions.FindByUrl(Desktop11.DeclareNameSpace.uri);
			}
			System.Xml.XmlAttribute Desktop11Attribute = WriteManifestDoc.CreateAttribute(foundNameSpaceD11.Key, "AppLifecycleBehavior", foundNameSpaceD11.Value);
			Desktop11Attribute.Value = Desktop11_AppLifecycleBehavior;
			applicationNode.Attributes.Append(Desktop11Attribute);
		}
		// The uap10 namespace is registered as soon as the group object exists, even if all four
		// members are null and no attribute is then written.
		if (Uap10_TrustLevelGroup != null)
		{
			NameSpace foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			if (foundNameSpaceU10 == null)
			{
				NameSpaceDefinitions.AddToList("uap10", Uap10.DeclareNameSpace.uri);
				foundNameSpaceU10 = NameSpaceDefinitions.FindByUrl(Uap10.DeclareNameSpace.uri);
			}
			// Each member becomes its own uap10 attribute, written only when non-null.
			if (Uap10_TrustLevelGroup.TrustLevel != null)
			{
				System.Xml.XmlAttribute Uap10tlAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "TrustLevel", foundNameSpaceU10.Value);
				Uap10tlAttribute.Value = Uap10_TrustLevelGroup.TrustLevel.ToString();
				applicationNode.Attributes.Append(Uap10tlAttribute);
			}
			if (Uap10_TrustLevelGroup.RuntimeBehavior != null)
			{
				System.Xml.XmlAttribute Uap10rbAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "RuntimeBehavior", foundNameSpaceU10.Value);
				Uap10rbAttribute.Value = Uap10_TrustLevelGroup.RuntimeBehavior.ToString();
				applicationNode.Attributes.Append(Uap10rbAttribute);
			}
			if (Uap10_TrustLevelGroup.HostId != null)
			{
				System.Xml.XmlAttribute Uap10hiAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "HostId", foundNameSpaceU10.Value);
				Uap10hiAttribute.Value = Uap10_TrustLevelGroup.HostId.ToString();
				applicationNode.Attributes.Append(Uap10hiAttribute);
			}
			if (Uap10_TrustLevelGroup.Parameters != null)
			{
				System.Xml.XmlAttribute Uap10pAttribute = WriteManifestDoc.CreateAttribute(foundNameSpaceU10.Key, "Parameters", foundNameSpaceU10.Value);
				Uap10pAttribute.Value = Uap10_TrustLevelGroup.Parameters.ToString();
				applicationNode.Attributes.Append(Uap10pAttribute);
			}
		}
		// Writing changes the model: a disabled uap VisualElements gets AppListEntry set to "none"
		// before it is written. An enabled one keeps whatever AppListEntry it had.
		if (Uap_VisualElementsChoice != null)
		{
			if (!Uap_VisualElementsChoice.Enabled)
			{
				Uap_VisualElementsChoice.AppListEntry = "none";
			}
			System.Xml.XmlNode ueNode = Uap_VisualElementsChoice.CreateNode(WriteManifestDoc, NameSpaceDefinitions, foundNameSpace);
			applicationNode.AppendChild(ueNode);
		}
		if (Uap3_VisualElementsChoice != null)
		{
			// A uap3 wrapper with no inner uap choice produces no element at all, even if other
			// parts of it are set.
			if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
			{
				// Unlike the uap branch, an enabled uap3 element has AppListEntry cleared to null,
				// and a disabled one is forced to "none".
				if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Enabled)
				{
					Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = null;
				}
				else
				{
					Uap3_VisualElementsChoice.Uap_VisualElementsChoice.AppListEntry = "none";
				}
				// Registers the uap3 prefix before the child writer runs. The lookup result is not
				// used because Uap3's CreateNode gets the whole NameSpaces object.
				if (NameSpaceDefinitions.FindByUrl(Uap3.DeclareNameSpace.uri) == null)
				{
					NameSpaceDefinitions.AddToList("uap3", Uap3.DeclareNameSpace.uri);
					_ = NameSpaceDefinitions.FindByUrl(Uap3.DeclareNameSpace.uri);
				}
				System.Xml.XmlNode ueNode = Uap3_VisualElementsChoice.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
				applicationNode.AppendChild(ueNode);
			}
		}
		if (Uap_ApplicationContentUriRules != null)
		{
			System.Xml.XmlNode acurNode = Uap_ApplicationContentUriRules.CreateNode(WriteManifestDoc, NameSpaceDefinitions, foundNameSpace);
			applicationNode.AppendChild(acurNode);
		}
		// Child elements are appended in a fixed order: VisualElements, uap3 VisualElements,
		// content URI rules, Extensions, then each direct COM extension as a separate Extensions
		// element, then Properties, then comments.
		if (Extensions != null)
		{
			System.Xml.XmlNode extensionsNode = Extensions.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
			applicationNode.AppendChild(extensionsNode);
		}
		if (Com_ApplicationExtensionList != null)
		{
			System.Xml.XmlNode extnode = Com_ApplicationExtensionList.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extensions");
			applicationNode.AppendChild(extnode);
		}
		if (Com2_ApplicationExtensionList != null)
		{
			System.Xml.XmlNode extnode = Com2_ApplicationExtensionList.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extensions");
			applicationNode.AppendChild(extnode);
		}
		if (Com4_ApplicationExtensionList != null)
		{
			System.Xml.XmlNode extnode = Com4_ApplicationExtensionList.CreateNode(WriteManifestDoc, NameSpaceDefinitions, "Extensions");
			applicationNode.AppendChild(extnode);
		}
		if (Uap7_Properties != null)
		{
			System.Xml.XmlNode u7pnode = Uap7_Properties.CreateNode(WriteManifestDoc, NameSpaceDefinitions);
			applicationNode.AppendChild(u7pnode);
		}
		// Comments come last, after every child element, whatever their first position in the
		// source.
		if (XmlCommentList != null)
		{
			foreach (string comment in XmlCommentList)
			{
				System.Xml.XmlComment newChild = WriteManifestDoc.CreateComment(comment);
				applicationNode.AppendChild(newChild);
			}
		}
		return applicationNode;
	}

	/// <summary>
	/// Collapsed rather than Hidden, so in WPF a missing uap VisualElements takes up no layout
	/// space.
	/// </summary>
	public System.Windows.Visibility Visibility_Uap_VisualElementsChoice
	{
		get
		{
			if (Uap_VisualElementsChoice != null)
			{
				return System.Windows.Visibility.Visible;
			}
			return System.Windows.Visibility.Collapsed;
		}
	}

	public bool IsVisibility_Uap_VisualElementsChoice
	{
		get
		{
			if (Uap_VisualElementsChoice != null)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Preference order is Square150x150Logo, then Square44x44Logo, then the DefaultTile's
	/// Square71x71Logo, Square310x310Logo and Wide310x150Logo. The first non-empty path wins. A uap
	/// choice, if present, is used in place of the uap3 one.
	/// </summary>
	public System.Windows.Media.ImageSource Uap_VisualElementImageSource
	{
		get
		{
			if (_imageSource == null)
			{
				if (Uap_VisualElementsChoice != null)
				{
					if (Uap_VisualElementsChoice.Square150x150Logo != null && Uap_VisualElementsChoice.Square150x150Logo.Length > 0)
					{
						// The path is the unpack folder, a backslash, then the manifest's relative
						// path. For example, "C:\pkg" and "Assets\Logo.png" give
						// "C:\pkg\Assets\Logo.png". The result is cached even if it is null.
						_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap_VisualElementsChoice.Square150x150Logo);
						return (System.Windows.Media.ImageSource)_imageSource;
					}
					if (Uap_VisualElementsChoice.Square44x44Logo != null && Uap_VisualElementsChoice.Square44x44Logo.Length > 0)
					{
						_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap_VisualElementsChoice.Square44x44Logo);
						return (System.Windows.Media.ImageSource)_imageSource;
					}
					if (Uap_VisualElementsChoice.DefaultTile != null)
					{
						if (Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null && Uap_VisualElementsChoice.DefaultTile.Square71x71Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap_VisualElementsChoice.DefaultTile.Square71x71Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
						if (Uap_VisualElementsChoice.DefaultTile.Square310x310Logo != null && Uap_VisualElementsChoice.DefaultTile.Square310x310Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap_VisualElementsChoice.DefaultTile.Square310x310Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
						if (Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo != null && Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
					}
				}
				else if (Uap3_VisualElementsChoice != null)
				{
					if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo.Length > 0)
					{
						_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo);
						return (System.Windows.Media.ImageSource)_imageSource;
					}
					if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo.Length > 0)
					{
						_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo);
						return (System.Windows.Media.ImageSource)_imageSource;
					}
					if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile != null)
					{
						if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
						if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
						if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo.Length > 0)
						{
							_imageSource = Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Wide310x150Logo);
							return (System.Windows.Media.ImageSource)_imageSource;
						}
					}
				}
				// No logo path was found, so nothing is cached and the next read searches again.
				return null;
			}
			return (System.Windows.Media.ImageSource)_imageSource;
		}
		set
		{
			// Lets callers replace the shown image. Setting null makes the next read search the
			// manifest paths again.
			_imageSource = value;
		}
	}

	public System.Windows.Visibility Visibility_Uap3_VisualElementsChoice
	{
		get
		{
			if (Uap3_VisualElementsChoice != null)
			{
				return System.Windows.Visibility.Visible;
			}
			return System.Windows.Visibility.Collapsed;
		}
	}

	public bool IsVisibility_Uap3_VisualElementsChoice
	{
		get
		{
			if (Uap3_VisualElementsChoice != null)
			{
				return true;
			}
			return false;
		}
	}

	public System.Windows.Visibility Visibility_Desktop7Shortcuts
	{
		get
		{
			if (IsVisibility_Desktop7Shortcuts)
			{
				return System.Windows.Visibility.Visible;
			}
			return System.Windows.Visibility.Collapsed;
		}
	}

	public bool IsVisibility_Desktop7Shortcuts
	{
		get
		{
			if (Extensions != null && Extensions.Get_Desktop7ShortcutList.Count > 0)
			{
				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Unlike Uap_VisualElementImageSource, this is not cached, so each read calls
	/// GetIconFromSource again. It also stops at Square310x310Logo and never tries Wide310x150Logo.
	/// </summary>
	public System.Windows.Media.ImageSource Uap3_VisualElementImageSource
	{
		get
		{
			if (Uap3_VisualElementsChoice != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
			{
				if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo.Length > 0)
				{
					return Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square150x150Logo);
				}
				if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo.Length > 0)
				{
					return Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.Square44x44Logo);
				}
				if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile != null)
				{
					if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo.Length > 0)
					{
						return Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square71x71Logo);
					}
					if (Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo.Length > 0)
					{
						return Statics.StaticClass.GetIconFromSource(_UnpackFolder + "\\" + Uap3_VisualElementsChoice.Uap_VisualElementsChoice.DefaultTile.Square310x310Logo);
					}
				}
			}
			return null;
		}
	}

	public string EffectiveBackgroundRGB
	{
		get
		{
			// A uap colour wins. The uap3 inner colour is used only when the uap choice is absent
			// or has no colour.
			if (Uap_VisualElementsChoice != null && Uap_VisualElementsChoice.BackgroundColor != null)
			{
				return Uap_VisualElementsChoice.BackgroundColor;
			}
			if (Uap3_VisualElementsChoice != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor != null)
			{
				return Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor;
			}
			return null;
		}
		set
		{
			string ret = value;
			// "Transparent" is stored as an empty string. EffectiveBackgroundDisplayString turns
			// empty back into "Transparent", so the pair round-trips.
			if (value == "Transparent")
			{
				ret = "";
			}
			// The value goes to the uap choice whenever it exists, even if the getter was showing
			// the uap3 colour. With neither choice present, the set does nothing.
			if (Uap_VisualElementsChoice != null)
			{
				Uap_VisualElementsChoice.BackgroundColor = ret;
			}
			else if (Uap3_VisualElementsChoice != null && Uap3_VisualElementsChoice.Uap_VisualElementsChoice != null)
			{
				Uap3_VisualElementsChoice.Uap_VisualElementsChoice.BackgroundColor = ret;
			}
		}
	}

	public string EffectiveBackgroundDisplayString
	{
		get
		{
			string ret = EffectiveBackgroundRGB;
			// Null and empty both show as "Transparent". Any other stored text, for example
			// "#0078D4", is returned unchanged.
			if (ret != null && ret.Length > 0)
			{
				return ret;
			}
			return "Transparent";
		}
	}

	public string ExecutableNoFolder
	{
		get
		{
			string ret = "";
			if (Executable != null)
			{
				// The split happens only if the last backslash is neither the first character nor
				// the last. "bin\app.exe" gives "app.exe". "app.exe", "\app.exe" and "bin\" are
				// all returned whole, and a null Executable gives "".
				int backslashIndex = Executable.LastIndexOf('\\');
				if (backslashIndex > 0 && backslashIndex + 1 < Executable.Length)
				{
					ret = Executable.Substring(backslashIndex + 1);
				}
				else
				{
					ret = Executable;
				}
			}
			return ret;
		}
	}

	public string ExecutableFolderOnly
	{
		get
		{
			string ret = "";
			if (Executable != null)
			{
				// Uses the same split rule as ExecutableNoFolder: "a\b\c.exe" gives "a\b". With no
				// usable backslash the whole Executable is returned, so "app.exe" gives "app.exe",
				// not an empty folder.
				int backslashIndex = Executable.LastIndexOf('\\');
				if (backslashIndex > 0 && backslashIndex + 1 < Executable.Length)
				{
					ret = Executable.Substring(0, backslashIndex);
				}
				else
				{
					ret = Executable;
				}
			}
			return ret;
		}
	}

	public bool HasAnyExtensions()
	{
		// The direct COM extension objects count only when Extensions itself is non-null. With
		// Extensions null the result is false even if those objects are set.
		if (Extensions != null)
		{
			if (Extensions.HasAnyExtensions())
			{
				return true;
			}
			if (Com_ApplicationExtensionList != null)
			{
				return true;
			}
			if (Com2_ApplicationExtensionList != null)
			{
				return true;
			}
			if (Com4_ApplicationExtensionList != null)
			{
				return true;
			}
		}
		return false;
	}

	public bool HasFileTypeRegisteredInManifestWithDefault(string ftaname)
	{
		// uap3 associations are checked before plain uap ones. Only the first match is looked at.
		Uap3.FileTypeAssociation u3fta = GetRegisteredUap3FileType(ftaname);
		if (u3fta != null)
		{
			// true only when AllowSilentDefaultTakeOver is explicitly true. An association with
			// false or null counts as registered with a default, so the method returns true.
			if (u3fta.BaseUAP_FileAssociation.Desktop2_AllowSilentDefaultTakeOver == true)
			{
				return false;
			}
			return true;
		}
		Uap.FileTypeAssociation ufta = GetRegisteredUapFileType(ftaname);
		if (ufta != null)
		{
			if (ufta.Desktop2_AllowSilentDefaultTakeOver == true)
			{
				return false;
			}
			return true;
		}
		return false;
	}

	public bool HasFileTypeRegistered(string ftaname)
	{
		// true if either the uap3 or the uap association list has the type, using the
		// dot-insensitive match of the lookup methods.
		if (GetRegisteredUap3FileType(ftaname) != null)
		{
			return true;
		}
		if (GetRegisteredUapFileType(ftaname) != null)
		{
			return true;
		}
		return false;
	}

	public bool HasFileTypeAndVerbRegistered(string ftaname, string verb)
	{
		// The verb check searches all associations for this type on its own, so it is not tied to
		// the association the first call found. Both branches therefore give the same answer
		// whenever the type is registered.
		if (GetRegisteredUap3FileType(ftaname) != null && HasUapVerbRegistered(ftaname, verb))
		{
			return true;
		}
		if (GetRegisteredUapFileType(ftaname) != null && HasUapVerbRegistered(ftaname, verb))
		{
			return true;
		}
		return false;
	}

	public Uap.FileTypeAssociation GetRegisteredUapFileType(string ftaname)
	{
		if (Extensions != null)
		{
			foreach (Uap.ApplicationExtension ext in Extensions.Uap_ExtensionsList)
			{
				// Category is compared case-sensitively with Equals.
				if (ext.Category.Equals("windows.fileTypeAssociation"))
				{
					foreach (Uap.FileTypeAssociation fta in ext.Uap_FileTypeAssociationList)
					{
						// An association without a SupportedFileTypes list is skipped, not treated
						// as an error.
						if (fta.SupportedFileTypesList == null)
						{
							continue;
						}
						foreach (Uap.FileType ft in fta.SupportedFileTypesList.FileTypes)
						{
							// Case-insensitive, and a leading dot is optional on either side.
							// ".TXT" matches ".txt" directly; query "txt" matches ".txt" through
							// "." + query; manifest "txt" matches query ".txt" through "." +
							// value.
							if (ft.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
							{
								// Returns the first association, in document order, that lists the
								// type.
								return fta;
							}
						}
					}
				}
			}
		}
		return null;
	}

	public Uap3.FileTypeAssociation GetRegisteredUap3FileType(string ftaname)
	{
		if (Extensions != null)
		{
			foreach (Uap3.ApplicationExtension ext in Extensions.Uap3_ExtensionsList)
			{
				if (!ext.Category.Equals("windows.fileTypeAssociation"))
				{
					continue;
				}
				foreach (Uap3.FileTypeAssociation fta in ext.Uap3_FileTypeAssociationList)
				{
					// uap3 associations keep their file types on the wrapped
					// BaseUAP_FileAssociation, so the null check and the search go through it.
					if (fta.BaseUAP_FileAssociation.SupportedFileTypesList == null)
					{
						continue;
					}
					foreach (Uap.FileType ft in fta.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes)
					{
						if (ft.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
						{
							return fta;
						}
					}
				}
			}
		}
		return null;
	}

	public bool HasUapVerbRegistered(string ftaname, string verb)
	{
		if (Extensions != null)
		{
			// uap3 associations are searched first, then plain uap ones. The first matching verb
			// ends the search.
			foreach (Uap3.ApplicationExtension ext in Extensions.Uap3_ExtensionsList)
			{
				if (!ext.Category.Equals("windows.fileTypeAssociation"))
				{
					continue;
				}
				foreach (Uap3.FileTypeAssociation fta in ext.Uap3_FileTypeAssociationList)
				{
					if (fta.BaseUAP_FileAssociation.SupportedFileTypesList == null)
					{
						continue;
					}
					bool isFound = false;
					// Scans every file type without stopping early. isFound only records whether
					// any of them matched.
					foreach (Uap.FileType ft in fta.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes)
					{
						if (ft.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
						{
							isFound = true;
						}
					}
					if (isFound && fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs != null)
					{
						foreach (Uap2.Verb v in fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap2_Verbs)
						{
							// For uap3 associations the verb matches either as given or after
							// CleanupVerbId. Verb Ids are compared case-sensitively.
							if (v.Id.Equals(verb))
							{
								return true;
							}
							if (v.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
							{
								return true;
							}
						}
						// Verbs can sit in two lists on the same SupportedVerbs object, and both
						// are searched.
						foreach (Uap3.Verb v2 in fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap3_Verbs)
						{
							if (v2.Id.Equals(verb))
							{
								return true;
							}
							if (v2.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
							{
								return true;
							}
						}
					}
				}
			}
			foreach (Uap.ApplicationExtension ext2 in Extensions.Uap_ExtensionsList)
			{
				if (!ext2.Category.Equals("windows.fileTypeAssociation"))
				{
					continue;
				}
				foreach (Uap.FileTypeAssociation fta2 in ext2.Uap_FileTypeAssociationList)
				{
					bool isFound = false;
					if (fta2.SupportedFileTypesList != null)
					{
						foreach (Uap.FileType ft2 in fta2.SupportedFileTypesList.FileTypes)
						{
							if (ft2.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft2.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft2.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
							{
								isFound = true;
							}
						}
					}
					if (!isFound || fta2.Uap2_SupportedVerbs == null)
					{
						continue;
					}
					// For plain uap associations only the exact verb text is compared;
					// CleanupVerbId is not applied here.
					foreach (Uap2.Verb v3 in fta2.Uap2_SupportedVerbs.Uap2_Verbs)
					{
						if (v3.Id.Equals(verb))
						{
							return true;
						}
					}
					foreach (Uap3.Verb v4 in fta2.Uap2_SupportedVerbs.Uap3_Verbs)
					{
						if (v4.Id.Equals(verb))
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the matched verb's Uap7_Default. The result is null both when no verb matches and
	/// when the matching verb has no Default, and callers cannot tell these apart.
	/// </summary>
	public bool? IsUapVerbRegisteredAndDefaultInManifest(string ftaname, string verb)
	{
		if (Extensions != null)
		{
			foreach (Uap3.ApplicationExtension ext in Extensions.Uap3_ExtensionsList)
			{
				if (!ext.Category.Equals("windows.fileTypeAssociation"))
				{
					continue;
				}
				foreach (Uap3.FileTypeAssociation fta in ext.Uap3_FileTypeAssociationList)
				{
					if (fta.BaseUAP_FileAssociation.SupportedFileTypesList == null)
					{
						continue;
					}
					bool isFound = false;
					foreach (Uap.FileType ft in fta.BaseUAP_FileAssociation.SupportedFileTypesList.FileTypes)
					{
						if (ft.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
						{
							isFound = true;
						}
					}
					if (isFound && fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs != null)
					{
						foreach (Uap2.Verb v in fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap2_Verbs)
						{
							if (v.Id.Equals(verb))
							{
								// The first hit wins, in this order: raw Id, then cleaned Id,
								// within each verb list. Every pass here, plain uap included, also
								// tries the cleaned Id.
								return v.Uap7_Default;
							}
							if (v.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
							{
								return v.Uap7_Default;
							}
						}
						foreach (Uap3.Verb v2 in fta.BaseUAP_FileAssociation.Uap2_SupportedVerbs.Uap3_Verbs)
						{
							if (v2.Id.Equals(verb))
							{
								return v2.Uap7_Default;
							}
							if (v2.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
							{
								return v2.Uap7_Default;
							}
						}
					}
				}
			}
			foreach (Uap.ApplicationExtension ext2 in Extensions.Uap_ExtensionsList)
			{
				if (!ext2.Category.Equals("windows.fileTypeAssociation"))
				{
					continue;
				}
				foreach (Uap.FileTypeAssociation fta2 in ext2.Uap_FileTypeAssociationList)
				{
					bool isFound = false;
					if (fta2.SupportedFileTypesList != null)
					{
						foreach (Uap.FileType ft2 in fta2.SupportedFileTypesList.FileTypes)
						{
							if (ft2.FileTypeValue.ToLower().Equals(ftaname.ToLower()) || ("." + ft2.FileTypeValue.ToLower()).Equals(ftaname.ToLower()) || ft2.FileTypeValue.ToLower().Equals("." + ftaname.ToLower()))
							{
								isFound = true;
							}
						}
					}
					if (!isFound || fta2.Uap2_SupportedVerbs == null)
					{
						continue;
					}
					foreach (Uap2.Verb v3 in fta2.Uap2_SupportedVerbs.Uap2_Verbs)
					{
						if (v3.Id.Equals(verb))
						{
							return v3.Uap7_Default;
						}
						if (v3.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
						{
							return v3.Uap7_Default;
						}
					}
					foreach (Uap3.Verb v4 in fta2.Uap2_SupportedVerbs.Uap3_Verbs)
					{
						if (v4.Id.Equals(verb))
						{
							return v4.Uap7_Default;
						}
						if (v4.Id.Equals(Statics.StaticClass.CleanupVerbId(verb)))
						{
							return v4.Uap7_Default;
						}
					}
				}
			}
		}
		return null;
	}

	public Com.SurrogateServer FindComSurrogateByClsidDefinition(string Clsid)
	{
		// The directly held COM extension is searched first and only if its Category is exactly
		// "windows.comServer". A class there must also have a Path to match.
		if (Com_ApplicationExtensionList != null && Com_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com.ComServer server2 in Com_ApplicationExtensionList.ComServerList)
			{
				// Returns the surrogate server that contains the class, not the class itself.
				// CLSIDs are compared case-insensitively.
				foreach (Com.SurrogateServer i2 in server2.SurrogateServers)
				{
					foreach (Com.SurrogateClass newClass2 in i2.Classes)
					{
						if (newClass2.BaseClass != null && newClass2.BaseClass.Id != null && newClass2.Path != null && newClass2.BaseClass.Id.ToLower().Equals(Clsid.ToLower()))
						{
							return i2;
						}
					}
				}
			}
		}
		// Second pass, through the COM extensions inside Extensions. Here a class matches without
		// needing a Path.
		if (Extensions != null && Clsid != null)
		{
			foreach (Com.ApplicationExtension ext in Extensions.Com_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com.ComServer server in ext.ComServerList)
				{
					foreach (Com.SurrogateServer i in server.SurrogateServers)
					{
						foreach (Com.SurrogateClass newClass in i.Classes)
						{
							if (newClass.BaseClass != null && newClass.BaseClass.Id != null && newClass.BaseClass.Id.ToLower().Equals(Clsid.ToLower()))
							{
								return i;
							}
						}
					}
				}
			}
		}
		return null;
	}

	public Com3.SurrogateServer FindCom3SurrogateByClsidDefinition(string Clsid)
	{
		// Same two-pass order as the Com version, but over the Com2 extensions and their Com3
		// surrogate server lists.
		if (Com2_ApplicationExtensionList != null && Com2_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com2.ComServer server2 in Com2_ApplicationExtensionList.ComServerList)
			{
				foreach (Com3.SurrogateServer i2 in server2.Com3_SurrogateServerList)
				{
					foreach (Com.SurrogateClass newClass2 in i2.Classes)
					{
						if (newClass2.BaseClass != null && newClass2.BaseClass.Id != null && newClass2.Path != null && newClass2.BaseClass.Id.ToLower().Equals(Clsid.ToLower()))
						{
							return i2;
						}
					}
				}
			}
		}
		if (Extensions != null)
		{
			foreach (Com2.ApplicationExtension ext in Extensions.Com2_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com2.ComServer server in ext.ComServerList)
				{
					foreach (Com3.SurrogateServer i in server.Com3_SurrogateServerList)
					{
						foreach (Com.SurrogateClass newClass in i.Classes)
						{
							if (newClass.BaseClass != null && newClass.BaseClass.Id != null && newClass.BaseClass.Id.ToLower().Equals(Clsid.ToLower()))
							{
								return i;
							}
						}
					}
				}
			}
		}
		return null;
	}

	public Com.ExeServer FindComExeByClsidDefinition(string Clsid)
	{
		if (Com_ApplicationExtensionList != null && Com_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com.ComServer server2 in Com_ApplicationExtensionList.ComServerList)
			{
				foreach (Com.ExeServer i2 in server2.ExeServers)
				{
					foreach (Com.OutOfProcessClass newClass2 in i2.Classes)
					{
						// Matches out-of-process classes by their own Id, case-insensitively, and
						// returns the exe server that holds them.
						if (newClass2.Id != null && newClass2.Id.ToLower().Equals(Clsid.ToLower()))
						{
							return i2;
						}
					}
				}
			}
		}
		if (Extensions != null && Clsid != null)
		{
			foreach (Com.ApplicationExtension ext in Extensions.Com_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com.ComServer server in ext.ComServerList)
				{
					foreach (Com.ExeServer i in server.ExeServers)
					{
						foreach (Com.OutOfProcessClass newClass in i.Classes)
						{
							if (newClass.Id != null && newClass.Id.ToLower().Equals(Clsid.ToLower()))
							{
								return i;
							}
						}
					}
				}
			}
		}
		return null;
	}

	public Com.ComServer FindComServerByClsidReference(string clsid)
	{
		if (Com_ApplicationExtensionList != null && Com_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com.ComServer server2 in Com_ApplicationExtensionList.ComServerList)
			{
				// What counts as a reference is decided by ComServer.HasClsidReference. This
				// method only fixes the search order: the direct object first, then the extensions
				// inside Extensions.
				if (server2.HasClsidReference(clsid))
				{
					return server2;
				}
			}
		}
		if (Extensions != null)
		{
			foreach (Com.ApplicationExtension ext in Extensions.Com_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com.ComServer server3 in ext.ComServerList)
				{
					if (server3.HasClsidReference(clsid))
					{
						return server3;
					}
				}
			}
		}
		return null;
	}

	public Com2.ComServer FindCom2ServerByClsidReference(string clsid)
	{
		if (Com2_ApplicationExtensionList != null && Com2_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com2.ComServer server2 in Com2_ApplicationExtensionList.ComServerList)
			{
				if (server2.HasClsidReference(clsid))
				{
					return server2;
				}
			}
		}
		if (Extensions != null)
		{
			foreach (Com2.ApplicationExtension ext in Extensions.Com2_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com2.ComServer server3 in ext.ComServerList)
				{
					if (server3.HasClsidReference(clsid))
					{
						return server3;
					}
				}
			}
		}
		return null;
	}

	public Com.ComServer FindComServerByClsidDefinition(string clsid)
	{
		if (Com_ApplicationExtensionList != null && Com_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com.ComServer server2 in Com_ApplicationExtensionList.ComServerList)
			{
				// Same order as the reference search, but asks each server whether it defines the
				// CLSID.
				if (server2.HasClsidDefinition(clsid))
				{
					return server2;
				}
			}
		}
		if (Extensions != null)
		{
			foreach (Com.ApplicationExtension ext in Extensions.Com_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com.ComServer server3 in ext.ComServerList)
				{
					if (server3.HasClsidDefinition(clsid))
					{
						return server3;
					}
				}
			}
		}
		return null;
	}

	public Com2.ComServer FindCom2ServerByClsidDefinition(string clsid)
	{
		if (Com2_ApplicationExtensionList != null && Com2_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com2.ComServer server2 in Com2_ApplicationExtensionList.ComServerList)
			{
				if (server2.HasClsidDefinition(clsid))
				{
					return server2;
				}
			}
		}
		if (Extensions != null)
		{
			foreach (Com2.ApplicationExtension ext in Extensions.Com2_ApplicationExtensionList)
			{
				if (!ext.Category.Equals("windows.comServer"))
				{
					continue;
				}
				foreach (Com2.ComServer server3 in ext.ComServerList)
				{
					if (server3.HasClsidDefinition(clsid))
					{
						return server3;
					}
				}
			}
		}
		return null;
	}

	public Com.Interface FindComInterfaceByIid(string Iid)
	{
		// Looks only at the directly held Com and Com2 extensions, not at the lists inside
		// Extensions.
		Com.Interface foundInterface = null;
		if (Com_ApplicationExtensionList != null && Com_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com.ComInterface comInterface in Com_ApplicationExtensionList.ComInterfaceList)
			{
				if (comInterface.InterfaceList == null)
				{
					continue;
				}
				foreach (Com.Interface intecface in comInterface.InterfaceList)
				{
					// The IID is compared with ==, exact and case-sensitive, unlike the
					// case-insensitive CLSID lookups above.
					if (intecface.Id == Iid)
					{
						return intecface;
					}
				}
			}
		}
		if (Com2_ApplicationExtensionList != null && Com2_ApplicationExtensionList.Category.Equals("windows.comServer"))
		{
			foreach (Com2.ComInterface comInterface2 in Com2_ApplicationExtensionList.ComInterfaceList)
			{
				if (comInterface2.Com_InterfaceList == null)
				{
					continue;
				}
				foreach (Com.Interface interface2 in comInterface2.Com_InterfaceList)
				{
					if (interface2.Id == Iid)
					{
						return interface2;
					}
				}
			}
		}
		return foundInterface;
	}

	public bool HasProgIdInApplication(string ProgId)
	{
		// A null ProgId gives false without searching anything.
		if (ProgId != null)
		{
			// Any exception raised while searching is swallowed and the method returns false. Only
			// the lists inside Extensions are searched, not the directly held COM extensions.
			try
			{
				if (Extensions != null)
				{
					if (Extensions.Com_ApplicationExtensionList != null)
					{
						foreach (Com.ApplicationExtension ext in Extensions.Com_ApplicationExtensionList)
						{
							if (ext.HasProgIdDefinition(ProgId))
							{
								return true;
							}
						}
					}
					if (Extensions.Com2_ApplicationExtensionList != null)
					{
						foreach (Com2.ApplicationExtension ext2 in Extensions.Com2_ApplicationExtensionList)
						{
							if (ext2.HasProgIdDefinition(ProgId))
							{
								return true;
							}
						}
					}
					if (Extensions.Com4_ApplicationExtensionList != null)
					{
						foreach (Com4.ApplicationExtension ext3 in Extensions.Com4_ApplicationExtensionList)
						{
							if (ext3.HasProgIdDefinition(ProgId))
							{
								return true;
							}
						}
					}
				}
			}
			catch
			{
			}
		}
		return false;
	}

	public bool HasClsidReference(string Clsid)
	{
		// Checks Extensions only; a null Extensions gives false.
		if (Extensions != null && Extensions.HasClsidReference(Clsid))
		{
			return true;
		}
		return false;
	}

	public Uap4.ApplicationExtension FindApplicationFontExtension()
	{
		// Returns the first Uap4 extension whose Category is exactly "windows.sharedFonts", or
		// null if there is none.
		if (Extensions.Uap4_ExtensionsList != null)
		{
			foreach (Uap4.ApplicationExtension uapExtension2 in Extensions.Uap4_ExtensionsList)
			{
				if (uapExtension2.Category.Equals("windows.sharedFonts"))
				{
					return uapExtension2;
				}
			}
		}
		return null;
	}

	public bool HasApplicationAlias(string itemExeName)
	{
		if (Extensions != null && Extensions.Uap5_ExtensionsList != null)
		{
			foreach (Uap5.ApplicationExtension ext in Extensions.Uap5_ExtensionsList)
			{
				// Extensions with a null or different category are skipped. The category must be
				// exactly "windows.appExecutionAlias".
				if (ext.Category == null || !(ext.Category == "windows.appExecutionAlias"))
				{
					continue;
				}
				foreach (Uap5.AppExecutionAlias al in ext.AppExecutionAliasList)
				{
					foreach (Uap5.ExecutionAlias al2 in al.Uap5_ExecutionAliasList)
					{
						// The alias is compared case-insensitively, so "Tool.EXE" matches
						// "tool.exe".
						if (al2.Alias != null && al2.Alias.ToLower() == itemExeName.ToLower())
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	public bool RemoveApplicationFontExtension(Uap4.ApplicationExtension ext2Remove)
	{
		if (Extensions.Uap4_ExtensionsList != null)
		{
			foreach (Uap4.ApplicationExtension uapExtension2 in Extensions.Uap4_ExtensionsList)
			{
				// Compares references, so only this exact instance is removed, not an
				// equal-looking copy.
				if (uapExtension2 == ext2Remove)
				{
					Extensions.Uap4_ExtensionsList.Remove(uapExtension2);
					// Returning right after Remove is needed: changing a List during foreach makes
					// the enumerator throw on its next step.
					return true;
				}
			}
		}
		return false;
	}

	public bool HasAService()
	{
		if (Extensions != null)
		{
			// Both desktop6 and desktop7 extension lists are checked. Any extension with Category
			// exactly "windows.service" counts.
			foreach (Desktop6.ApplicationExtension ext2 in Extensions.Desktop6_ExtensionsList)
			{
				if (ext2.Category.Equals("windows.service"))
				{
					return true;
				}
			}
			foreach (Desktop7.ApplicationExtension ext in Extensions.Desktop7_ExtensionsList)
			{
				if (ext.Category.Equals("windows.service"))
				{
					return true;
				}
			}
		}
		return false;
	}

	private void ReadInXmlNodeData(System.Xml.XmlNode app)
	{
		// Each attribute is handled inside its own try, so one failing attribute marks the entry
		// bad and the loop moves on to the next.
		foreach (System.Xml.XmlAttribute attr in app.Attributes)
		{
			try
			{
				// The switch uses the name as Trim_NS returns it. Cases that need a namespace
				// split the full name on ':' to get the prefix.
				switch (GeneralTypes.Statics.Trim_NS(attr.Name))
				{
				case "Id":
					// The setter silently rejects invalid text. Comparing the raw value with what
					// was stored shows whether it was kept: for example, an invalid Id leaves
					// null, and "x".Equals(null) is false.
					Id = attr.Value;
					if (!attr.Value.Equals(Id))
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				case "Executable":
					Executable = attr.Value;
					if (!attr.Value.Equals(Executable))
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				case "EntryPoint":
					EntryPoint = attr.Value;
					if (!attr.Value.Equals(EntryPoint))
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				case "StartPage":
					StartPage = attr.Value;
					if (!attr.Value.Equals(StartPage))
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				case "ResourceGroup":
					ResourceGroup = attr.Value;
					if (!attr.Value.Equals(ResourceGroup))
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				case "Subsystem":
				{
					// Needs exactly one colon, so an unprefixed or double-prefixed name is
					// rejected. The prefix must equal the declared one exactly, so a manifest that
					// binds the namespace to another prefix is flagged as bad.
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2)
					{
						if (splitargs[0].Equals(Desktop4.DeclareNameSpace.prefix))
						{
							Desktop4_Subsystem = attr.Value;
							if (!attr.Value.Equals(Desktop4_Subsystem))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
							}
						}
						else if (splitargs[0].Equals(Iot2.DeclareNameSpace.prefix))
						{
							Iot2_Subsystem = attr.Value;
							if (!attr.Value.Equals(Iot2_Subsystem))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
							}
						}
						else if (splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
						{
							Uap10_Subsystem = attr.Value;
							if (!attr.Value.Equals(Uap10_Subsystem))
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
							}
						}
						else
						{
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
						}
					}
					else
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				}
				case "SupportsMultipleInstances":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2)
					{
						if (splitargs[0].Equals(Desktop4.DeclareNameSpace.prefix))
						{
							// No check follows here. Whatever Convert_To_Boolean returns is stored
							// as is.
							Desktop4_SupportsMultipleInstances = GeneralTypes.Statics.Convert_To_Boolean(attr.Value);
						}
						else if (splitargs[0].Equals(Iot2.DeclareNameSpace.prefix))
						{
							Iot2_SupportsMultipleInstances = GeneralTypes.Statics.Convert_To_Boolean(attr.Value);
						}
						else if (splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
						{
							Uap10_SupportsMultipleInstances = GeneralTypes.Statics.Convert_To_Boolean(attr.Value);
						}
						else
						{
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
						}
					}
					else
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				}
				case "CurrentDirectoryPath":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2)
					{
						if (splitargs[0].Equals(Uap11.DeclareNameSpace.prefix))
						{
							// The break leaves the switch at once. A path the setter rejects is
							// dropped without setting IsBadEntry.
							Uap11_CurrentDirectoryPath = attr.Value;
							break;
						}
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					else
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				}
				case "Parameters":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2)
					{
						// The same attribute name goes to two places: with the uap10 prefix it
						// fills the trust-level group, and with uap11 it fills Uap11_Parameters.
						if (splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
						{
							if (Uap10_TrustLevelGroup == null)
							{
								Uap10_TrustLevelGroup = new Uap10.TrustLevelGroup(null);
							}
							Uap10_TrustLevelGroup.Parameters = attr.Value;
						}
						else if (splitargs[0].Equals(Uap11.DeclareNameSpace.prefix))
						{
							Uap11_Parameters = attr.Value;
						}
						else
						{
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
						}
					}
					else
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, attr.Name, attr.Value);
					}
					break;
				}
				case "TrustLevel":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					// Only a uap10-prefixed name is used. Any other form is ignored without
					// marking the entry bad, and the same holds for RuntimeBehavior and HostId
					// below.
					if (splitargs.Count() == 2 && splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
					{
						if (Uap10_TrustLevelGroup == null)
						{
							Uap10_TrustLevelGroup = new Uap10.TrustLevelGroup(null);
						}
						Uap10_TrustLevelGroup.TrustLevel = attr.Value;
					}
					break;
				}
				case "RuntimeBehavior":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2 && splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
					{
						if (Uap10_TrustLevelGroup == null)
						{
							Uap10_TrustLevelGroup = new Uap10.TrustLevelGroup(null);
						}
						Uap10_TrustLevelGroup.RuntimeBehavior = attr.Value;
					}
					break;
				}
				case "HostId":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					if (splitargs.Count() == 2 && splitargs[0].Equals(Uap10.DeclareNameSpace.prefix))
					{
						if (Uap10_TrustLevelGroup == null)
						{
							Uap10_TrustLevelGroup = new Uap10.TrustLevelGroup(null);
						}
						Uap10_TrustLevelGroup.HostId = attr.Value;
					}
					break;
				}
				case "BaseNamedObjectsIsolation":
				{
					string[] splitargs = attr.Name.Split(new char[1] { ':' });
					// A name without exactly one prefix is skipped without notice, and so is a
					// prefix other than uap16 or uap17.
					if (splitargs.Count() != 2)
					{
						break;
					}
					if (splitargs[0].Equals(Uap16.DeclareNameSpace.prefix))
					{
						Uap16_BaseNamedObjectsIsolation = attr.Value;
					}
					else if (splitargs[0].Equals(Uap17.DeclareNameSpace.prefix))
					{
						Uap17_BaseNamedObjectsIsolation = attr.Value;
					}
					break;
				}
				case "AppLifecycleBehavior":
					// Accepted under any prefix or none. A value the setter rejects is dropped
					// without notice.
					Desktop11_AppLifecycleBehavior = attr.Value;
					break;
				default:
					// Any attribute name not listed above is logged as unknown, and the entry is
					// marked bad.
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_UnknownAttribute(attr.Name, attr.Value, app.Name);
					break;
				}
			}
			catch (Exception e)
			{
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Exception(e, app.Name);
			}
		}
		// Child nodes are read after all attributes. Each is in its own try, so one bad child does
		// not stop the rest.
		foreach (System.Xml.XmlNode i in app.ChildNodes)
		{
			try
			{
				// The prefix comes from the full node name, while the switch below matches on the
				// name Trim_NS returns.
				string[] splitargs = i.Name.Split(new char[1] { ':' });
				switch (GeneralTypes.Statics.Trim_NS(i.Name))
				{
				case "#comment":
					// Comments are kept so CreateNode can write them back, after the elements.
					XmlCommentList.Add(Statics.StaticClass.FormatComment(i.InnerText));
					break;
				case "VisualElements":
					if (splitargs.Count() == 2)
					{
						// The uap and uap3 forms go into different properties. A parsed element
						// that reports itself bad is not stored, and the Application is flagged
						// instead.
						if (splitargs[0].Equals(Uap.DeclareNameSpace.prefix))
						{
							Uap.VisualElementsChoice newItem = new Uap.VisualElementsChoice(i);
							if (!newItem.IsBadEntry)
							{
								Uap_VisualElementsChoice = newItem;
								break;
							}
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, i.Name, i.Value);
						}
						else if (splitargs[0].Equals(Uap3.DeclareNameSpace.prefix))
						{
							Uap3.VisualElementsChoice newItem2 = new Uap3.VisualElementsChoice(i);
							if (!newItem2.IsBadEntry)
							{
								Uap3_VisualElementsChoice = newItem2;
								break;
							}
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, i.Name, i.Value);
						}
						else
						{
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
						}
					}
					else
					{
						// An unprefixed VisualElements element is treated as unknown.
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
					}
					break;
				case "TrustLevelGroup":
					// A TrustLevelGroup child element is always rejected. Those values are taken
					// only from the uap10 attributes.
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
					break;
				case "Extensions":
					// Stored even when it reports itself bad, unlike VisualElements. The
					// Application is flagged as well.
					Extensions = new ApplicationExtensions(i);
					if (Extensions.IsBadEntry)
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
					}
					break;
				case "Properties":
					// Accepted under any prefix. A bad Properties element is still stored, and the
					// entry is flagged.
					Uap7_Properties = new Uap7.Properties(i);
					if (Uap7_Properties == null || Uap7_Properties.IsBadEntry)
					{
						IsBadEntry = true;
						RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
					}
					break;
				case "ApplicationContentUriRules":
					// Only the uap-prefixed form is parsed. An unprefixed
					// ApplicationContentUriRules is ignored without marking the entry bad, since
					// there is no else for this case.
					if (splitargs.Count() == 2)
					{
						if (splitargs[0].Equals(Uap.DeclareNameSpace.prefix))
						{
							Uap_ApplicationContentUriRules = new Uap.ApplicationContentUriRules(i);
							if (Uap_ApplicationContentUriRules.IsBadEntry)
							{
								IsBadEntry = true;
								RepackageMsix.DumpManifestEventToEventLog_BadValue(app.Name, i.Name, i.Value);
							}
						}
						else
						{
							IsBadEntry = true;
							RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
						}
					}
					break;
				default:
					IsBadEntry = true;
					RepackageMsix.DumpManifestEventToEventLog_UnknownElement(app.Name, i.Name);
					break;
				}
			}
			catch (Exception e)
			{
				// The exception is logged against the child's name, not the Application's.
				IsBadEntry = true;
				RepackageMsix.DumpManifestEventToEventLog_Exception(e, i.Name);
			}
		}
		// Runs after all attributes and children. An Id that was present but failed validation is
		// logged twice: once as a bad value and once here.
		if (!VerifyRequirements())
		{
			IsBadEntry = true;
			RepackageMsix.DumpManifestEventToEventLog_Requirements(app.Name, "Missing Requirements.", app.InnerText);
		}
	}

	private bool VerifyRequirements()
	{
		// Id is the only required value. Every other property may stay null.
		if (Id == null)
		{
			return false;
		}
		return true;
	}
}
