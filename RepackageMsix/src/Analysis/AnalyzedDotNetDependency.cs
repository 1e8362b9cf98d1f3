/*
 * Describes a .NET dependency by its version and by whether x86 and/or x64 builds need it, and
 * turns these into display text for a version label, a bitness label and a family name. A second
 * class collects the Ingredients that are candidates for an execution alias.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Versioning;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedDotNetDependency
        {
        public Version version { get; set; }
        public bool x86;
        public bool x64;
        public bool isPartOfDotNetRuntime;

        /// <summary>
        /// Maps the major version to a label. A null version gives an empty string, and major 4
        /// keeps the full version, so 4.8.1 shows as "4.8.1". Majors 5 to 11 become "N.0", and any
        /// major not listed, such as 12, falls back to the full version string.
        /// </summary>
        public string GetNamedVersion
            {
            get
                {
                if (version == null)
                    {
                    return "";
                    }
                switch (version.Major)
                    {
                    case 1:
                        return "1.x";
                    case 2:
                        return "3.x";
                    case 3:
                        return "3.0";
                    case 4:
                        return version.ToString();
                    case 5:
                        return "5.0";
                    case 6:
                        return "6.0";
                    case 7:
                        return "7.0";
                    case 8:
                        return "8.0";
                    case 9:
                        return "9.0";
                    case 10:
                        return "10.0";
                    case 11:
                        return "11.0";
                    default:
                        return version.ToString();
                    }
                }
            }
        /// <summary>
        /// Both flags give "x86/x64", a single flag gives its own name, and neither gives an empty
        /// string.
        /// </summary>
        public string GetBitness
            {
            get
                {
                if (x86 && x64)
                    { return "x86/x64"; }
                if (x86)
                    { return "x86"; }
                if (x64)
                    { return "x64"; }

                return "";
                }
            }

        /// <summary>
        /// Uses the same major-version switch as GetNamedVersion but yields family names; unlisted
        /// majors again fall back to the full version string, and a null version gives an empty
        /// string.
        /// </summary>
        public string GetFamily
            {
            get
                {
                if (version == null)
                    { return ""; }
                switch (version.Major)
                    {
                    case 1:
                        return "Dot Net 1";
                    case 2:
                        return ".Net Framework 3.x";
                    case 3:
                        return "Dot Net 3.1";
                    case 4:
                        return ".Net Framework 4.x";
                    case 5:
                        return "Dot Net 5";
                    case 6:
                        return "Dot Net 6";
                    case 7:
                        return "Dot Net 7";
                    case 8:
                        return "Dot Net 8";
                    case 9:
                        return "Dot Net 9";
                    case 10:
                        return "Dot Net 10";
                    case 11:
                        return "Dot Net 11";
                    default:
                        return version.ToString();
                    }
                }
            }
        public AnalyzedDotNetDependency() { }
        }

    public class AnalyzedExeCandidatesForExecutionAlias
        {
        public List<Ingredient> IngredientReferenceList { get; set; } = new List<Ingredient>();
        public AnalyzedExeCandidatesForExecutionAlias() { }

        /// <summary>
        /// Empties the candidate list in place without replacing the list object.
        /// </summary>
        public void Clear()
            {
            IngredientReferenceList.Clear();
            }
        }
    }
