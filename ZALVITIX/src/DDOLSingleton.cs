using UnityEngine;

/// <summary>
/// A component with one shared instance on the "DDOLGameObject" object, which survives scene loads.
/// It is made again when that object has been destroyed.
/// </summary>
public class DDOLSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var go = GameObject.Find("DDOLGameObject");
                if (go == null)
                {
                    go = new GameObject("DDOLGameObject");
                    DontDestroyOnLoad(go);
                }
                _instance = go.GetComponent<T>() ?? go.AddComponent<T>();
            }
            return _instance;
        }
    }
}
