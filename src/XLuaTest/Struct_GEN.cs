/*
 * Structs carrying GCOptimize settings, one with the default flag and one with PackAsTable.
 */
using XLua;
namespace XLuaTest
{
    [GCOptimize(OptimizeFlag.Default)]
    [LuaCallCSharp(GenFlag.No)]
    public struct Pedding
    {
        public byte c;
    }

    [GCOptimize(OptimizeFlag.PackAsTable)]
    public struct PushAsTableStruct
    {
        public int x;
        public int y;
    }
}
