// Stand-in for the Unity engine: the device's Java side; each call is printed.
using System;

namespace UnityEngine
{
    public delegate void AndroidJavaRunnable();

    public class AndroidJavaObject : IDisposable
    {
        readonly string className;

        internal AndroidJavaObject(string className)
        {
            this.className = className;
        }

        void Do(string method, object[] args)
        {
            Console.Out.WriteLine("[Java] " + className + "." + method + "(" + string.Join(", ", args) + ")");
            // Here the runnable runs at once on the calling thread; Unity's call runs it on the
            // Android UI thread.
            if (method == "runOnUiThread" && args[0] is AndroidJavaRunnable run)
            {
                run();
            }
        }

        // An object result is a new Java object; any other result is the default value.
        T Result<T>(string method, object[] args)
        {
            Do(method, args);
            // Any result that is not an object is the default value here, where Unity returns the
            // Java method's value.
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(className + "." + method + "()") : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            Do(methodName, args);
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return Result<T>(methodName, args);
        }

        public void CallStatic(string methodName, params object[] args)
        {
            Do(methodName, args);
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Result<T>(methodName, args);
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
