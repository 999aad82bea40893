/*
 * Option enums for xLua generation and hotfix settings. HotfixFlag and OptimizeFlag are bit flags
 * that combine with OR, while GenFlag and LazyMemberTypes each name a single value.
 */
using System;
namespace XLua
{
    public enum GenFlag
    {
        No = 0,
        [Obsolete("use GCOptimizeAttribute instead")]
        GCOptimize = 1
    }

    [Flags]
    public enum HotfixFlag
    {
        Stateless = 0,
        /// <summary>
        /// The obsolete attribute has its error argument set to true, so any use of this member
        /// fails to compile.
        /// </summary>
        [Obsolete("use xlua.util.state instead!", true)]
        Stateful = 1,
        ValueTypeBoxing = 2,
        IgnoreProperty = 4,
        IgnoreNotPublic = 8,
        Inline = 16,
        IntKey = 32,
        AdaptByDelegate = 64,
        IgnoreCompilerGenerated = 128,
        NoBaseProxy = 256
    }

    [Flags]
    public enum OptimizeFlag
    {
        Default = 0,
        PackAsTable = 1
    }

    public enum LazyMemberTypes
    {
        Method = 0,
        FieldGet = 1,
        FieldSet = 2,
        PropertyGet = 3,
        PropertySet = 4,
        Event = 5
    }
}
