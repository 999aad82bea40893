/*
 * Interface exposing integer addition to Lua through LuaCallCSharp.
 */
using XLua;

namespace Tutorial
{
    [LuaCallCSharp]
    public interface ICalc
    {
        int add(int a, int b);
    }
}
