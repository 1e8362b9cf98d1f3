/*
 * A class with no members besides its parameterless constructor.
 */
namespace RepackageMsix.BlockMapSchema
    {
    public class StaticClass
        {
        public StaticClass() { }
        }
    }
