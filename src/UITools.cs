using UnityEngine;

/// <summary>
/// Finds a view's widgets by their path under its root.
/// </summary>
public static class UITools
{
    public static T GetUIComponent<T>(string path, GameObject root) where T : Component
    {
        Transform t = root.transform.Find(path);
        return t == null ? null : t.GetComponent<T>();
    }

    public static GameObject GetGameObject(string path, GameObject root)
    {
        Transform t = root.transform.Find(path);
        return t == null ? null : t.gameObject;
    }

    /// <summary>
    /// Clears the event arguments that scripts set on the object's UIEventHandle.
    /// </summary>
    public static void DelGameEvtArg(GameObject go)
    {
        UIEventHandle handle = go.GetComponent<UIEventHandle>();
        if (handle != null)
        {
            handle.Args = null;
        }
    }
}
