using UnityEngine;

/// <summary>
/// Game-wide single component. The first use creates it on a new object kept across scene loads;
/// a T already alive in a scene registers itself in Awake and is the instance while it lives. A
/// destroyed instance is created again on the next use.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
            {
                Create();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Creates the instance now rather than on first use.
    /// </summary>
    public static void Instantiate()
    {
        if (_instance == null)
        {
            Create();
        }
    }

    private static void Create()
    {
        GameObject go = new GameObject(typeof(T).Name);
        DontDestroyOnLoad(go);
        // AddComponent runs Awake, which already registers the component; a subclass with its own
        // Awake skips that, so the assignment is made here as well.
        _instance = go.AddComponent<T>();
    }

    void Awake()
    {
        _instance = this as T;
    }
}
