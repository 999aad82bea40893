/*
 * Delegate and interface types marked CSharpCallLua so that Lua functions can be bound to them
 * from C#. Their parameters cover vector, int, enum, custom struct, decimal and array values.
 */
using System;
using UnityEngine;

namespace XLuaTest
{
    [XLua.CSharpCallLua]
    public delegate UnityEngine.Vector3 Vector3Param(UnityEngine.Vector3 p);

    [XLua.CSharpCallLua]
    public delegate int IntParam(int p);

    [XLua.CSharpCallLua]
    public delegate XLuaTest.MyEnum EnumParam(XLuaTest.MyEnum p);

    [XLua.CSharpCallLua]
    public delegate XLuaTest.MyStruct CustomValueTypeParam(XLuaTest.MyStruct p);

    [XLua.CSharpCallLua]
    public delegate Decimal DecimalParam(Decimal p);

    [XLua.CSharpCallLua]
    public delegate void ArrayAccess(System.Array arr);
    [XLua.CSharpCallLua]
    public interface IExchanger
    {
        void exchange(System.Array arr);
    }
}
