// Stand-in for tolua's LuaInterface over KeraLua: ToLua, C# values and objects on the Lua stack.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using KeraLua;

namespace LuaInterface
{
    public static class ToLua
    {
        // Userdata address -> its C# object; __gc drops the entry.
        static readonly ConcurrentDictionary<IntPtr, object> objects = new ConcurrentDictionary<IntPtr, object>();
        // Every C# function Lua can call; the list keeps the delegates alive.
        static readonly List<LuaCSFunction> functions = new List<LuaCSFunction>();
        static readonly LuaFunction invoke = Invoke;

        static int Invoke(IntPtr L)
        {
            try
            {
                return functions[(int)LuaDLL.S(L).ToInteger((int)LuaRegistry.Index - 1)](L);
            }
            catch (Exception e)
            {
                return LuaDLL.toluaL_exception(L, e);
            }
        }

        internal static void PushFunction(Lua L, LuaCSFunction f)
        {
            lock (functions)
            {
                L.PushInteger(functions.Count);
                functions.Add(f);
            }
            L.PushCClosure(invoke, 1);
        }

        internal static void PushMeta(Lua L, Type t)
        {
            while (L.GetField((int)LuaRegistry.Index, "t:" + t.FullName) != LuaType.Table)
            {
                L.Pop(1);
                t = t.BaseType ?? typeof(object);
            }
        }

        internal static LuaException ArgError(IntPtr L, int idx, string expected)
        {
            return new LuaException(string.Format("bad argument #{0} ({1} expected, got {2})", idx, expected, LuaDLL.S(L).TypeName(idx)));
        }

        internal static int Gc(IntPtr L)
        {
            objects.TryRemove(LuaDLL.S(L).ToUserData(1), out _);
            return 0;
        }

        internal static int Index(IntPtr L)
        {
            object o = ToObject(L, 1);
            string key = LuaDLL.S(L).ToString(2, false);
            FieldInfo f = o?.GetType().GetField(key);
            PropertyInfo p = f == null ? o?.GetType().GetProperty(key) : null;
            PushObject(L, f != null ? f.GetValue(o) : p?.GetValue(o));
            return 1;
        }

        internal static int Write(IntPtr L)
        {
            Console.WriteLine(LuaDLL.S(L).ToString(1, false));
            return 0;
        }

        public static void CheckArgsCount(IntPtr L, int count)
        {
            int n = LuaDLL.lua_gettop(L);
            if (n != count)
            {
                throw new LuaException(string.Format("no overload for method takes '{0}' arguments", n));
            }
        }

        public static object ToObject(IntPtr L, int idx)
        {
            Lua lua = LuaDLL.S(L);
            switch (lua.Type(idx))
            {
                case LuaType.Boolean:
                    return lua.ToBoolean(idx);
                case LuaType.Number:
                    // An integer comes back as long and any other number as double; tolua on
                    // LuaJIT has no integer subtype and gives every number as double.
                    return lua.IsInteger(idx) ? lua.ToInteger(idx) : (object)lua.ToNumber(idx);
                case LuaType.String:
                    return lua.ToString(idx, false);
                case LuaType.UserData:
                    objects.TryGetValue(lua.ToUserData(idx), out object o);
                    return o;
            }
            return null;
        }

        public static object CheckObject(IntPtr L, int idx, Type type)
        {
            object o = ToObject(L, idx);
            if (o == null ? !LuaDLL.S(L).IsNil(idx) : !type.IsInstanceOfType(o))
            {
                throw ArgError(L, idx, type.Name);
            }
            return o;
        }

        public static object CheckUnityObject(IntPtr L, int idx, Type type)
        {
            return CheckObject(L, idx, type);
        }

        public static string CheckString(IntPtr L, int idx)
        {
            Lua lua = LuaDLL.S(L);
            if (!lua.IsNil(idx) && !lua.IsString(idx))
            {
                throw ArgError(L, idx, "string");
            }
            return lua.ToString(idx, false);
        }

        public static void Push(IntPtr L, UnityEngine.Object obj)
        {
            PushObject(L, obj == null ? null : obj);
        }

        public static void PushObject(IntPtr L, object o)
        {
            Lua lua = LuaDLL.S(L);
            switch (o == null ? TypeCode.Empty : Type.GetTypeCode(o.GetType()))
            {
                case TypeCode.Empty:
                    lua.PushNil();
                    break;
                case TypeCode.Boolean:
                    lua.PushBoolean((bool)o);
                    break;
                case TypeCode.String:
                    lua.PushString((string)o);
                    break;
                case TypeCode.Single:
                case TypeCode.Double:
                case TypeCode.Decimal:
                    lua.PushNumber(Convert.ToDouble(o));
                    break;
                case >= TypeCode.SByte and <= TypeCode.UInt64:
                    lua.PushInteger(Convert.ToInt64(o));
                    break;
                default:
                    objects[lua.NewUserData(1)] = o;
                    PushMeta(lua, o.GetType());
                    lua.SetMetaTable(-2);
                    break;
            }
        }

        public static int op_ToString(IntPtr L)
        {
            LuaDLL.lua_pushstring(L, ToObject(L, 1)?.ToString());
            return 1;
        }
    }
}
