namespace ZalsaTia
{
    /// <summary>
    /// Carries the package file to unpack.
    /// </summary>
    public class UnpackArgumentsClass
    {
        public string Filename;
    }
}
