
/*
 * Records an empty folder found in an App-V package by its package-relative path, with flags
 * saying whether it was excluded or ignored, and the Ingredient attached to it, if any.
 */
namespace RepackageMsix.Analysis
    {
    public class AnalyzedAppVEmptyFolder
        {
        public string FolderPackageRelativePath { get; set; }
        public Ingredient Ingredient { get; set; }

        public bool IsExcluded { get; set; }

        public bool IsIgnored { get; set; }

        /// <summary>
        /// Counts as fixed when excluded or when an Ingredient is attached; IsIgnored alone does
        /// not make it fixed.
        /// </summary>
        public bool IsFixed { get
                {
                if (IsExcluded)
                    {
                    return true;
                    }
                if (Ingredient !=  null)
                    {
                    return true;
                    }
                return false;
                }
                }
        public string DummyFileName { get { return "DummyFileFromZalsaTia.txt"; } }
 
        public AnalyzedAppVEmptyFolder( string folderPackageRelativePath)
            {
            FolderPackageRelativePath = folderPackageRelativePath;
            }
        }
    }
