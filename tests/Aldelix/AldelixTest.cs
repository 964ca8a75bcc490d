using System.Reflection;
using ALDELIX;
using NativeApp;
using UnityEngine;

namespace Tests.Aldelix
{
    /// <summary>
    /// ALDELIX runs inside the host app: the app answers its file calls, and its UI lives under
    /// the "UICanvas" object.
    /// </summary>
    public abstract class AldelixTest : EngineTest
    {
        protected readonly NativeHost Host = new NativeHost();

        protected AldelixTest()
        {
            Host.Attach();
            new GameObject("UICanvas", typeof(RectTransform));
            // The event bus is a plain singleton; a new run of the game starts with a new one.
            typeof(Singleton<EventDispatcher>).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>
        /// Ends the game's managers as leaving the game does, so the next use makes them anew
        /// from their files.
        /// </summary>
        protected static void Restart()
        {
            Object.Destroy(GameObject.Find("Singleton"));
            Engine.Frame();
        }

        protected static void SetField(object target, string name, object value)
        {
            System.Type type = target.GetType();
            FieldInfo field = null;
            while (field == null && type != null)
            {
                field = type.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                type = type.BaseType;
            }
            field.SetValue(target, value);
        }
    }
}
