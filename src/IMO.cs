/*
 * Gives static access to the UI root, its GUI camera, a global host object and the resource and
 * panel manager singletons. The "UI/UIRoot" prefab is instantiated on first access to UIRoot or
 * guiCamera and then reused until OnRelease clears the cached references and releases both
 * managers.
 */
using System;
using UnityEngine;
using Telvirex;

public class IMO
{
	static GameObject _uiRoot;
	static GameObject _guiCamera;
	public static ResourceManager ResourcesManager { get { return ResourceManager.getInstance(); } }
	public static PanelManager PanelManager { get { return PanelManager.getInstance(); } }

	public static GameObject UIRoot
	{
		get 
		{ 
			if( _uiRoot == null ) 
			{
				_uiRoot = UnityEngine.Object.Instantiate(ResourceManager.getInstance().Load("UI/UIRoot")) as GameObject;
			}
			return _uiRoot; 
		}
	}

	public static float pixelSize{ get { return UIRoot.GetComponent<UIRoot>().pixelSizeAdjustment; } }
	/// <summary>
	/// 获取GUI摄像机对象
	/// </summary>
	public static GameObject guiCamera { 
		get {
			if ( _uiRoot == null ) { _uiRoot = UnityEngine.Object.Instantiate(ResourceManager.getInstance().Load("UI/UIRoot")) as GameObject;}
			// Searches for the object named "UICamera" on every read, after making sure the UI
			// root exists so that camera can be found.
			_guiCamera = GameObject.Find( "UICamera" );
			return _guiCamera; 
		}
	}
	public static GameObject GlobalGenerateGameObject
	{ 
		get { return PokerClient.Instance.gameObject; } 
	}

	public static void OnRelease()
	{
		_uiRoot  		= null; 
		_guiCamera		= null;
		PanelManager.OnRelease(); 
		ResourcesManager.OnRelease();
	}
}
