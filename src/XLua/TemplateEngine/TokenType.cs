/*
 * The three token kinds a template is split into.
 */
using XLua.LuaDLL;
namespace XLua.TemplateEngine
{
    public enum TokenType { Code, Eval, Text }
}
