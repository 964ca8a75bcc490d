using UnityEngine;

/// <summary>
/// A component with one shared instance on the "Singleton" object, which survives scene loads.
/// Init runs once, right after the component is added.
/// </summary>
public class COMSingleton<T> : MonoBehaviour where T : COMSingleton<T>
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = GameObject.Find("Singleton");
                if (go == null)
                {
                    go = new GameObject("Singleton");
                    DontDestroyOnLoad(go);
                }
                _instance = go.GetComponent<T>();
                if (_instance == null)
                {
                    _instance = go.AddComponent<T>();
                    _instance.Init();
                }
            }
            return _instance;
        }
    }

    public virtual void Init()
    {
    }
}
