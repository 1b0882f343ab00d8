/*
 * Forwards UI callbacks from one GameObject to two static handlers shared by every instance. A
 * click goes to ClickHandle, and every other callback goes to multiArgsHandle with its arguments.
 * Each call carries EvtID so receivers can tell which object fired, and nothing is sent while the
 * matching handler is null.
 */
using System.Collections.Generic;
using UnityEngine;



public class UIEventHandle : MonoBehaviour
{

    /// <summary>
    /// 替换所有MonoBehaviour类的EvtID属性
    /// </summary>
    public string EvtID
    {
        get
        {
            // Adding the instance id keeps ids distinct for objects that share a name, for example
            // "Button_-1234" and "Button_-5678".
            return string.Format("{0}_{1}", gameObject.name, GetInstanceID().ToString());
        }
    }

    public Dictionary<string, object> Args
    {
        get;
        set;
    }

    public static FriendPokerDelegates.UIHandle ClickHandle;
    public static FriendPokerDelegates.MultiArgsDelegate multiArgsHandle;

    void Awake()
    {

    }


    public void HandleGoCallBack(GameObject go)
    {
        if (ClickHandle != null)
        {
            ClickHandle(EvtID, go);
        }
    }

    /// <summary>
    /// Used for callbacks without arguments; it passes this object as the GameObject argument.
    /// </summary>
    public void HandleNonCallBack()
    {
        HandleGoCallBack(gameObject);
    }

    public void HandleSpringDirectionCallBack(UIScrollView.SpringDirection direction)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, direction);
        }
    }

    public void HandleBoolCallBack(GameObject go, bool arg)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, go, arg);
        }
    }

    public void HandleFloatCallBack(GameObject go, float arg)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, go, arg);
        }
    }

    public void HandleVectorCallBack(GameObject go,Vector2 arg)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, go, arg);
        }
    }

    public void HandleObjectCallBack(GameObject go, GameObject arg)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, go, arg);
        }
    }

    public void HandleKeyCodeCallBack(GameObject go,KeyCode arg)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, go, arg);
        }
    }

    /// <summary>
    /// This callback carries no GameObject, so this component's own object is sent with the panel.
    /// </summary>
    public void HandlePanelCallBack(UIPanel panel)
    {
        if (multiArgsHandle != null)
        {
            multiArgsHandle(EvtID, gameObject, panel);
        }
    }

    void OnDestroy()
    {
        // Lets UITools drop any arguments it holds for this object once the object is destroyed.
        UITools.DelGameEvtArg(gameObject);
    }

}
