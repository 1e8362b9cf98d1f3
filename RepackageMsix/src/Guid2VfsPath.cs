/*
 * A plain data record that pairs a GUID string with a VFS path; both are settable.
 */
using System.Net.NetworkInformation;
using System.Reflection.Metadata.Ecma335;
using System.Security.Policy;



namespace RepackageMsix
{
    public class Guid2VfsPath
    {
        public string GuidStr { get; set; }
        public string VfsPath { get; set; }
    }
}
