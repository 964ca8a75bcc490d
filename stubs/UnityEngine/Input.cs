// Stand-in for the Unity engine (outside code): keyboard input and the Android bridge. The host
// presses keys (Input.PressKey) and answers calls to Java objects (Engine.AndroidCall).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode { None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32 }

    public enum TouchScreenKeyboardType { Default = 0, ASCIICapable = 1, NumbersAndPunctuation = 2, URL = 3, NumberPad = 4, PhonePad = 5, NamePhonePad = 6, EmailAddress = 7 }

    public static class Input
    {
        private static readonly HashSet<KeyCode> _released = new HashSet<KeyCode>();

        /// <summary>Stand-in API: the key goes down and up within the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            _released.Add(key);
        }

        internal static void EndFrame()
        {
            _released.Clear();
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _released.Contains(key);
        }
    }

    /// <summary>A Java object of the native app. Each call is handed to Engine.AndroidCall as
    /// (class name, method name, arguments).</summary>
    public class AndroidJavaObject : IDisposable
    {
        internal readonly string _className;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        private object Dispatch(string methodName, object[] args)
        {
            if (Engine.AndroidCall == null)
                throw new InvalidOperationException("No native app answers Java calls (" + _className + "." + methodName + ")");
            return Engine.AndroidCall(_className, methodName, args ?? new object[0]);
        }

        public void Call(string methodName, params object[] args)
        {
            Dispatch(methodName, args);
        }

        public ReturnType Call<ReturnType>(string methodName, params object[] args)
        {
            return (ReturnType)Dispatch(methodName, args);
        }

        public FieldType GetStatic<FieldType>(string fieldName)
        {
            if (typeof(FieldType) == typeof(AndroidJavaObject)) return (FieldType)(object)new AndroidJavaObject(_className + "." + fieldName);
            return (FieldType)Dispatch("get:" + fieldName, null);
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
