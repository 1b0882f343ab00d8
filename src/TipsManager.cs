/*
 * Queues confirm/cancel prompts so only one is on screen at a time. Push adds a TipsData and shows
 * it at once only when it is the sole entry. When a prompt finishes, TipsData.Finish marks it and
 * calls Pop, which drops the finished head and shows the next one. Button handlers run their
 * callback before Finish, so a prompt pushed from inside a callback waits behind the current one.
 */
using UnityEngine;
using System.Collections.Generic;

public class TipsManager : SingletonMonoBehaviour<TipsManager> 
{
    List<TipsData> tipsList = new List<TipsData>();

	void Start () 
	{
	
	}

    public override void Initialize()
    {

    }

    /// <summary>
    /// Empty button texts fall back to the localized Confirm and Cancel labels.
    /// </summary>
    public void Push(string id,string content, System.Action confirmEvent, System.Action cancelEvent, string confirmBtnText = "", string cancenlBtnText = "")
    {
        confirmBtnText = string.IsNullOrEmpty(confirmBtnText) ? Localizable.Confirm : confirmBtnText;
        cancenlBtnText = string.IsNullOrEmpty(cancenlBtnText) ? Localizable.Cancel : cancenlBtnText;

        TipsData data = new TipsData(id, content, confirmEvent, cancelEvent,confirmBtnText,cancenlBtnText);
        tipsList.Add(data);
        if (tipsList.Count == 1)
        {
            Pop();
        }
    }

    /// <summary>
    /// The head is removed only when it is finished, so a call while a prompt is still showing just
    /// shows that prompt again.
    /// </summary>
    public void Pop()
    {
        if (tipsList.Count > 0 && tipsList[0].state == TipsData.TipsState.Finish)
        {
            tipsList.RemoveAt(0);
        }

        if (tipsList.Count > 0)
        {
            tipsList[0].Show();
        }
    }
}

public class TipsData
{
    public enum TipsState
    {
        None,
        Start,
        Showing,
        Finish,
    }

    public string id;
    public string content;
    public System.Action confirmEvent;
    public System.Action cancelEvent;
    public TipsState state;
    public GameObject go;
    public TipsView view;
    public string confirmBtnText;
    public string cancenlBtnText;

    public TipsData(string _id, string _content, System.Action _confirmEvent, System.Action _cancelEvent,string confirmBtnText = "",string cancenlBtnText = "")
    {
        id = _id;
        content = _content;
        confirmEvent = _confirmEvent;
        cancelEvent = _cancelEvent;
        state = TipsState.Start;
        this.confirmBtnText = string.IsNullOrEmpty(confirmBtnText) ? Localizable.Confirm : confirmBtnText;
        this.cancenlBtnText = string.IsNullOrEmpty(cancenlBtnText) ? Localizable.Cancel : cancenlBtnText;
    }
    
    public void Show()
    {
        state = TipsState.Showing;
        go = Object.Instantiate(Resources.Load("UI/Reservation/Prefab/LocalTipsPanel")) as GameObject;
        go.transform.parent = IMO.guiCamera.transform;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        go.SetActive(true);
        view = go.GetComponent<TipsView>();
        view.Init(this);
    }

    public void Finish()
    {
        state = TipsState.Finish;
        TipsManager.Instance.Pop();
        Object.Destroy(go);
    }

    /// <summary>
    /// With no confirm action the cancel action runs instead, which matches the single-button
    /// layout TipsView uses in that case.
    /// </summary>
    public void ConfirmHandler()
    {
        if (confirmEvent != null) confirmEvent();
        if (confirmEvent == null && cancelEvent != null)
        {
            cancelEvent();
        }
        Finish();
    }

    public void CancelHandler()
    {
        if (cancelEvent != null) cancelEvent();
        Finish();
    }
}
