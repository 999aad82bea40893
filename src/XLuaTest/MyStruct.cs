/*
 * An empty struct in the XLuaTest namespace, with no members.
 */
namespace XLuaTest
{
    public struct MyStruct
    {
    }
}
