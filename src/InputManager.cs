using UnityEngine;

/// <summary>
/// Lazily created singleton that forwards key and axis listeners to the InputModule.
/// </summary>
public class InputManager
{
    private static InputManager _Instance;
    InputModule _inputModule;
    public static InputManager Instance
    {
        get
        {
            if (_Instance == null)
            {
                _Instance = new InputManager();
            }
            return _Instance;
        }
    }

    InputModule inputModule
    {
        get
        {
            // Looked up on every access, so there is no cached reference to a module that has been
            // removed.
            _inputModule = PokerClient.Instance.FindModule<InputModule>("InputModule");
            return _inputModule;
        }
    }
    /// <summary>
    /// 添加一个监听的按键
    /// </summary>
    /// <param name="key"></param>
    /// <param name="luaEvtID"></param>
    public void RegisterKey(string key, string luaEvtID)
    {
        inputModule.RegisterKey(key, luaEvtID);
    }
    /// <summary>
    /// 移除一个按键
    /// </summary>
    /// <param name="key"></param>
    /// <param name="luaEvtID"></param>
    public void RemoveKey(string key, string luaEvtID)
    {
        inputModule.RemoveKey(key, luaEvtID);
    }

    /// <summary>
    /// 注册关注的键位
    /// </summary>
    /// <param name="key"></param>
    /// <param name="luaEvtID"></param>
    public void RegisterInputAxis(string key, string luaEvtID)
    {
        // Forwards to ListenInputAxis. The name differs from the module's method, but the call is
        // the same.
        inputModule.ListenInputAxis(key, luaEvtID);
    }

    /// <summary>
    /// 移除这个按键
    /// </summary>
    /// <param name="key"></param>
    /// <param name="luaEvtID"></param>
    public void RemoveInputAxis(string key, string luaEvtID)
    {
        // Each RemoveX call must use the same key and id pair that was passed to the matching
        // RegisterX.
        inputModule.RemoveInputAxis(key, luaEvtID);
    }
}
