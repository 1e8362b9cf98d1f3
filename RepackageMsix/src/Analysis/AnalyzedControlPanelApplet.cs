/*
 * Sorts the control panel applets found during analysis into three lists: already declared in the
 * manifest, fixable, and not fixable. Each applet record keeps its namespace GUID, its default
 * name and the analysed CLSID it points to, and reads its target command from that CLSID.
 */
using System.Collections.Generic;

namespace RepackageMsix.Analysis
    {
    public class AnalyzedAllControlPanelApplets
        {
        public List<AnalyzedControlPanelApplet> AnalyzedControlPanelAppletListInManifest { get; set; } = new List<AnalyzedControlPanelApplet>();
        public List<AnalyzedControlPanelApplet> AnalyzedControlPanelAppletListFixable { get; set; } = new List<AnalyzedControlPanelApplet>();
        public List<AnalyzedControlPanelApplet> AnalyzedControlPanelAppletListUnFixable { get; set; } = new List<AnalyzedControlPanelApplet>();
        public AnalyzedAllControlPanelApplets() { }

        public void Clear()
            {
            AnalyzedControlPanelAppletListInManifest.Clear();
            AnalyzedControlPanelAppletListFixable.Clear();
            AnalyzedControlPanelAppletListUnFixable.Clear();
            }

        /// <summary>
        /// Placement follows the flags as they are at the moment of the call, and IsInManifest wins
        /// over IsFixable, so an applet flagged both lands only in the in-manifest list; changing
        /// the flags afterwards does not move it.
        /// </summary>
        public void AddToList(AnalyzedControlPanelApplet analyzedControlPanelApplet)
            {
            if (analyzedControlPanelApplet.IsInManifest)
                {
                AnalyzedControlPanelAppletListInManifest.Add(analyzedControlPanelApplet);
                return;
                }
            if (analyzedControlPanelApplet.IsFixable)
                {
                AnalyzedControlPanelAppletListFixable.Add(analyzedControlPanelApplet);
                return;
                }
            AnalyzedControlPanelAppletListUnFixable.Add(analyzedControlPanelApplet);
            }
        }

    public class AnalyzedControlPanelApplet
        {
        public string NamespaceGuid { get; set; }

        public string DefaultName {  get; set; }

        public AnalyzedClsid AssociatedAnalyzedClsid { get; set; }

        public bool IsInManifest {  get; set; } 

        public bool IsFixable { get; set; }
    
        /// <summary>
        /// Returns the associated CLSID's ControlPanelShellCommand, or null when no CLSID is
        /// linked.
        /// </summary>
        public string GetTargetFilePath {
            get
                {
                if(AssociatedAnalyzedClsid != null)
                    {
                    return AssociatedAnalyzedClsid.ControlPanelShellCommand;
                    }
                return null;
                }
           }
        public AnalyzedControlPanelApplet() { }
        }
    }
