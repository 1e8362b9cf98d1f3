using System.Collections.Generic;

namespace RepackageMsix.Interfaces
{
    /// <summary>
    /// The legacy shortcuts of the package: start menu items and desktop items.
    /// </summary>
    public class IInterface
    {
        public List<StartMenuItem> StartMenuItemList { get; set; } = new List<StartMenuItem>();
        public List<DesktopMenuItem> DesktopMenuItemList { get; set; } = new List<DesktopMenuItem>();
    }
}
