/// <summary>
/// Exposes the ADLocalLog MonoBehaviour to Lua through ToLua. Register declares the class with its
/// methods, an equality metamethod, a tostring metamethod and three static variables. Every other
/// method is a callback that reads arguments from the Lua stack, calls ADLocalLog, pushes results
/// and returns how many values it pushed. Register must run while the Lua state is being set up,
/// before scripts touch ADLocalLog. Each callback catches any .NET exception and passes it to
/// toluaL_exception, so it surfaces as a Lua error instead of escaping through native code.
/// </summary>
public class ADLocalLogWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		// Naming MonoBehaviour as the base type lets Lua resolve inherited members through the
		// base class's metatable.
		L.BeginClass(typeof(ADLocalLog), typeof(UnityEngine.MonoBehaviour), null);
		L.RegFunction("GetTimeInterval", new LuaInterface.LuaCSFunction(ADLocalLogWrap.GetTimeInterval));
		L.RegFunction("IsCanLog", new LuaInterface.LuaCSFunction(ADLocalLogWrap.IsCanLog));
		L.RegFunction("AddLog", new LuaInterface.LuaCSFunction(ADLocalLogWrap.AddLog));
		L.RegFunction("GetFileLength", new LuaInterface.LuaCSFunction(ADLocalLogWrap.GetFileLength));
		L.RegFunction("SendSegmentLogFile", new LuaInterface.LuaCSFunction(ADLocalLogWrap.SendSegmentLogFile));
		L.RegFunction("SendFileToServer", new LuaInterface.LuaCSFunction(ADLocalLogWrap.SendFileToServer));
		L.RegFunction("SendFileSegmentToServer", new LuaInterface.LuaCSFunction(ADLocalLogWrap.SendFileSegmentToServer));
		L.RegFunction("__eq", new LuaInterface.LuaCSFunction(ADLocalLogWrap.op_Equality));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		// Each RegVar pairs a getter and a setter callback, so Lua reads and assignments of
		// Instance, isEnable and logUrl go straight to the static members of ADLocalLog.
		L.RegVar("Instance", new LuaInterface.LuaCSFunction(ADLocalLogWrap.get_Instance), new LuaInterface.LuaCSFunction(ADLocalLogWrap.set_Instance));
		L.RegVar("isEnable", new LuaInterface.LuaCSFunction(ADLocalLogWrap.get_isEnable), new LuaInterface.LuaCSFunction(ADLocalLogWrap.set_isEnable));
		L.RegVar("logUrl", new LuaInterface.LuaCSFunction(ADLocalLogWrap.get_logUrl), new LuaInterface.LuaCSFunction(ADLocalLogWrap.set_logUrl));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetTimeInterval(System.IntPtr L)
	{
		int result;
		try
		{
			// Five slots are checked because the instance is argument 1 in a Lua colon call,
			// followed by name, date and the two integers.
			LuaInterface.ToLua.CheckArgsCount(L, 5);
			ADLocalLog aDLocalLog = (ADLocalLog)LuaInterface.ToLua.CheckObject(L, 1, typeof(ADLocalLog));
			string name = LuaInterface.ToLua.CheckString(L, 2);
			System.DateTime date = (System.DateTime)LuaInterface.ToLua.CheckObject(L, 3, typeof(System.DateTime));
			// luaL_checknumber returns a double and the cast truncates toward zero, so 2.9 passed
			// from Lua arrives as 2.
			int num = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			int num2 = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			// The two integers are passed by ref, so whatever GetTimeInterval writes back into
			// them is what gets pushed below.
			bool timeInterval = aDLocalLog.GetTimeInterval(name, date, ref num, ref num2);
			LuaInterface.LuaDLL.lua_pushboolean(L, timeInterval);
			LuaInterface.LuaDLL.lua_pushinteger(L, num);
			LuaInterface.LuaDLL.lua_pushinteger(L, num2);
			// There are three results, and Lua receives them in this order, as in local ok, a, b =
			// log:GetTimeInterval(n, d, 0, 0).
			result = 3;
		}
		catch (System.Exception e)
		{
			// toluaL_exception turns the exception into a Lua error, and its return value becomes
			// this callback's result.
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int IsCanLog(System.IntPtr L)
	{
		int result;
		try
		{
			// IsCanLog is static, so Lua must call it with a dot; a colon call adds self as an
			// argument and fails this zero-count check.
			LuaInterface.ToLua.CheckArgsCount(L, 0);
			bool value = ADLocalLog.IsCanLog();
			LuaInterface.LuaDLL.lua_pushboolean(L, value);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int AddLog(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string text = LuaInterface.ToLua.CheckString(L, 1);
			ADLocalLog.AddLog(text);
			// There are zero results because AddLog gives nothing back to Lua.
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int GetFileLength(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 1);
			string fileName = LuaInterface.ToLua.CheckString(L, 1);
			int fileLength = ADLocalLog.GetFileLength(fileName);
			LuaInterface.LuaDLL.lua_pushinteger(L, fileLength);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SendSegmentLogFile(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			string fileName = LuaInterface.ToLua.CheckString(L, 1);
			// The segment number is truncated to int in the same way as in GetTimeInterval.
			int segmentLogFile = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 2);
			ADLocalLog.SendSegmentLogFile(fileName, segmentLogFile);
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SendFileToServer(System.IntPtr L)
	{
		int result;
		try
		{
			// All four arguments must be strings, and the boolean from SendFileToServer is the
			// single result.
			LuaInterface.ToLua.CheckArgsCount(L, 4);
			string upLoadURL = LuaInterface.ToLua.CheckString(L, 1);
			string filePath = LuaInterface.ToLua.CheckString(L, 2);
			string strNameToServer = LuaInterface.ToLua.CheckString(L, 3);
			string text = LuaInterface.ToLua.CheckString(L, 4);
			bool value = ADLocalLog.SendFileToServer(upLoadURL, filePath, strNameToServer, text);
			LuaInterface.LuaDLL.lua_pushboolean(L, value);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int SendFileSegmentToServer(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 6);
			string upLoadURL = LuaInterface.ToLua.CheckString(L, 1);
			string filePath = LuaInterface.ToLua.CheckString(L, 2);
			string strNameToServer = LuaInterface.ToLua.CheckString(L, 3);
			// The offset and the count that follows it are both truncated from Lua numbers to int
			// before the call.
			int offset = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 4);
			int num = (int)LuaInterface.LuaDLL.luaL_checknumber(L, 5);
			string strParam = LuaInterface.ToLua.CheckString(L, 6);
			bool value = ADLocalLog.SendFileSegmentToServer(upLoadURL, filePath, strNameToServer, offset, num, strParam);
			LuaInterface.LuaDLL.lua_pushboolean(L, value);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int op_Equality(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.CheckArgsCount(L, 2);
			// ToObject does no type check, so a non-Unity operand fails the cast and becomes a Lua
			// error through the catch.
			UnityEngine.Object x = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 1);
			UnityEngine.Object y = (UnityEngine.Object)LuaInterface.ToLua.ToObject(L, 2);
			// This uses UnityEngine.Object's overloaded ==, which also treats a destroyed object
			// as equal to null, rather than plain reference equality.
			bool value = x == y;
			LuaInterface.LuaDLL.lua_pushboolean(L, value);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_Instance(System.IntPtr L)
	{
		int result;
		try
		{
			// The cast selects ToLua's UnityEngine.Object overload of Push rather than a generic
			// object push.
			LuaInterface.ToLua.Push(L, (UnityEngine.Object)ADLocalLog.Instance);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_isEnable(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.LuaDLL.lua_pushboolean(L, ADLocalLog.isEnable);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_logUrl(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.LuaDLL.lua_pushstring(L, ADLocalLog.logUrl);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_Instance(System.IntPtr L)
	{
		int result;
		try
		{
			// Static variable setters receive the class table at index 1 and the new value at
			// index 2, so the value is read from slot 2; CheckUnityObject rejects values that are
			// not ADLocalLog.
			ADLocalLog instance = (ADLocalLog)LuaInterface.ToLua.CheckUnityObject(L, 2, typeof(ADLocalLog));
			ADLocalLog.Instance = instance;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_isEnable(System.IntPtr L)
	{
		int result;
		try
		{
			// The same slot-2 rule applies here, and the value must be a Lua boolean.
			bool isEnable = LuaInterface.LuaDLL.luaL_checkboolean(L, 2);
			ADLocalLog.isEnable = isEnable;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_logUrl(System.IntPtr L)
	{
		int result;
		try
		{
			// The new URL is read from slot 2, as in the other setters.
			string logUrl = LuaInterface.ToLua.CheckString(L, 2);
			ADLocalLog.logUrl = logUrl;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
