/*
 * Delegates that convert or type-check the value at a Lua stack index, plus a wrapped-target
 * interface.
 */
namespace XLua
{
    public delegate object ObjectCast(System.IntPtr L, int idx, object target);

    public delegate bool ObjectCheck(System.IntPtr L, int idx);

    public interface RawObject
    {
        object Target { get; }
    }
}
