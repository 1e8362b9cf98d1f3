/*
 * Data holder for one capability: nullable enabled flag, name, description, schema source,
 * installer display name.
 */
namespace ZalsaTia.UserControls
{
    public class CapsClass
    {
        public bool? Enabled { get; set; }
        public string Name { get; set; }
        public string Description { get; set; } = "";
        public string SchemaSource { get; set; } = "";
        public string DisplayNameInAppInstaller { get; set; }
    }
}
