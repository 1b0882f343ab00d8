/*
 * Forwards UICamera press, drag-start and drag-end events to the static CallBackNotify delegate,
 * tagging each with an event-name string. Handlers are attached in Start and detached in
 * OnDestroy, and nothing is sent while no listener is set.
 */
using FriendPokerDelegates;
using UnityEngine;

public class GuestureCheck : SingletonMonoBehaviour<GuestureCheck>
{
    public static MultiArgsDelegate CallBackNotify;

    public override void Initialize()
    {

    }

    void Start()
    {
        UICamera.onPress += onPress;
        UICamera.onDragStart += onDragStart;
        UICamera.onDragEnd += OnDragEnd;
    }

    void OnDestroy()
    {
        UICamera.onPress -= onPress;
        UICamera.onDragStart -= onDragStart;
        UICamera.onDragEnd -= OnDragEnd;
    }

    void onPress(GameObject go,bool state)
    {
        if (CallBackNotify!=null)
        {
            // Press sends the pressed flag before the object, while the drag events send only the
            // object, so a listener must read its arguments by event name.
            CallBackNotify("GuestureEvent.OnPress", state, go);
        }
    }

    void onDragStart(GameObject go)
    {
        if (CallBackNotify != null)
        {
            CallBackNotify("GuestureEvent.OnDragStart", go);
        }
    }
    void OnDragEnd(GameObject go)
    {
        if (CallBackNotify != null)
        {
            CallBackNotify("GuestureEvent.OnDragEnd", go);
        }
    }
}
