/*
 * Describes one environment variable captured for the package. DisplayType shows System when
 * WasSystem is set and User otherwise.
 */
namespace RepackageMsix.Analysis
{
    public class AnalyzedEnvironmentVariable
    {
        public string VariableName { get; set; }
        public string UseJsonReadOnly { get; set; }
        public string VariableValue { get; set; }
        public bool WasSystem { get; set; }
        public string DisplayType
        {
            get
            {
                if (WasSystem == true)
                {
                    return "System";
                }
                return "User";
            }
        }
    }
}
