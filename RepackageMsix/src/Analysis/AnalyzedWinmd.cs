/*
 * Reads the Windows Runtime metadata of a .winmd file and lists the runtime classes it defines, so
 * they can be compared with the AppX manifest and the registry. The constructor opens the file at
 * once and walks every type definition with System.Reflection.Metadata, keeping a type when one of
 * its custom attributes is a recognised Windows.Foundation.Metadata attribute. Kept types become
 * Activatable_Class entries in activatable_Class_List. That list never holds two entries with the
 * same namespace and class name, and it stays sorted by full name as long as entries arrive only
 * through the private add method. Each entry carries nullable winmd, manifest and registry flags,
 * which the display properties turn into text.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;
using System.Text;
using RepackageMsix.IPackage;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedWinmd
        {
        public Ingredient ingredientWinmd { get; set; }
        public string WinmdSourceFilePath { get; set; }

        public string AssociatedWinPEPackagePath { get; set; }

        public bool IsValidWinmd { get; set; } = false;

        #region partially obsolete class

        /// <summary>
        /// Returns the file-name part of the associated PE path, meaning the text after the last
        /// backslash: VFS\x64\Foo.dll gives Foo.dll. A path without a backslash is returned whole,
        /// and a null path gives null.
        /// </summary>
        public string GetAssociatedWinPEFileNameOnly
            {
            get
                {
                if (AssociatedWinPEPackagePath != null)
                    {
                    if(AssociatedWinPEPackagePath.Contains(@"\"))
                       {
                       return AssociatedWinPEPackagePath.Substring(AssociatedWinPEPackagePath.LastIndexOf(@"\") + 1);
                       }
                    return AssociatedWinPEPackagePath;
                    }
                return null;
                }
            }
        public List<Activatable_Class> activatable_Class_List { get; set; } = new List<Activatable_Class>();
        public string ThreadingModel { get; set; }
        #endregion

        /// <summary>
        /// Reads the winmd immediately, so construction needs Ingredient.SourceName to point at a
        /// readable file; an open or metadata error is thrown out of the constructor rather than
        /// leaving IsValidWinmd false.
        /// </summary>
        public AnalyzedWinmd(Ingredient ingredient, string associatedWinPEPackagePath)
            {
            ingredientWinmd = ingredient;
            WinmdSourceFilePath = ingredient.SourceName;
            AssociatedWinPEPackagePath = associatedWinPEPackagePath;
            IsValidWinmd = ProcessWinmdFile(WinmdSourceFilePath);
            }

        #region routines for adding classes
        /// <summary>
        /// Counts entries whose IsInManifest is false or still null; together with
        /// CountInAppXManifest, which counts only true, the two always add up to the list's count.
        /// </summary>
        public int CountNotInAppXManifest()
            {
            int total = 0;
            foreach (Activatable_Class item in activatable_Class_List) 
                { 
                if(item.IsInManifest != true)
                    {
                    total++;
                    }
                }
            return total;
            }

        public int CountInAppXManifest()
            {
            int total = 0;
            foreach (Activatable_Class item in activatable_Class_List)
                {
                if (item.IsInManifest == true)
                    {
                    total++;
                    }
                }
            return total;
            }
        #endregion

        #region process the winmd file
        /// <summary>
        /// Returns true whenever it finishes; a missing file, an unreadable PE image or missing
        /// metadata ends in an exception instead.
        /// </summary>
        private bool ProcessWinmdFile(string WinmdPath)
            {
            bool valid = false;
            // The file stream and the PEReader are both disposed on leaving, so the MetadataReader
            // must not be used outside this block.
            using (FileStream fileStream = File.OpenRead(WinmdPath))
                {
                using (PEReader peReader = new PEReader(fileStream))
                    {
                    MetadataReader metadataReader = peReader.GetMetadataReader();

                    // Iterate through all the types defined in the .winmd
                    foreach (var typeDefinitionHandle in metadataReader.TypeDefinitions)
                        {
                        var typeDefinition = metadataReader.GetTypeDefinition(typeDefinitionHandle);
                        string className = metadataReader.GetString(typeDefinition.Name);
                        string classNamespace = metadataReader.GetString(typeDefinition.Namespace);

                        // if you find ActivatableAttribute, StaticAttribute, ComposableAttribute, ThreadingAttribute or MarshalingBehaviorAttribute ->  Mark it as a class in the winmd
                        bool goodForDisplay = false;
                        // These two strings collect, across the attributes seen so far, the
                        // attribute type names and the handle kinds used to resolve them, each
                        // added with a leading pipe. An example is
                        // "|Windows.Foundation.Metadata.VersionAttribute|Windows.Foundation.Metadata.ActivatableAttribute"
                        // with "|MemberReference|MemberReference". They are later passed to
                        // Activatable_Class as its AttrTypeName and Kind.
                        string potentialAttributeDefinitions = null;
                        string AttrTypeName = null;
                        foreach (var attr in typeDefinition.GetCustomAttributes())
                            {
                            var attribute = metadataReader.GetCustomAttribute(attr);
                            var ctorHandle = attribute.Constructor;

                            string attrTypeName = null;
                            string AttrType = null;
                            // Extract the attribute type name
                            if (ctorHandle.Kind == HandleKind.MemberReference)
                                {
                                var memberRef = metadataReader.GetMemberReference((MemberReferenceHandle)ctorHandle);
                                var memberRefParent = memberRef.Parent;
                                if (memberRefParent.Kind == HandleKind.TypeReference)
                                    {
                                    var typeRef = metadataReader.GetTypeReference((TypeReferenceHandle)memberRefParent);
                                    attrTypeName = $"{metadataReader.GetString(typeRef.Namespace)}.{metadataReader.GetString(typeRef.Name)}";

                                    AttrType = "MemberReference";
                                    }
                                }
                            else if(ctorHandle.Kind == HandleKind.MethodDefinition)
                                {
                                var methodDef = metadataReader.GetMethodDefinition((MethodDefinitionHandle)ctorHandle);
                                TypeDefinition declaringType = metadataReader.GetTypeDefinition(methodDef.GetDeclaringType());
                                attrTypeName = $"{metadataReader.GetString(declaringType.Namespace)}.{metadataReader.GetString(declaringType.Name)}";
                                AttrType = "MethodDefinition";
                                }
                            if (attrTypeName != null)
                                {
                                potentialAttributeDefinitions = $"{potentialAttributeDefinitions}|{attrTypeName}";
                                }
                            if(AttrType != null)
                                {
                                AttrTypeName = $"{AttrTypeName}|{AttrType}";
                                }

                            if (attrTypeName == "Windows.Foundation.Metadata.ActivatableAttribute" ||
                                attrTypeName == "Windows.Foundation.Metadata.ComposableAttribute" ||
                                attrTypeName == "Windows.Foundation.Metadata.StaticAttribute" ||
                                attrTypeName == "Windows.Foundation.Metadata.ThreadingAttribute" ||
                                attrTypeName == "Windows.Foundation.Metadata.MarshalingBehaviorAttribute")
                                {
                                // A match stops the attribute scan, so the collected strings end
                                // with the matching attribute and the type's later attributes are
                                // not recorded.
                                goodForDisplay = true;
                                break;
                                }
                            else if (attrTypeName == "Widows.Foundation.Metadata.WebHostHiddenAttribute" ||
                                attrTypeName == "Widows.Foundation.Metadata.ContractVersionAttribute")
                                {
                                continue;
                                }
                            else if(attrTypeName != null && attrTypeName.Contains("Widows.Foundation.Metadata"))
                                {
                                goodForDisplay = true;
                                break;
                                }

                            }
                        // The new entry takes the type's own namespace and name, not the
                        // attribute's, and is flagged as present in the winmd.
                        if (goodForDisplay)
                            {
                            Activatable_Class aClass = new Activatable_Class(classNamespace, className, potentialAttributeDefinitions, AttrTypeName);
                            aClass.IsInWinmd = true;
                            AddTo_activatable_Class_List(aClass);
                            }
                        }
                    }
                }
            // Reaching this point means the file was opened and its metadata read without error.
            valid = true;
            return valid;
            }

        /// <summary>
        /// Adds without duplicates and in order. The first pass drops aClass when an entry with the
        /// same Namespace and ClassName already exists, compared case-sensitively with Equals. The
        /// second pass inserts it before the first entry whose FullName String.Compare ranks
        /// greater, and appends it when none does.
        /// </summary>
        private void AddTo_activatable_Class_List(Activatable_Class aClass)
            {
            int lcv;
            foreach (Activatable_Class item in activatable_Class_List)
                {
                if (item.Namespace.Equals(aClass.Namespace) && item.ClassName.Equals(aClass.ClassName))
                    {
                    return; //avoid duplicates
                    }
                }
            lcv = 0;
            // Example: with [A.X, A.Z] and adding A.Y, index 0 compares lower and index 1 (A.Z)
            // compares greater, so A.Y is inserted at 1, giving [A.X, A.Y, A.Z].
            foreach (Activatable_Class item in activatable_Class_List)
                {
                if (String.Compare(item.FullName, aClass.FullName) > 0)
                    {
                    activatable_Class_List.Insert(lcv, aClass);
                    return;
                    }
                lcv++;
                }
            activatable_Class_List.Add(aClass);
                }
            #endregion
        }

    /// <summary>
    /// One runtime class found in a winmd, with nullable flags for where it was found: null means
    /// not determined, and true or false is a checked result.
    /// </summary>
    public class Activatable_Class
        {
        public string Namespace { get; set; }

        public string ClassName {  get; set; }

        public string FullName { get; set; }

        public string AttrTypeName { get; set; }

        public string Kind {  get; set; }

        public bool? IsInWinmd { get; set; } = null;
        public bool? IsInManifest { get; set; } = null;

        public bool? IsInRegistry { get; set; } = null;
        public string registryThreadingModel { get; set; }
        public bool registryIsLocalServer { get; set; }

        /// <summary>
        /// Gives "true" or "false" for a set flag and "No" while IsInManifest is still null;
        /// GetIsInRegistry follows the same rule.
        /// </summary>
        public string GetIsInManifest
            {
            get
                {
                if(IsInManifest == true)
                    {
                    return "true";
                    }
                if(IsInManifest == false)
                    {
                    return "false";
                    }
                return "No";
                }
            }
        public string GetIsInRegistry
            {
            get
                {
                if (IsInRegistry == true)
                    {
                    return "true";
                    }
                if (IsInRegistry == false)
                    {
                    return "false";
                    }
                return "No";
                }
            }

        /// <summary>
        /// For a class found in the registry, gives LocalServer32 when registryIsLocalServer is set
        /// and InprocServer32 when it is not; in every other case it gives "No".
        /// </summary>
        public string GetRegistryType
            {
            get
                {
                if (IsInRegistry == true)
                    {
                    return registryIsLocalServer ? "LocalServer32" : "InprocServer32";
                    }
                else
                    {
                    return "No";
                    }
                }
            }

        /// <summary>
        /// Returns registryThreadingModel, which can itself be null, when IsInRegistry is true, and
        /// "--" otherwise, including when the flag is null.
        /// </summary>
        public string GetRegistryThreading
            {
            get
                {
                if (IsInRegistry == true)
                    {
                    return registryThreadingModel;
                    }
                else
                    return "--";
                }
            }
        /// <summary>
        /// FullName is computed once here as namespace, dot, class name, so later edits to
        /// Namespace or ClassName do not update it; a type with an empty namespace yields a leading
        /// dot, such as ".Foo".
        /// </summary>
        public Activatable_Class(string ns, string className, string attrTypeName, string kind)
            {
            this.Namespace = ns;
            this.ClassName = className;
            this.FullName = $"{ns}.{className}";
            this.AttrTypeName = attrTypeName;
            this.Kind = kind;
            }
        }
    }
