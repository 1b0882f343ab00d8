/// <summary>
/// Exposes AppData to Lua through ToLua. Register declares the class with a New constructor, a
/// tostring metamethod and two static variables, ChannelData and HotUpdateData. The getter and
/// setter callbacks for those variables read and write the static members directly. Each callback
/// returns how many values it pushed and converts .NET exceptions into Lua errors.
/// </summary>
public class AppDataWrap
{
	public static void Register(LuaInterface.LuaState L)
	{
		L.BeginClass(typeof(AppData), typeof(object), null);
		L.RegFunction("New", new LuaInterface.LuaCSFunction(AppDataWrap._CreateAppData));
		L.RegFunction("__tostring", new LuaInterface.LuaCSFunction(LuaInterface.ToLua.op_ToString));
		L.RegVar("ChannelData", new LuaInterface.LuaCSFunction(AppDataWrap.get_ChannelData), new LuaInterface.LuaCSFunction(AppDataWrap.set_ChannelData));
		L.RegVar("HotUpdateData", new LuaInterface.LuaCSFunction(AppDataWrap.get_HotUpdateData), new LuaInterface.LuaCSFunction(AppDataWrap.set_HotUpdateData));
		L.EndClass();
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int _CreateAppData(System.IntPtr L)
	{
		int result;
		try
		{
			// lua_gettop gives the argument count, and only AppData.New() with no arguments builds
			// an object.
			int num = LuaInterface.LuaDLL.lua_gettop(L);
			if (num == 0)
			{
				AppData o = new AppData();
				LuaInterface.ToLua.PushObject(L, o);
				result = 1;
			}
			else
			{
				// Any argument count other than zero, such as AppData.New(1), raises a Lua error
				// carrying this message.
				result = LuaInterface.LuaDLL.luaL_throw(L, "invalid arguments to ctor method: AppData.New");
			}
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_ChannelData(System.IntPtr L)
	{
		int result;
		try
		{
			// Each Lua read of ChannelData pushes the static value as it stands at that moment.
			LuaInterface.ToLua.PushObject(L, AppData.ChannelData);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int get_HotUpdateData(System.IntPtr L)
	{
		int result;
		try
		{
			LuaInterface.ToLua.PushObject(L, AppData.HotUpdateData);
			result = 1;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_ChannelData(System.IntPtr L)
	{
		int result;
		try
		{
			// The new value comes from slot 2 because slot 1 is the class table, and CheckObject
			// raises a Lua error unless the value is a LocalChannelData.
			LocalChannelData channelData = (LocalChannelData)LuaInterface.ToLua.CheckObject(L, 2, typeof(LocalChannelData));
			AppData.ChannelData = channelData;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}

	[LuaInterface.MonoPInvokeCallbackAttribute(typeof(LuaInterface.LuaCSFunction))]
	private static int set_HotUpdateData(System.IntPtr L)
	{
		int result;
		try
		{
			// The same rule applies to HotUpdateData, so slot 2 must hold a HotUpdateData.
			HotUpdateData hotUpdateData = (HotUpdateData)LuaInterface.ToLua.CheckObject(L, 2, typeof(HotUpdateData));
			AppData.HotUpdateData = hotUpdateData;
			result = 0;
		}
		catch (System.Exception e)
		{
			result = LuaInterface.LuaDLL.toluaL_exception(L, e, null);
		}
		return result;
	}
}
