/// <summary>
/// A plain class with one shared instance, made on first use; Init runs once, right after.
/// </summary>
public class Singleton<T> where T : Singleton<T>, new()
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new T();
                _instance.Init();
            }
            return _instance;
        }
    }

    public virtual void Init()
    {
    }
}
