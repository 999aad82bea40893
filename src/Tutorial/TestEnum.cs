/*
 * Two-member enum marked LuaCallCSharp so Lua can use it.
 */
using XLua;
namespace Tutorial
{
    [LuaCallCSharp]
    public enum TestEnum
    {
        E1,
        E2
    }
}
