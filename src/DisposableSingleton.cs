using UnityEngine;

/// <summary>
/// Scene-bound single component: the live one in the loaded scene, null once it is destroyed.
/// </summary>
public class DisposableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        // A scene torn down without OnDestroy leaves a destroyed component behind, which reads
        // as null.
        get { return _instance == null ? null : _instance; }
    }

    void Awake()
    {
        _instance = this as T;
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
