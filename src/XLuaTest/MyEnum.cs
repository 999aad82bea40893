/*
 * Two-member enum exposed to Lua through the LuaCallCSharp attribute.
 */
using XLua;
namespace XLuaTest
{
    [LuaCallCSharp]
    public enum MyEnum
    {
        E1,
        E2
    }
}
