/*
 * Keeps a list of string ids for each operation type and lets subclasses call a delegate once per
 * id of a type. Registering or removing during a dispatch is queued in two side maps and applied
 * after the pass ends, so the list being walked never changes under it. Each id appears at most
 * once per type. A duplicate register or an unknown removal only logs a warning.
 */
using System.Collections.Generic;
using UnityEngine;
using Telvirex;
using FriendPokerDelegates;

public class ToolBaseModule<T> : IGameModule
{
    /// <summary>
    /// True only while Execute's loop runs, and it sends register and remove calls into the queues.
    /// </summary>
    private bool isExecute = false;

    // 记录当前的类型和响应的lua回调
    private Dictionary<T, List<string>> registerTypeMap = new Dictionary<T, List<string>>();
    /// <summary>
    /// Pending registrations and removals, keyed like registerTypeMap, each holding an id at most
    /// once. Both are emptied after every dispatch that reaches its loop and then completes.
    /// </summary>
    private Dictionary<T, List<string>> tempRegisterMap = new Dictionary<T, List<string>>();
    private Dictionary<T, List<string>> tempDelMap = new Dictionary<T, List<string>>();

    public virtual string Name
    {
        get { return string.Empty; }
    }

    public virtual bool Initialize(IGameModuleManager owner)
    {
        return true;
    }
    public virtual void OnRelease() { }
    public virtual void OnUpdate(float deltaTime, float uncaleTime) { }

    public void RegisterOperationType(T type, string id)
    {
        if (isExecute)
        {
            if (!tempRegisterMap.ContainsKey(type))
            {
                tempRegisterMap.Add(type, new List<string>());
            }
            if (!tempRegisterMap[type].Contains(id))
            {
                tempRegisterMap[type].Add(id);
            }
        }
        else
        {
            if (!registerTypeMap.ContainsKey(type))
            {
                registerTypeMap.Add(type, new List<string>());
            }
            if (!registerTypeMap[type].Contains(id))
            {
                registerTypeMap[type].Add(id);
            }
            else
            {
                Debug.LogWarning(string.Format("[NativeToolKitMoudle.RegisterOperationType]  the type({0}) repreat the id({1})!", type.ToString(), id.ToString()));
            }
        }
    }


    public void RemoveOperationType(T type, string id)
    {
        if (isExecute)
        {
            if (!tempDelMap.ContainsKey(type))
            {
                tempDelMap.Add(type, new List<string>());
            }
            if (!tempDelMap[type].Contains(id))
            {
                tempDelMap[type].Add(id);
            }
        }
        else
        {
            if (registerTypeMap.ContainsKey(type) && registerTypeMap[type].Contains(id))
            {
                registerTypeMap[type].Remove(id);
            }
            else
            {
                Debug.LogWarning(string.Format("[NativeToolKitMoudle.RemoveOperationType] can not found the type({0}) or the id({1})!", type.ToString(), id.ToString()));
            }
        }
    }

    /// <summary>
    /// Whether an id other than this one is registered under the type, or queued to be.
    /// </summary>
    protected bool HasOtherOperation(T type, string id)
    {
        List<string> ids;
        // Queued removals are not checked, so an id waiting to be removed still counts as present.
        return (registerTypeMap.TryGetValue(type, out ids) && ids.Exists(other => other != id))
            || (tempRegisterMap.TryGetValue(type, out ids) && ids.Exists(other => other != id));
    }

    protected void Execute(MultiArgsDelegate callBackFunc, T type, params object[] agrs)
    {
        // With no delegate or no entry for the type, nothing runs and queued changes wait for a
        // later dispatch. If a callback throws, the exception leaves before the flush below, so
        // queued changes likewise wait.
        if (callBackFunc != null && registerTypeMap.ContainsKey(type))
        {
            isExecute = true;
            //遍历所有注册的回调
            List<string> idList = registerTypeMap[type];
            // The count is read once, before the loop. Queuing keeps it valid. A callback that
            // throws still ends the pass.
            try
            {
                for (int i = 0, j = idList.Count; i < j; i++)
                {
                    callBackFunc(idList[i], agrs);
                }
            }
            finally
            {
                isExecute = false;
            }

            // The flag is false again, so these calls change registerTypeMap directly. Removals go
            // first. For example, if "A" is queued for removal and then for registration under
            // "Pay", "A" is dropped and then added back, ending registered.
            foreach (KeyValuePair<T, List<string>> keyValue in tempDelMap)
            {
                foreach (string item in keyValue.Value)
                {
                    RemoveOperationType(keyValue.Key, item);
                }
            }
            tempDelMap.Clear();


            foreach (KeyValuePair<T, List<string>> keyValue in tempRegisterMap)
            {
                foreach (string item in keyValue.Value)
                {
                    RegisterOperationType(keyValue.Key, item);
                }
            }
            tempRegisterMap.Clear();
        }
    }
}
