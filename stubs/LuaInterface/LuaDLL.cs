// Stand-in for tolua's LuaInterface over KeraLua: LuaDLL calls, LuaCSFunction, MonoPInvokeCallbackAttribute.
using System;
using KeraLua;

namespace LuaInterface
{
    public delegate int LuaCSFunction(IntPtr L);

    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    // Checks throw LuaException (the wrap's catch hands it to toluaL_exception) instead of raising a Lua error.
    public static class LuaDLL
    {
        internal static Lua S(IntPtr L)
        {
            return Lua.FromIntPtr(L);
        }

        public static int lua_gettop(IntPtr L)
        {
            return S(L).GetTop();
        }

        public static void lua_pushboolean(IntPtr L, bool value)
        {
            S(L).PushBoolean(value);
        }

        public static void lua_pushinteger(IntPtr L, long n)
        {
            S(L).PushInteger(n);
        }

        public static void lua_pushstring(IntPtr L, string s)
        {
            S(L).PushString(s);
        }

        public static double luaL_checknumber(IntPtr L, int idx)
        {
            if (!S(L).IsNumber(idx))
            {
                throw ToLua.ArgError(L, idx, "number");
            }
            return S(L).ToNumber(idx);
        }

        public static bool luaL_checkboolean(IntPtr L, int idx)
        {
            if (!S(L).IsBoolean(idx))
            {
                throw ToLua.ArgError(L, idx, "boolean");
            }
            return S(L).ToBoolean(idx);
        }

        /// <summary>
        /// Pushes the registry's error marker and the message and returns 2 for the caller to
        /// return; unlike tolua's luaL_throw, it does not raise the error itself.
        /// </summary>
        public static int luaL_throw(IntPtr L, string msg)
        {
            S(L).GetField((int)LuaRegistry.Index, "t:err");
            S(L).PushString(msg);
            return 2;
        }

        public static int toluaL_exception(IntPtr L, Exception e, string msg = null)
        {
            return luaL_throw(L, msg ?? e.Message);
        }
    }
}
