// Stand-in for NGUI's button and its click delegates; Execute fires them, as a tap does.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();
}

public class EventDelegate
{
    Action callback;

    public static void Add(List<EventDelegate> list, Action callback)
    {
        list.Add(new EventDelegate { callback = callback });
    }

    public static void Execute(List<EventDelegate> list)
    {
        foreach (EventDelegate d in list.ToArray())
        {
            d.callback();
        }
    }
}
