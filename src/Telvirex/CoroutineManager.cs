/*
 * Lets classes without a MonoBehaviour of their own run coroutines on the shared CoroutineManager
 * instance, and stops every routine started there at once through StopAllCoroutine.
 */
using System.Collections;
using UnityEngine;

namespace Telvirex
{
    /// <summary>
    /// 用于管理所有继承MonoBehaviour的工具类中的协程
    /// </summary>
    public sealed class CoroutineManager : SingletonMonoBehaviour<CoroutineManager>
    {
        // constructor
        public CoroutineManager()
        {
        }

        // override
        public override void Initialize()
        {
        }

        public static Coroutine AddCoroutine(IEnumerator routine)
        {
            return Instance.StartCoroutine(routine);
        }

        public static void StopAllCoroutine()
        {
            Instance.StopAllCoroutines();
        }
    }
}
