/*
 * Keeps one panel per prefab path, instantiated under the GUI camera and reused while it stays
 * registered. Panels flagged as scenes are torn down lazily: closing the only scene panel parks it
 * in waitDestroyPanel. It is destroyed when the next scene panel is created, or kept if the same
 * path is opened again. Non-scene panels are destroyed as soon as they are closed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PanelVo
{
	public string id;
	public GameObject panelGo;
	public bool isScene;
	public PanelVo(string _id,GameObject _go,bool _isScene)
	{
		this.id = _id;
		this.panelGo = _go;
		this.isScene = _isScene;
	}

}


public class PanelManager 
{


	#region Singleton
	private static PanelManager m_pInstance = null;
	
	
	private static void _CreateModuleInstance()
	{
		m_pInstance = new PanelManager();
	}
	
	public static PanelManager getInstance()
	{
		if( m_pInstance == null ) _CreateModuleInstance();
		return m_pInstance;
	}
	public void OnRelease()
	{ 
		m_pInstance = null;
	}
	
	#endregion
	private Dictionary<string,PanelVo > panelDic = new Dictionary<string, PanelVo>();
	private List<PanelVo> waitDestroyPanel = new List<PanelVo>();
	private GameObject parent;
	/// <summary>
	/// Holds the cached GUI camera, which is read again from IMO.guiCamera whenever the cached
	/// object is null or destroyed.
	/// </summary>
	private GameObject Parent
	{
		get
		{
			if (parent == null)
			{
				parent = IMO.guiCamera;
			}
			return parent;
		}
	}
	public GameObject CreatePanel (string prefabPath,string prefabName, bool isScene)
	{
		GameObject go;

		PanelVo panelVo;
		if (panelDic.TryGetValue (prefabPath, out panelVo))
		{
			// A deferred scene panel that is opened again is no longer waiting to be destroyed.
			waitDestroyPanel.Remove (panelVo);
			panelVo.panelGo.SetActive(true);
			return panelVo.panelGo;
		}

		go = UnityEngine.Object.Instantiate (IMO.ResourcesManager.Load (prefabPath)) as GameObject;
		string name = prefabName;
		go.transform.name = name;
		go.transform.parent = Parent.transform;
		go.transform.localPosition = Vector3.zero;
		go.transform.localScale = Vector3.one;
		// Toggling runs the components' OnDisable and then OnEnable once more, after they have
		// been placed under the parent.
		go.SetActive (false); 
		go.SetActive (true);
		AddPanel(prefabPath,go, isScene);
		return go;
	}
	private void AddPanel(string prefabPath, GameObject go, bool isScene)
	{
		if (!panelDic.ContainsKey(prefabPath))
		{
			PanelVo panelVo = new PanelVo(prefabPath, go, isScene);
			panelDic.Add (prefabPath, panelVo);
			// For example, closing scene panel A parks it; creating scene panel B here destroys A
			// before B is returned.
			if (isScene) {
				DestroywaitPanel ();
			}
		}
	}
	private void DestroywaitPanel()
	{
		for (int i = 0, max = waitDestroyPanel.Count; i < max; i++)
		{
			DestroyPanel(waitDestroyPanel[i].id);
		}
		waitDestroyPanel.Clear ();
	}

	public void OnRequestResource (string type, AssetBundle bundle, string text = null) 
	{
	}

	public void OnDestroy (string prefabPath)
	{
		PanelVo panelVo;
		if (panelDic.TryGetValue (prefabPath, out panelVo))
		{
			// A scene panel is destroyed at once only when another scene panel is still
			// registered. Otherwise it stays active and registered until it is destroyed later.
			if (panelVo.isScene) {

				bool allowDestory = true;
				foreach (KeyValuePair<string,PanelVo> PV in panelDic)
				{
					if (PV.Value.isScene && PV.Key != prefabPath)
					{
						allowDestory = false;
						DestroyPanel(prefabPath);
						break;
					}
				}
				
				if (allowDestory)
				{
					waitDestroyPanel.Add(panelVo);
				}
			
			}
			else 
			{
				DestroyPanel(prefabPath);
			}
		}

	}

	/// <summary>
	/// Destroys the panel.
	/// </summary>
	/// <param name="prefabPath">prefabPath</param>
	private void DestroyPanel (string prefabPath)
	{
		PanelVo panelVo;
		if (panelDic.TryGetValue (prefabPath, out panelVo))
		{
			UnityEngine.Object.Destroy (panelVo.panelGo);
			panelDic.Remove (prefabPath);
		}
	}
}
