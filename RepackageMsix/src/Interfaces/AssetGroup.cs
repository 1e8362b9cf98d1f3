/*
 * AssetGroup holds the ordered list of Asset objects that AppAssets refers to. Clear empties the
 * list.
 */
using RepackageMsix.Statics;
using System.Collections.Generic;
using System.Windows;

namespace RepackageMsix.Interfaces
{
    public class AssetGroup
    {

        public List<Asset> AssetList { get; set; } = new List<Asset>();

        public void Clear()
        {
            AssetList.Clear();
        }
    }
}
