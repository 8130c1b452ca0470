// Stand-in for Unity's JNI classes. There is no Java VM: the activity is an opaque handle that the
// native library only keeps.
using System;

namespace UnityEngine
{
    public static class AndroidJNI
    {
        public static int AttachCurrentThread() => 0;
    }

    public class AndroidJavaObject
    {
        static long _nextHandle = 0x1000;
        readonly IntPtr _handle = (IntPtr)(++_nextHandle);

        public IntPtr GetRawObject() => _handle;

        public T GetStatic<T>(string fieldName) where T : class => typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject() : null;
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}
