// Stand-in for tolua's LuaInterface over KeraLua: the state, class registration and calls.
using System;
using System.Text;
using KeraLua;

namespace LuaInterface
{
    public class LuaException : Exception
    {
        public LuaException(string msg) : base(msg)
        {
        }
    }

    public class LuaState : IDisposable
    {
        // C# functions return ERR, msg instead of raising (no longjmp over managed frames);
        // wrap turns that into error().
        const string Prelude = @"
local ERR, GC, INDEX, TOSTR, WRITE = ...
local R = {}
local function wrap(f, lvl)
  return function(...)
    local r = table.pack(f(...))
    if r[1] == ERR then error(r[2], lvl) end
    return table.unpack(r, 1, r.n)
  end
end
R.generic = { __index = wrap(INDEX, 2), __tostring = wrap(TOSTR, 2), __gc = GC }
function R.class(funcs, gets, sets, base, name)
  local cls = {}
  for k, f in pairs(funcs) do cls[k] = wrap(f, 2) end
  for k, f in pairs(gets) do gets[k] = wrap(f, 3) end
  for k, f in pairs(sets) do sets[k] = wrap(f, 3) end
  local function index(o, k)
    local v = rawget(cls, k)
    if v == nil then
      if gets[k] then v = gets[k](o) else v = base.__index(o, k) end
    end
    return v
  end
  local function newindex(o, k, v)
    if sets[k] then sets[k](o, v)
    elseif base.__newindex then base.__newindex(o, k, v)
    else error('field or property ' .. tostring(k) .. ' does not exist', 2) end
  end
  cls.__index, cls.__newindex, cls.__gc = index, newindex, GC
  cls.__tostring = cls.__tostring or base.__tostring
  _G[name] = setmetatable(cls, { __index = index, __newindex = newindex })
  return cls
end
function R.call(name, ...)
  local f = _G
  for p in name:gmatch('[^.]+') do
    if type(f) ~= 'table' then f = nil break end
    f = f[p]
  end
  if type(f) ~= 'function' then error('function ' .. name .. ' does not exist', 0) end
  return f(...)
end
function print(...)
  local t = table.pack(...)
  for i = 1, t.n do t[i] = tostring(t[i]) end
  WRITE(table.concat(t, '\t'))
end
return R";
        const int Reg = (int)LuaRegistry.Index;
        Lua L;
        Type type;
        Type baseType;
        string name;

        public LuaState()
        {
            L = new Lua();
            L.Encoding = Encoding.UTF8;
            L.LoadString(Prelude, "tolua");
            L.NewTable();
            L.PushCopy(-1);
            L.SetField(Reg, "t:err");
            ToLua.PushFunction(L, ToLua.Gc);
            ToLua.PushFunction(L, ToLua.Index);
            ToLua.PushFunction(L, ToLua.op_ToString);
            ToLua.PushFunction(L, ToLua.Write);
            L.PCall(5, 1, 0);
            L.GetField(-1, "generic");
            L.SetField(Reg, "t:" + typeof(object).FullName);
            L.SetField(Reg, "t:R");
        }

        public void BeginClass(Type t, Type baseType, string name = null)
        {
            type = t;
            this.baseType = baseType;
            this.name = name ?? t.Name;
            L.NewTable();
            L.NewTable();
            L.NewTable();
        }

        public void RegFunction(string name, LuaCSFunction func)
        {
            ToLua.PushFunction(L, func);
            L.SetField(-4, name);
        }

        public void RegVar(string name, LuaCSFunction get, LuaCSFunction set)
        {
            ToLua.PushFunction(L, get);
            L.SetField(-3, name);
            ToLua.PushFunction(L, set);
            L.SetField(-2, name);
        }

        /// <summary>
        /// The class table becomes a global under name, whereas tolua places it in the table of the
        /// module being registered.
        /// </summary>
        public void EndClass()
        {
            PushR("class");
            L.Insert(-4);
            ToLua.PushMeta(L, baseType);
            L.PushString(name);
            L.PCall(5, 1, 0);
            L.SetField(Reg, "t:" + type.FullName);
        }

        /// <summary>
        /// Runs the file at exactly this path, whereas tolua's DoFile looks the name up through its
        /// search paths; a Lua error still comes back as LuaException.
        /// </summary>
        public void DoFile(string path)
        {
            int top = L.GetTop();
            if (L.DoFile(path))
            {
                string msg = L.ToString(-1, false);
                L.SetTop(top);
                throw new LuaException(msg);
            }
            L.SetTop(top);
        }

        public object[] Call(string dottedName, params object[] args)
        {
            int top = L.GetTop();
            try
            {
                PushR("call");
                L.PushString(dottedName);
                foreach (object a in args)
                {
                    ToLua.PushObject(L.Handle, a);
                }
                if (L.PCall(args.Length + 1, -1, 0) != LuaStatus.OK)
                {
                    throw new LuaException(L.ToString(-1, false));
                }
                object[] results = new object[L.GetTop() - top];
                for (int i = 0; i < results.Length; i++)
                {
                    results[i] = ToLua.ToObject(L.Handle, top + 1 + i);
                }
                return results;
            }
            finally
            {
                L.SetTop(top);
            }
        }

        void PushR(string field)
        {
            L.GetField(Reg, "t:R");
            L.GetField(-1, field);
            L.Remove(-2);
        }

        public void Dispose()
        {
            L?.Dispose();
            L = null;
        }
    }
}
