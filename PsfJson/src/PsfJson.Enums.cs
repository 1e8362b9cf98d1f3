/*
 * Defines the integer-backed enumerations in the PsfJson namespace for registry fixup settings,
 * trace settings, debug levels, format versions and known folder identifiers. Every member of the
 * three registry enums carries a Description attribute whose text matches its name, with one
 * exception. All enums give explicit values except ISTRUCT_KNOWNFOLDERIDs.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.ComponentModel;
using System.Timers;
using System.Diagnostics.CodeAnalysis;
using System.Security.Principal;
using System.Windows;

namespace PsfJson
{
    // -JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses-Type-Begions-//
    public enum JConfig_FixupConfig_RegLegacyFixups_Remediation_Accesses : int
    {
        [Description("Full2RW")]
        Full2RW = 0,

        [Description("Full2R")]
        Full2R = 1,

        [Description("Full2MaxAllowed")]
        Full2MaxAllowed = 2,

        [Description("RW2R")]
        RW2R = 3,

        [Description("RW2MaxAllowed")]
        RW2MaxAllowed = 4,

        /// <summary>
        /// The numbering jumps from 4 to 99, and the members after this one count up from 100 to
        /// 109. An int from 5 through 98 cast to this type is not a defined member.
        /// </summary>
        [Description("NotAllowed")]
        NotAllowed = 99,

        [Description("AttachReadOnly")]
        AttachReadOnly = 100,

        [Description("Redirect")]
        Redirect = 101,

        [Description("AttachReadWrite")]
        AttachReadWrite = 102,

        [Description("Merge")]
        Merge = 103,

        [Description("InsertCallingThreadIdJunction")]
        InsertCallingThreadIdJunction = 104,

        [Description("DENY_WRITE")]
        DENY_WRITE = 105,

        [Description("ENABLE")]
        ENABLE = 106,

        [Description("DENY_ALL_ACCESS")]
        DENY_ALL_ACCESS = 107,

        [Description("BACK_UP_AND_WRITE")]
        BACK_UP_AND_WRITE = 108,

        [Description("ALWAYS_ALLOW_WRITE")]
        ALWAYS_ALLOW_WRITE = 109,
    }

    // -JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives-Type-Begions-//
    public enum JConfig_FixupConfig_RegLegacyFixups_Remediation_Hives : int
    {
        /// <summary>
        /// HKCU is 0, so a default-initialized value of this type is HKCU.
        /// </summary>
        [Description("HKCU")]
        HKCU = 0,

        [Description("HKLM")]
        HKLM = 1,
    }

    // -JConfig_FixupConfig_RegLegacyFixups_Types-Type-Begions-//
    public enum JConfig_FixupConfig_RegLegacyFixups_Types : int
    {
        [Description("ModifyKeyAccess")]
        ModifyKeyAccess = 0,

        [Description("FakeDelete")]
        FakeDelete = 1,

        [Description("DeletionMarker")]
        DeletionMarker = 2,

        [Description("JavaBlocker")]
        JavaBlocker = 3,

        /// <summary>
        /// This Description text differs from the member name, so a label read from the attribute
        /// will not equal the identifier.
        /// </summary>
        [Description("HKLM Write Redirection")]
        HKLM2HKCU = 4,

        [Description("remediation")]
        remediation = 5,

        [Description("exclusion")]
        exclusion = 6,

        [Description("Action")]
        Action = 7,

        [Description("TypedFixup")]
        TypedFixup = 8,

        [Description("LogFilter")]
        LogFilter = 9,
    }

    // -JConfig_TraceMethodValues-Type-Begions-//
    public enum JConfig_TraceMethodValues : int
    {
        /// <summary>
        /// outputDebugString is 0, so it is the default value of this type.
        /// </summary>
        outputDebugString = 0,
        printf = 1,
        eventlog = 2,
    }

    // -JConfig_TraceValues-Type-Begions-//
    public enum JConfig_TraceValues : int
    {
        /// <summary>
        /// NOTSPECIFIED is 0, so a field of this type that is never assigned holds it.
        /// </summary>
        NOTSPECIFIED = 0,
        always = 1,
        ignoreSuccess = 2,
        allFailures = 3,
        unexpectedFailures = 4,
        ignore = 5,
    }

    // -Json_Debug_Levels-Type-Begions-//
    public enum Json_Debug_Levels : int
    {
        LogLevel_None = 0,
        LogLevel_Exception = 1,
        LogLevel_Launching = 2,
        LogLevel_DebugBasic = 3,
        LogLevel_DebugIntermediate = 4,
        /// <summary>
        /// The top level is 9 rather than 5, so 5 through 8 are undefined values between
        /// LogLevel_DebugIntermediate and this member.
        /// </summary>
        LogLevel_DebugMaximum = 9,
    }

    // -PsfJsonVersion-Type-Begions-//
    public enum PsfJsonVersion : int
    {
        Original = 1,
        Feb2019 = 2,
        Oct2019 = 3,
        Nov2019 = 4,
        Feb2020 = 5,
        June2020 = 6,
        August2020 = 7,
        Sept2022 = 8,

        /// <summary>
        /// Latest is 99, above every dated member, so it compares greater than each of them
        /// numerically.
        /// </summary>
        Latest = 99,
    }

    // -ISTRUCT_KNOWNFOLDERIDs-Type-Begions-//
    public enum ISTRUCT_KNOWNFOLDERIDs : int
    {
        /// <summary>
        /// These members have no explicit values, so they take 0 through 9 in declaration order.
        /// Reordering or inserting a member changes the numbers of the ones after it.
        /// </summary>
        System,
        SystemX86,
        ProgramFilesX86,
        ProgramFilesX64,
        ProgramFilesCommonX86,
        ProgramFilesCommonX64,
        Windows,
        ProgramData,
        LocalAppData,
        RoamingAppData,
    }

}
