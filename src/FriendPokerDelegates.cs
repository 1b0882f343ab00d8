/*
 * Delegate types for the client's events: download progress, string id events, an id with any
 * arguments, and UI objects.
 */
using UnityEngine;

namespace FriendPokerDelegates
{
    public delegate void UpdateProgressDelegate(string info, float progress, bool isDownload, string sizeStr, string speedStr);
    public delegate void ObjectDelegate(string id, string evt);
    public delegate void MultiArgsDelegate(string id, params object[] args);
    public delegate void UIHandle(string id, GameObject go);
}
