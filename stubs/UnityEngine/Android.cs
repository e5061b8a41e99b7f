// Stand-in for UnityEngine's Android bridge (Unity engine, not available here): there is no Java VM, so handles are zero and calls return default values.
using System;

#pragma warning disable CS8981
namespace UnityEngine
{
    public struct jvalue { }

    public static class AndroidJNI
    {
        /// <summary>
        /// FindClass gives IntPtr.Zero for any name, as do the other JNI calls here, and
        /// AndroidJavaObject does nothing; in Unity these return handles from the running Java VM.
        /// </summary>
        public static IntPtr FindClass(string name) { return IntPtr.Zero; }
        public static IntPtr GetMethodID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticFieldID(IntPtr clazz, string name, string sig) { return IntPtr.Zero; }
        public static IntPtr GetStaticObjectField(IntPtr clazz, IntPtr fieldID) { return IntPtr.Zero; }
        public static IntPtr GetObjectClass(IntPtr obj) { return IntPtr.Zero; }
        public static IntPtr CallObjectMethod(IntPtr obj, IntPtr methodID, jvalue[] args) { return IntPtr.Zero; }
    }

    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { }
        public void Call(string methodName, params object[] args) { }
        public T Call<T>(string methodName, params object[] args) { return default(T); }
        public T CallStatic<T>(string methodName, params object[] args) { return default(T); }
        public T GetStatic<T>(string fieldName) { return default(T); }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
