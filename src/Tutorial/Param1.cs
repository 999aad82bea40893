/*
 * Plain value struct with an int field and a string field.
 */
using XLua;
namespace Tutorial
{
    public struct Param1
    {
        public int x;
        public string y;
    }
}
