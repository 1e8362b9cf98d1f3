/*
 * Holds one file-system entry for display as settable properties, filled by one of two
 * constructors: one records a size with every flag false, the other records the folder, empty and
 * opaque flags.
 */
namespace ZalsaTia.UserControls
{
    public class FilesSystemItemToDisplay
    {
        public string FullName { get; set; }
        public string Name { get; set; }
        public bool IsFolder { get; set; }
        public bool IsOpaque { get; set; }
        public bool IsEmpty { get; set; }
        public long Size { get; set; }
        public string ShortName { get; set; }

        public FilesSystemItemToDisplay(string fullname, string name, long length, bool isDeletion, string shortName)
        {
            FullName = fullname;
            Name = name;
            IsFolder = false;
            IsOpaque = false;
            IsEmpty = false;
            Size = length;
            ShortName = shortName;
        }

        /// <summary>
        /// Size is not set here, so it keeps its default of 0.
        /// </summary>
        public FilesSystemItemToDisplay(string fullname, string name, bool isFolder, bool isEmpty, bool isOpaque, string shortName)
        {
            FullName = fullname;
            Name = name;
            IsFolder = isFolder;
            IsEmpty = isEmpty;
            IsOpaque = isOpaque;
            ShortName = shortName;
        }
    }
}
