/*
 * Subsystem kind of an executable, whose values 1 to 3 match the NATIVE, WINDOWS_GUI and
 * WINDOWS_CUI subsystem numbers.
 */
using System;

namespace RepackageMsix.PeInfo
{
    public enum ExeWinType
    {
        Unknown         = 0,
        Native          = 1,
        Gui             = 2,
        Console         = 3,
        Possibly16Bit   = 16,
        NOTPEFORMAT = 99
    }
}
