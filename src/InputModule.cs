/*
 * Polls Unity input each update for the key and axis names Lua asked to watch, and forwards hits
 * to NativeModule.CallBackNotify through Execute. Initialize must run before any register call or
 * OnUpdate, because it creates both lists, and OnRelease sets them to null. Each name is held once
 * per list, while the pairing with Lua events goes through the base class's operation calls.
 */
using UnityEngine;
using System.Collections.Generic;
using Telvirex;

public class InputModule : ToolBaseModule<string>
{
	public override string Name {
		get {
			return "InputModule";
		}
	}

	private List<string> keyListenerList;
	private List<string> inputAxisKeyList;

	public override bool Initialize (IGameModuleManager owner)
	{
		keyListenerList = new List<string> ();
		inputAxisKeyList = new List<string> ();
		return true;
	}

	public override void OnRelease ()
	{
		keyListenerList = null;
		inputAxisKeyList = null;
	}

	//监听按键
	public void RegisterKey (string key, string luaEvtID)
	{
		// Duplicates are skipped, so a key watched by several Lua events is still polled once per
		// frame.
		if (!keyListenerList.Contains (key)) {
			keyListenerList.Add (key);
		}
		RegisterOperationType (key, luaEvtID);
	}

	public void RemoveKey (string key, string luaEvtID)
	{
		if (keyListenerList.Contains (key) && !HasOtherOperation (key, luaEvtID)) {
			// Stops polling the key only when no other Lua event is registered for it.
			keyListenerList.Remove (key);
		}
		RemoveOperationType (key, luaEvtID);
	}

	//监听输入值
	public void ListenInputAxis (string key, string luaEvtID)
	{
		if (!inputAxisKeyList.Contains (key)) {
			inputAxisKeyList.Add (key);
		}
		RegisterOperationType (key, luaEvtID);
	}

	public void RemoveInputAxis (string key, string luaEvtID)
	{
		if (inputAxisKeyList.Contains (key) && !HasOtherOperation (key, luaEvtID)) {
			inputAxisKeyList.Remove (key);
		}
		RemoveOperationType (key, luaEvtID);
	}

	public override void OnUpdate (float deltaTime, float uncaleTime)
	{
		for(int i = 0;i < keyListenerList.Count;i++){
			// GetKeyUp is true only on the frame the key is released, so holding a key down sends
			// one notification.
			if (UnityEngine.Input.GetKeyUp (keyListenerList [i])) {
				Execute (NativeModule.CallBackNotify, keyListenerList [i]);
			}
		}
		for (int i = 0; i < inputAxisKeyList.Count; i++) {
			float value = UnityEngine.Input.GetAxis (inputAxisKeyList [i]);
			// An axis notifies on every frame its value is non-zero, not just once.
			if (value != 0) {
				Execute (NativeModule.CallBackNotify, inputAxisKeyList [i], value);
			}
		}
	}
}
