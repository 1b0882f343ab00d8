/*
 * Reports this object's LuaObjectID to the static gameobjectNotify callback as "Start" in Awake
 * and "Destroy" in OnDestroy, skipping both while the ID is -1 or no callback is set.
 */
using UnityEngine;

public class LuaGameObjectBridge : MonoBehaviour
{

	public LuaModule luaModule;

	public static FriendPokerDelegates.ObjectDelegate gameobjectNotify = null;

	void Awake()
	{
		luaModule = PokerClient.Instance.FindModule<LuaModule>("LuaModule");
		if(LuaObjectID != -1)
		{
			if(gameobjectNotify != null)
			{
				gameobjectNotify(LuaObjectID.ToString(),"Start");
			}
		}
	}

	void OnDestroy()
	{
		if(LuaObjectID != -1)
		{
			if(gameobjectNotify != null)
			{
				gameobjectNotify(LuaObjectID.ToString(),"Destroy");
			}
		}
	}

	public int LuaObjectID = (int)-1;
}
