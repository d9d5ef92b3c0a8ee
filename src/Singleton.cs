using UnityEngine;

/// <summary>
/// Scene-independent MonoBehaviour singleton. Instance returns the cached instance, else the one
/// already in the scene, else creates it on its own GameObject that survives scene loads. It does
/// not rely on an Awake of its own, so subclasses may declare a private Awake.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T _instance;

    public static T Instance
    {
        get
        {
            // A destroyed instance compares equal to null, so it is looked up or created again.
            if (_instance == null)
            {
                _instance = FindObjectOfType<T>();
                if (_instance == null)
                {
                    GameObject go = new GameObject(typeof(T).Name);
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<T>();
                }
            }
            return _instance;
        }
    }
}
