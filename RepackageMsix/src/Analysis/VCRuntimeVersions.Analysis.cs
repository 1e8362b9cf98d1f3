/*
 * Identifies Visual C++ runtime releases by integer codes in three schemes: major versions 15 to
 * 17, four-digit codes joining 14 with a minor number, and years 2002 to 2019. Numeric order does
 * not follow release order; for example, v17 is 17, below v2002 at 2002, though its comment dates
 * it 2022.
 */
namespace RepackageMsix.Analysis
{
    /// <summary>
    /// Known Visual C++ runtime versions.
    /// </summary>
    public enum VCRuntimeVersions
    {
        /// <summary>
        /// Zero is the default, so an unset value reads as Unknown.
        /// </summary>
        Unknown = 0,

        v17 = 17,       // 17.0 - 2022
        v16 = 16,       // 16.0 - 2019
        v15 = 15,       // 15.0 - 2017
        /// <summary>
        /// Four-digit codes join the major and minor numbers, so 14.42 gives 1442; v1435 and v1433
        /// follow the same rule without an underscore.
        /// </summary>
        v14_42 = 1442,  // 14.42.34433
        v1435 = 1435,
        v1433 = 1433,
        v14_36 = 1436,  // 14.36.32532
        v14_34 = 1434,  // 14.34.31933
        v14_32 = 1432,  // 14.32.31332
        v14_31 = 1431,  // 14.31.31150
        v14_30 = 1430,  // 14.30.30704
        v14_29 = 1429,  // 14.29.30133
        v14_16 = 1416,  // 14.16.27012.6
        
        v2019 = 2019,   // 14.20.x - 2019       
        /// <summary>
        /// Year codes without a version note, and declaration order is not numeric order, so v2018
        /// appears before v2017.
        /// </summary>
        v2018 = 2018, v2016 = 2016, v2014 = 2014, v2011 = 2011, v2009 = 2009, v2007 = 2007, v2006 = 2006, v2004 = 2004,
        v2017 = 2017,   // 14.1x - 2017
        v2015 = 2015,   // 14.0.23918.0 - 2015
        v2013 = 2013,   // 12.0 - 2013
        v2012 = 2012,   // 11.0 - 2012
        v2010 = 2010,   // 10.0 - 2010
        v2008 = 2008,   // 9.0  - 2008
        v2005 = 2005,   // 8.0  - 2005
        v2003 = 2003,   // 7.1  - 2003
        v2002 = 2002    // 7.0  - 2002
    }
}
