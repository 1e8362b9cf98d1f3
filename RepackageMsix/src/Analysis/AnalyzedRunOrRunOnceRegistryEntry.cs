/*
 * Holds one Run or RunOnce registry item as settable flags plus its name and value.
 */
namespace RepackageMsix.Analysis {
  public class AnalyzedRunOrRunOnceRegistryEntry {
    public bool IsLM { get; set; }
    public bool IsWow { get; set; }
    public bool IsRunOnce { get; set; }
    public string ItemName { get; set; }
    public string ItemValue { get; set; }
  }
}
