/*
 * Delegate type for native Lua functions, called with the Cdecl convention.
 */
using System;
using System.Runtime.InteropServices;

using System.Linq.Expressions;

namespace XLua.LuaDLL
{       
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int lua_CSFunction(System.IntPtr L);
}
