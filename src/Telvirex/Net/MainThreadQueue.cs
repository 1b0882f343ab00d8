using System;
using System.Collections.Generic;

namespace Telvirex.Net
{
    /// <summary>
    /// What background threads hand on; Release runs it, in order, on the main thread.
    /// </summary>
    public sealed class MainThreadQueue
    {
        private readonly Queue<Action> actions = new Queue<Action>();

        public void Post(Action action)
        {
            lock (actions)
            {
                actions.Enqueue(action);
            }
        }

        public void Release()
        {
            while (true)
            {
                Action action;
                lock (actions)
                {
                    if (actions.Count == 0)
                    {
                        return;
                    }
                    action = actions.Dequeue();
                }
                action();
            }
        }
    }
}
