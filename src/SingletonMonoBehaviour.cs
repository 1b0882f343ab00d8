using UnityEngine;

/// <summary>
/// One instance per type, on a GameObject named after the type that is kept across scenes.
/// </summary>
public abstract class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                GameObject go = GameObject.Find(typeof(T).Name);
                if (go == null)
                {
                    go = new GameObject(typeof(T).Name);
                }
                DontDestroyOnLoad(go);
                _instance = go.GetComponent<T>();
                if (_instance == null)
                {
                    _instance = go.AddComponent<T>();
                }
                _instance.Initialize();
            }
            return _instance;
        }
    }

    public abstract void Initialize();
}
