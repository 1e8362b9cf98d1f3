/*
 * Pairs an unsupported executable's Ingredient with a type label; GetPackagePath needs Ingredient
 * to be set.
 */
using System;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedUnsupportedExecutable
        {
        public Ingredient Ingredient { get; set; }

        public string Type { get; set; }

        public string GetPackagePath { get { return Ingredient.PackageName; } }
        }
    }
