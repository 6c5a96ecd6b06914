using UnityEngine;

/// <summary>
/// Scene-bound single component: the live one in the loaded scene, null once it is destroyed.
/// </summary>
public class DisposableSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T instance
    {
        get { return _instance; }
    }

    protected virtual void Awake()
    {
        _instance = this as T;
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
